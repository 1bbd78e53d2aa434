using Zalleren.APIData.Net2.Commands;
using Zalleren.APIData.Net2.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;

namespace Zalleren.Net2.LocalWebApi.Controllers
{
    using System.Web.Http.Description;
    using Zalleren.APIData;
    using Zalleren.APIData.Net2;
    using FlashAccessReaderInput = Zalleren.APIData.Net2.Commands.FlashAccessReaderInput;
    using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
    using Zalleren.Net2.LocalWebApi.Auth;
    using Zalleren.Net2.Utils;

    /// <summary>
    /// The Net2 commands controller
    /// </summary>
    [LocalWebApiAuthorize]
    [RoutePrefix("api/v1/commands")]
    public class CommandsController : ApiController
    {
        /// <summary>
        /// Left null when the parameterless constructor is used, so every action would then fail
        /// with a null reference when it calls the service.
        /// </summary>
        private ICommandsServiceLocal _commandsService { get; }
        
        /// <summary>
        /// This constructor is to ensure swagger doesn't freak out
        /// </summary>
        public CommandsController(){}
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commandsService"></param>
        public CommandsController(ICommandsServiceLocal commandsService)
        {
            // The dependency resolver must pick this constructor for requests; the parameterless
            // one leaves the service unset.
            _commandsService = commandsService;
        }

        /// <summary>
        /// Silence Alarms
        /// </summary>
        /// <param name="acus"> The list of serial numbers to be silenced </param>
        /// <response code="200">OK</response>
        /// <response code="400">Bad request</response>
        /// <response code="500">Internal server error</response>
        /// <returns cref="void"></returns>
        [HttpPost]
        [Route("silenceAlarms")]
        public async Task<IHttpActionResult> SilenceAlarms([FromBody] SilenceAlarmDetail acus)
        {
            try
            {
                // A null body leaves acus null, and dereferencing it throws inside the try, so the
                // caller receives 500 rather than 400.
                await _commandsService.SilenceAlarmsAsync(acus.serialNumbers);
                return Ok();
            }
            catch
            {
                // Any exception, including a null body or a validation failure, is reported as 500
                // with no detail.
                return InternalServerError();
            }
        }

        /// <summary>
        /// Open the door
        /// </summary>
        /// <param name="input"> Object containing the door and offline operation number. The offline operation number is off Onli by Default </param>
        /// <response code="200">OK</response>
        /// <response code="400">Bad request</response>
        /// <response code="500">Internal server error</response>
        /// <returns cref="Command"></returns>
        [HttpPost]
        [Route("door/open")]
        [ResponseType(typeof(Command))]
        public async Task<IHttpActionResult> OpenDoor([FromBody] OpenDoorInput input)
        {
            // Only validation failures are mapped here; any other exception leaves the action
            // unhandled, unlike FlashAccessPermitted and ControlLockdown, which turn it into a
            // 500.
            try
            {
                // OpenDoorAsync is reached through a cast to ICommandsService, so the injected
                // instance must implement that interface as well, or the cast throws
                // InvalidCastException, which this action does not catch.
                var response = await _commandsService.OpenDoorAsync(input);
                return Ok(response);
            }
            catch (DataServiceDataValidationException dse)
            {
                // Only the first message of the first validation entry is returned; other errors
                // are dropped. An empty error collection would throw here, and that exception is
                // not caught by this action.
                return BadRequest(dse.ValidationErrors.ToArray()[0].Value[0]);
            }
        }

