/*
 * Exposes IO boards over HTTP under api/v1/ioboards, with each action awaiting one call on the
 * injected local IO board service and turning its result into a response. Reads return 200 with
 * the service result, and the relay POST returns 204. Every action except the list maps
 * DataServiceDataNotFoundException to 404, and other exceptions propagate unchanged. All routes
 * sit behind the local Web API authorization attribute.
 */
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.Net2.LocalWebApi.Auth;
using Swashbuckle.Swagger.Annotations;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;

namespace Zalleren.Net2.LocalWebApi.Controllers
{
    [RoutePrefix("api/v1/ioboards")]
    [LocalWebApiAuthorize()]
    public class IoBoardsController : ApiController
    {
        /// <summary>
        /// Only the injecting constructor assigns this, so it stays null after the parameterless
        /// constructor runs.
        /// </summary>
        private IIoBoardsServiceLocal _ioBoardsService;

        public IoBoardsController()
        {
        }

        /// <param name="ioBoardsService"></param>
        public IoBoardsController(IIoBoardsServiceLocal ioBoardsService)
        {
            _ioBoardsService = ioBoardsService;
        }

        [Route("")]
        [HttpGet]
        [ResponseType(typeof(IoBoard[]))]
        public async Task<IHttpActionResult> GetAllIOBoards()
        {
            // Unlike the by-id actions, this has no not-found handling, so any exception from the
            // service propagates.
            var ioBoards = await _ioBoardsService.GetAllAsync();
			return Ok(ioBoards);
        }

        /// <param name="id"></param>
        [Route("{id}")]
        [HttpGet]
        [ResponseType(typeof(IoBoard))]
        public async Task<IHttpActionResult> GetIOBoardById(int id)
        {
            try
            {
                // A request for an unknown id, such as GET api/v1/ioboards/7, makes the service
                // throw, and the catch below turns that into 404.
                var ioBoard = await _ioBoardsService.GetByIdAsync(id);
                return Ok(ioBoard);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }

        /// <param name="id"></param>
        [Route("{id}/inputs")]
        [HttpGet]
        [ResponseType(typeof(IoBoardInput[]))]
        public async Task<IHttpActionResult> GetIOBoardInputsById(int id)
        {
            try
            {
                // The service is asked by board id, so an unknown board gives 404 rather than an
                // empty input array.
                var ioBoards = await _ioBoardsService.GetInputsAsync(id);
                return Ok(ioBoards);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }

        /// <param name="id"></param>
        [Route("{id}/outputs")]
        [HttpGet]
        [ResponseType(typeof(IoBoardOutput[]))]
        public async Task<IHttpActionResult> GetIOBoardOutputsById(int id)
        {
            try
            {
                var ioBoards = await _ioBoardsService.GetOutputsAsync(id);
                return Ok(ioBoards);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }

        /// <param name="id"></param>
        [Route("{id}/detail")]
        [HttpGet]
        [ResponseType(typeof(IoBoardDetail))]
        public async Task<IHttpActionResult> GetIOBoardDetailById(int id)
        {
            try
            {
                // This uses the same id lookup as GetIOBoardById, but the response body is the
                // richer IoBoardDetail type.
                var ioBoard = await _ioBoardsService.GetDetailByIdAsync(id);
                return Ok(ioBoard);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }

        /// <param name="id"></param>
        /// <param name="settings"></param>
        [Route("{id}/relays")]
        [HttpPost]
        public async Task<IHttpActionResult> ActivateIOBoardRelays(int id, [FromBody]IoBoardRelaySetting[] settings)
        {
            try
            {
                // The body's settings array goes to the service as received, and success answers
                // 204 with no body.
                await _ioBoardsService.ActivateOutputsAsync(id, settings);
                return StatusCode(HttpStatusCode.NoContent);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }
    }
}
