using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using log4net;
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Services;
using Zalleren.Net2.LocalWebApi.Auth;
using Zalleren.Net2.LocalWebApi.Models;
using DataServiceValidationException = Zalleren.APIData.DataServiceDataValidationException;
using Newtonsoft.Json.Linq;

namespace Zalleren.Net2.LocalWebAPI.Controllers
{
    public partial class UsersController : ApiController
    {
        internal static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Tokens
        /// <summary>
        /// Gets a list of available token types.
        /// </summary>
        /// <remarks>
        /// Gets a list of the possible token types.
        /// </remarks>
        /// <returns>Returns a list of available token types with the corresponding 
        ///          integer value for use in other api calls.
        /// </returns>
        [HttpGet]
        [Route("token/types", Name = "UserTokenTypes")]
        public IHttpActionResult GetTokenTypes()
        {
            // The enum values come back boxed, and the unboxing cast to int only works while the
            // enum's underlying type is int. Each entry pairs the name with the integer clients
            // pass to the other token calls.
            var list = Enum.GetValues(typeof(UserTokenTypes))
                            .Cast<object>()
                            .Select(e => new KeyValuePair<string, int>(e.ToString(), (int)e))
                            .ToList();
            return Ok(list);
        }

        /// <summary>
        /// Adds a new token for the collection for the specified user
        /// </summary>
        /// <remarks>
        /// The UserToken `item` must contain:
        /// 
        ///     {
        ///         "Type": 0,
        ///         "Enabled": true,
        ///         "CredentialData": "56565",
        ///         "TokenFormat": 1
        ///     }
        /// 
        /// * Type - A valid user token type (card, pin, etc)
        /// * CredentialData - The value of the token data (pin number, card number, etc)
        /// * TokenFormat - The card format (required for cards else remove)
        /// </remarks>
        /// <param name="userId">ID of any existing User.</param>
        /// <param name="item"></param>
        /// <returns>is the link to the newly created resource and the new resource 
        ///         is in &lt;response&gt;. The ID of the new resource is assigned to the "Id" property of the value posted in data to this method.</returns>        
        [Route("{userId}/tokens")]
        [HttpPost]
        [ResponseType(typeof(UserToken))]
        public async Task<IHttpActionResult> AddUserToken(int userId, [FromBody]UserToken item)
        {
            try
            {
                var added = await _net2UserService.AddUserTokenAsync(userId, item);
                // The route name must match the name of the route that fetches a single token. The
                // new token's Id fills the tokenId segment of the Location header.
                return CreatedAtRoute("UserGetUserToken", new { userId = userId, tokenId = added.Id }, added);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
            catch (DataServiceValidationException ex)
            {
                return BadRequest(ex.ValidationErrors.First().Value.First());
            }
            catch (Exception ex)
            {
                // Any other exception whose message is exactly "NotFound" is answered with 404.
                // Everything else becomes 400 carrying the exception message.
                if (ex.Message == "NotFound")
                {
                    return NotFound();
                }
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Deletes a specific Token for a specific user from the collection.
        /// </summary>
        /// <remarks>
        /// Deletes a User Token.
        /// </remarks>
        /// <param name="userId">ID of any existing User</param>
        /// <param name="tokenId">ID or any existing User Token</param>
        [Route("{userId}/tokens/{tokenId}")]
        [HttpDelete]
        public async Task<IHttpActionResult> DeleteUserToken(int userId, int tokenId)
        {
            try
            {
                // Only validation and not-found exceptions are handled here, so any other
                // exception leaves this action unhandled.
                await _net2UserService.DeleteUserTokenAsync(userId, tokenId);
                return StatusCode(System.Net.HttpStatusCode.NoContent);
            }
            catch (DataServiceValidationException ex)
            {
                return BadRequest(ex.ValidationErrors.First().Value.First());
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }
        #endregion

        #region Images

        /// <summary>
        /// Returns the data URI prefix for the detected format, for the caller to put in front of
        /// the base64 image text. The checks run in a fixed order, the first signature that matches
        /// wins, and null means no format was recognised.
        /// </summary>
        private string ImgContentType(byte[] data)
        {
            if (IsJpg(data))
            {
                return "data:image/jpeg;base64,";
            }
            if (IsPng(data))
            {
                return "data:image/png;base64,";
            }
            if (IsGif(data))
            {
                return "data:image/gif;base64,";
            }
            if (IsBmp(data))
            {
                return "data:image/bmp;base64,";
            }
            return null;
        }

        private bool IsJpg(byte[] data)
        {
            byte[] jpegSignature = { 0xff, 0xd8 };
            // Take stops early on a short array, so an empty or too-short array never matches. A
            // null array throws instead.
            return data.Take(jpegSignature.Length).SequenceEqual(jpegSignature);
        }

        private bool IsPng(byte[] data)
        {
            // The eight-byte PNG file signature.
            byte[] pngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            return data.Take(pngSignature.Length).SequenceEqual(pngSignature);
        }

        private bool IsGif(byte[] data)
        {
            // The signature bytes are the ASCII codes of the three letters.
            byte[] gifSignature = { Convert.ToByte('G'), Convert.ToByte('I'), Convert.ToByte('F') };
            return data.Take(gifSignature.Length).SequenceEqual(gifSignature);
        }

        private bool IsBmp(byte[] data)
        {
            byte[] bmpSignature = { 0x42, 0x4D };
            return data.Take(bmpSignature.Length).SequenceEqual(bmpSignature);
        }

        #endregion
    }
}