        /// <summary>
        /// Flash the reader with a Access Denied signal.
        /// </summary>
        /// <param name="input"> Object containing the door and offline operation number. The offline operation number is off Onli by Default </param>
        /// <response code="200">OK</response>
        /// <response code="400">Bad request</response>
        /// <response code="500">Internal server error</response>
        /// <returns cref="Command"></returns>
        [HttpPost]
        [Route("door/flashAccessDenied")]
        [ResponseType(typeof(Command))]
        public async Task<IHttpActionResult> FlashAccessDenied([FromBody] FlashAccessReaderInput input)
        {
            try
            {
                var response = await _commandsService.FlashAccessDeniedAsync(input);
                return Ok(response);
            }
            catch (DataServiceDataValidationException dse)
            {
                // Non-validation exceptions are not caught here, so they leave the action instead
                // of becoming 500.
                return BadRequest(dse.ValidationErrors.ToArray()[0].Value[0]);
            }
        }

        /// <summary>
        /// Flash Access Permitted
        /// </summary>
        /// <param name="input"> Object containing the door and offline operation number. The offline operation number is off Onli by Default </param>
        /// <response code="200">OK</response>
        /// <response code="400">Bad request</response>
        /// <response code="500">Internal server error</response>
        /// <returns cref="Command"></returns>
        [HttpPost]
        [Route("door/flashAccessPermitted")]
        [ResponseType(typeof(Command))]
        public async Task<IHttpActionResult> FlashAccessPermitted([FromBody] FlashAccessReaderInput input)
        {

            try
            {
                var response = await _commandsService.FlashAccessPermittedAsync(input);
                return Ok(response);
            }
            catch (DataServiceDataValidationException dse)
            {
                // Validation errors are caught before the general catch, so they surface as 400
                // with the first message rather than 500.
                return BadRequest(dse.ValidationErrors.ToArray()[0].Value[0]);
            }
            catch
            {
                // Any other exception is reduced to a bare 500 with no detail.
                return InternalServerError();
            }
        }

        /// <summary>
        /// Reinstate Door
        /// </summary>
        /// <param name="input"> Object containing the door and offline operation number. The offline operation number is off Onli by Default </param>
        /// <response code="200">Ok</response>
        /// <response code="400">bad request</response>
        /// <response code="500">Internal server error</response>
        /// <returns cref="Command"></returns>
        [HttpPost]
        [Route("door/reinstate")]
        [ResponseType(typeof(Command))]
        public async Task<IHttpActionResult> Reinstate([FromBody] OpenDoorInput input)
        {
            // Every failure, including validation, becomes 500 here; no 400 is produced even
            // though the same OpenDoorInput as OpenDoor is accepted.
            try
            {
                var response = await _commandsService.ReinstateAsync(input);
                return Ok(response);
            }
            catch
            {
                // The exception detail is discarded; the caller sees only 500.
                return InternalServerError();
            }
        }

        /// <summary>
        /// Control Lockdown Area
        /// </summary>
        /// <param name="input"> Object containing the door and offline operation number. The offline operation number is off Onli by Default </param>
        /// <response code="200">Ok</response>
        /// <response code="403">Forbidden</response>
        /// <response code="400">Bad request</response>
        /// <response code="500">Internal server error</response>
        /// <returns cref="Command"></returns>
        [HttpPost]
        [Route("controlLockdown")]
        [ResponseType(typeof(Command))]
        public async Task<IHttpActionResult> ControlLockdown(LockdownInput input)
        {
            //Runtime assertions
            if (Licencing.GetProductType() == Licencing.ProductType.NetAccess) {
                // The key "Controller" and this single message match the shape that the BadRequest
                // mappings read: the first key's first string.
                Dictionary<string, string[]> modelStateErrors = new Dictionary<string, string[]>  
                {   
                    {"Controller", new string[]   
                        {   
                            "You are currently using the Zalleren Net2 Access API. This does not support one touch lockdown"   
                }   
                }
                    };

                // Throwing here is outside the try below, so the BadRequest mapping does not apply
                // and the refusal propagates out of the action instead of becoming a 400 response;
                // the access-only product check runs before any lockdown is sent to the service.
                throw new DataServiceDataValidationException(modelStateErrors);   
            }

            try
            {
                var response = await _commandsService.TriggerLockdownAsync(input);
                return Ok(response);
            }
            catch (DataServiceDataValidationException dse)
            {
                // Only exceptions raised by TriggerLockdownAsync reach this handler; the licence
                // refusal above is thrown before the try.
                return BadRequest(dse.ValidationErrors.ToArray()[0].Value[0]);
            }
            catch
            {
                // Any other service failure is reduced to a bare 500.
                return InternalServerError();
            }
        }

