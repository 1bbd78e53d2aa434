/*
 * Turns data service exceptions that escape a Web API action into HTTP status codes by throwing
 * HttpResponseException from the filter.
 */
using System.Net;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Filters;
using log4net;
using Zalleren.APIData;

namespace Zalleren.Net2.LocalWebApi
{
    public class ExceptionHandlerAttribute : ExceptionFilterAttribute
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override void OnException(HttpActionExecutedContext context)
        {
            // The checks run top to bottom and the first match throws, so the specific exception
            // types are mapped before the general DataServiceException.
            if (context.Exception is DataServiceUnauthorizedException)
            {
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            if (context.Exception is DataServiceDataNotFoundException)
            {
                throw new HttpResponseException(HttpStatusCode.NotFound);
            }

            if (context.Exception is DataServiceDataConflictException)
            {
                throw new HttpResponseException(HttpStatusCode.Conflict);
            }

            if (context.Exception is DataServiceDataValidationException)
            {
                // Validation failures become status 422, written as a number cast to
                // HttpStatusCode.
                throw new HttpResponseException((HttpStatusCode)422);
            }

            // An exception that matches none of these checks makes the method return without
            // throwing, which leaves the response to Web API's default handling.
            if (context.Exception is DataServiceException)
            {
                throw new HttpResponseException(HttpStatusCode.InternalServerError);
            }
        }
    }
}
