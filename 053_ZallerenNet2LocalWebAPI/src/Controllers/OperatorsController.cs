/*
 * Exposes a GET endpoint at api/v1/operators that fetches the operator list from an injected
 * operators service and returns it as the response body.
 */
using System.Threading.Tasks;
using Zalleren.APIData.Net2;
using System.Web.Http;
using System.Web.Http.Description;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.Net2.LocalWebApi.Auth;

namespace Zalleren.Net2.LocalWebApi.Controllers
{
    [LocalWebApiAuthorize, RoutePrefix("api/v1/operators")]
    public class OperatorsController : ApiController
    {
        private IOperatorsServiceLocal _operatorsServiceLocal { get; }

        public OperatorsController()
        {
        }

        public OperatorsController(IOperatorsServiceLocal operatorsServiceLocal)
        {
            _operatorsServiceLocal = operatorsServiceLocal;
        }

        /// <summary>
        /// The empty route maps to the prefix itself, and ResponseType only documents the body as a
        /// ListOperator array for API descriptions.
        /// </summary>
        [HttpGet, Route("")]
        [ResponseType(typeof(ListOperator[]))]
        public async Task<IHttpActionResult> GetListOfOperators()
        {
            // The service result is returned unchanged with HTTP 200.
            var operators = await _operatorsServiceLocal.GetListOfOperators();
            return Ok(operators);
        }
    }
}
