/*
 * Serves read-only HTTP GET endpoints under api/v1/serverSettings. Each action awaits exactly one
 * call on the injected settings service and wraps the result in a 200 response. Version, version
 * history and product type need no authorization attribute and turn any failure into a 500.
 * Features and properties require LocalWebApiAuthorize and do not catch.
 */
#region Using_Directives

using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Http.Description;

#endregion

namespace Zalleren.Net2.LocalWebApi.Controllers
{
    [RoutePrefix("api/v1/serverSettings")]
    public class ServerSettingsController : ApiController
    {
        #region Fields

        /// <summary>
        /// Set only by the second constructor; the parameterless one leaves it null, and the first
        /// call through it then throws.
        /// </summary>
        private IServerSettingsLocal _net2ServerSettingsService;

        #endregion

        #region Constructors

        public ServerSettingsController() { }

        public ServerSettingsController(IServerSettingsLocal net2ServerSettingsService)
        {
            _net2ServerSettingsService = net2ServerSettingsService;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Returns the current server's version
        /// </summary>
        [Route("version")]
        [HttpGet]
        public async System.Threading.Tasks.Task<IHttpActionResult> GetCurrentVersion()
        {
            // Any exception from the service, whatever its type, becomes an empty 500 response, so
            // no exception detail reaches the caller.
            try
            {
                var result = await _net2ServerSettingsService.GetCurrentVersionAsync();

                return Ok(result);
            }
            catch
            {
                return InternalServerError();
            }
        }

        /// <summary>
        /// Returns the version history for the current server
        /// </summary>
        [Route("version/history")]
        [HttpGet]
        public async System.Threading.Tasks.Task<IHttpActionResult> GetVersionHistory()
        {
            try
            {
                var result = await _net2ServerSettingsService.GetVersionHistoryAsync();

                return Ok(result);
            }
            catch
            {
                return InternalServerError();
            }
        }

        /// <summary>
        /// Returns the current server's product type
        /// </summary>
        [Route("productType")]
        [HttpGet]
        public async System.Threading.Tasks.Task<IHttpActionResult> GetProductType()
        {
            try
            {
                var result = await _net2ServerSettingsService.GetProductTypeAsync();

                return Ok(result);
            }
            catch
            {
                return InternalServerError();
            }
        }

        /// <summary>
        /// Returns which features are allowed on the Net2 Server
        /// </summary>
        [Auth.LocalWebApiAuthorize]
        [Route("features")]
        [HttpGet]

        [ResponseType(typeof(IDictionary<string, bool>))]
        public async System.Threading.Tasks.Task<IHttpActionResult> GetNet2ServerFeatureSettings()
        {
            // Unlike the unauthorized actions, there is no try/catch, so a service exception is
            // left to the Web API pipeline to turn into a response.
            IDictionary<string, bool> result = await _net2ServerSettingsService.GetServerFeaturesAsync();

            return Ok(result);
        }

        /// <summary>
        /// Gets the current properties of the Net2 server.
        /// </summary>
        [Auth.LocalWebApiAuthorize]
        [Route("properties")]
        [HttpGet]
        [ResponseType(typeof(ServerProperties))]
        public async System.Threading.Tasks.Task<IHttpActionResult> GetNet2ServerProperties()
        {
            // Like the features action, failures here are not caught.
            var result = await _net2ServerSettingsService.GetServerPropertiesAsync();
            return Ok(result);
        }

        #endregion
    }
}