        /// <summary>
        /// Hold the door open
        /// </summary>
        /// <param name="input"> Object containing the door, the hold duration (in seconds), and offline operation number. The offline operation number is off onli by default. The offline operation number is off Onli by Default </param>
        /// <response code="200">OK</response>
        /// <response code="400">Bad request</response>
        /// <response code="500">Internal server error</response>
        /// <returns cref="Command"></returns>
        [HttpPost]
        [Route("door/holdopen")]
        [ResponseType(typeof(Command))]
        public async Task<IHttpActionResult> HoldDoorOpen([FromBody] HoldDoorOpenInput input)
        {
            try
            {
                var response = await _commandsService.HoldDoorOpenAsync(input);
                return Ok(response);
            }
            catch (DataServiceDataValidationException dse)
            {
                // Only the first validation message is sent back, so a request with several
                // invalid fields reports one at a time.
                return BadRequest(dse.ValidationErrors.ToArray()[0].Value[0]);
            }
        }

        /// <summary>
        /// Close the door
        /// </summary>
        /// <param name="input"> Object containing the serial number. The offline operation number is off Onli by Default </param>
        /// <response code="200">OK</response>
        /// <response code="400">Bad request</response>
        /// <response code="500">Internal server error</response>
        /// <returns cref="Command"></returns>
        [HttpPost]
        [Route("door/close")]
        [ResponseType(typeof(Command))]
        public async Task<IHttpActionResult> CloseDoor([FromBody] CloseDoorInput input)
        {
            try
            {
                var response = await _commandsService.CloseDoorAsync(input);
                return Ok(response);
            }
            catch (DataServiceDataValidationException dse)
            {
                // As in the other door actions, only the first message is returned, and
                // non-validation exceptions are left uncaught.
                return BadRequest(dse.ValidationErrors.ToArray()[0].Value[0]);
            }
        }



        /// <summary>
        /// Issue a command to the door
        /// </summary>
        /// <param name="input"> Object containing the command, mode to query mode info and offline operation number</param>
        /// <response code="200">OK</response>
        /// <response code="400">Bad request</response>
        /// <response code="500">Internal server error</response>
        /// <returns cref="Command"></returns>
        [HttpPost]
        [Route("door/control")]
        [ResponseType(typeof(Command))]
        public async Task<IHttpActionResult> ControlDoor([FromBody] ControlDoorInput input)
        {
            try
            {
                var response = await _commandsService.ControlDoorAsync(input);
                return Ok(response);
            }
            catch (DataServiceDataValidationException dse)
            {
                // Only validation errors from the control command become 400; other exceptions
                // leave the action uncaught.
                return BadRequest(dse.ValidationErrors.ToArray()[0].Value[0]);
            }
        }

        /// <summary>
        /// Reset Anti Passback
        /// </summary>
        /// <param name="input"> Object containing area and all areas boolean </param>
        /// <response code="200">OK</response>
        /// <response code="400">Bad request</response>
        /// <response code="500">Internal server error</response>
        /// <returns cref="Command"></returns>
        [HttpPost]
        [Route("antipassback/reset")]
        [ResponseType(typeof(Command))]
        public async Task<IHttpActionResult> ResetAntipassback([FromBody] ResetAntipassbackInput input)
        {
            // There is no try/catch, so validation failures and service errors both propagate out
            // of the action rather than becoming 400 or 500.
            var response = await _commandsService.ResetAntipassbackAsync(input);
            return Ok(response);
        }

    }
}
