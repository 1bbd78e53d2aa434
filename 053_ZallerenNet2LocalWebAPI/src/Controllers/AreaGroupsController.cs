using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Services;
using Zalleren.Net2.LocalWebApi.Auth;
using System;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;

namespace Zalleren.Net2.LocalWebApi.Controllers
{
    /// <summary>
    /// Exposes access to area group data.
    /// </summary>
    [LocalWebApiAuthorize]
    [RoutePrefix("api/v1/areagroups")]
    public class AreaGroupsController : ApiController
    {
        /// <summary>
        /// Assigned only by the DI constructor; every action depends on it being set.
        /// </summary>
        private IAreaGroupsService _areaGroupsService;

        /// <summary>
        /// Default constructor to support ApiController.
        /// </summary>
        public AreaGroupsController()
        {
        }

        /// <summary>
        /// Constructor to support DI.
        /// </summary>
        /// <param name="areaGroupsService">DI - AreaGroupsService</param>
        public AreaGroupsController(IAreaGroupsService areaGroupsService)
        {
            // The service instance is owned by the DI container that builds this controller.
            _areaGroupsService = areaGroupsService;
        }

        /// <summary>
        /// Gets all area groups.
        /// </summary>
        /// <response code="200">Success</response>
        /// <response code="401">Unauthorized</response>
        /// <response code="429">Unable to process request. An attempt to access LocalWebApi whilst there is greater than 1000 requests being processed. This should not happen in normal usage.</response>   
        [ResponseType(typeof(AreaGroup[]))]
        [HttpGet]
        [Route("")]
        public async Task<IHttpActionResult> GetAllAreaGroups()
        {
            // An empty result is still returned as 200 with an empty array, never 404.
            var areaGroups = await this._areaGroupsService.GetAllAsync();

            // The service result is serialized as-is into a 200 response.
            return this.Ok(areaGroups);
        }

        /// <summary>
        /// Gets an area group by a unique identifier.
        /// </summary>
        /// <param name="id">Unique identifier for the area group.</param>
        /// <response code="200">Success</response>
        /// <response code="401">Unauthorized</response>
        /// <response code="404">Cannot find data for provided identifier</response>
        /// <response code="429">Unable to process request. An attempt to access LocalWebApi whilst there is greater than 1000 requests being processed. This should not happen in normal usage.</response>          
        [ResponseType(typeof(AreaGroup))]
        [HttpGet]
        [Route("{id}", Name = "GetAreaGroupById")]
        public async Task<IHttpActionResult> GetAreaGroupById(int id)
        {
            try
            {
                // The id is bound from the route segment, so a non-integer segment never reaches
                // this call.
                var areaGroup = await this._areaGroupsService.GetByIdAsync(id);

                return this.Ok(areaGroup);
            }
            catch (DataServiceDataNotFoundException)
            {
                // The service signals missing data by throwing DataServiceDataNotFoundException,
                // so that case becomes a 404 rather than an error response; any other exception
                // still propagates.
                return this.NotFound();
            }
        }
    }
}
