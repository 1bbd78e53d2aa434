/*
 * Tests two parts of UsersController without a running host. One checks that the route named in
 * AddUserToken's CreatedAtRoute answer resolves to a link. The other checks that GetUserImage
 * sends the decoded image bytes with a media type taken from those bytes. The image test gives the
 * controller a RealProxy-based IUsersServiceLocal and passes null for its other constructor
 * arguments.
 */
using System;
using System.Net.Http;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Hosting;
using System.Web.Http.Routing;
using Xunit;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.Net2.LocalWebAPI.Controllers;

namespace Zalleren.Net2.LocalWebApi.Tests
{
    public class UsersControllerTests
    {
        /// <summary>A users service whose GetUserImageAsync returns the given image; any other call fails.</summary>
        private sealed class ImageOnlyUsersService : RealProxy
        {
            private readonly ETagResult<ImageData> _image;

            public ImageOnlyUsersService(ETagResult<ImageData> image) : base(typeof(IUsersServiceLocal))
            {
                _image = image;
            }

            /// <summary>
            /// GetTransparentProxy routes every interface call through this one method, so a single
            /// override implements the whole interface.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName != nameof(IUsersServiceLocal.GetUserImageAsync)) throw new NotSupportedException(call.MethodName);
                // The interface method returns a Task, so the return value is a completed Task
                // wrapping the stored result, with no out arguments.
                return new ReturnMessage(Task.FromResult(_image), null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void Added_token_link_names_the_single_token_route()
        {
            // AddUserToken answers CreatedAtRoute("UserGetUserToken", ...): the route must exist.
            var config = new HttpConfiguration();
            // Gathers attribute routes from the controllers. EnsureInitialized finishes
            // registration so the named route can be found.
            config.MapHttpAttributeRoutes();
            config.EnsureInitialized();
            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/v1/users/5/tokens");
            // UrlHelper finds routes through the configuration stored in the request's properties.
            request.Properties[HttpPropertyKeys.HttpConfigurationKey] = config;

            Assert.Equal("http://localhost/api/v1/users/5/tokens/9", new UrlHelper(request).Link("UserGetUserToken", new { userId = 5, tokenId = 9 }));
        }

        [Fact]
        public async Task User_image_is_sent_with_the_media_type_of_its_bytes()
        {
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2 };
            // Only Base64Data is set, so the expected image/png has to come from the bytes
            // themselves.
            var service = (IUsersServiceLocal)new ImageOnlyUsersService(new ETagResult<ImageData> { ETag = "t1", Value = new ImageData { Base64Data = Convert.ToBase64String(png) } }).GetTransparentProxy();
            var controller = new UsersController(service, null, null, null) { Request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/api/v1/users/5/image") };

            // GetUserImage yields an IHttpActionResult, and ExecuteAsync turns it into the
            // response checked below.
            var response = await (await controller.GetUserImage(5)).ExecuteAsync(CancellationToken.None);

            Assert.Equal("image/png", response.Content.Headers.ContentType.MediaType);
            Assert.Equal(png, await response.Content.ReadAsByteArrayAsync());
        }
    }
}
