/*
 * A response adds the HTTP status code to the headers and body.
 */
using System.Net;

namespace Zalleren.Comms.HttpMessage
{
    public class HttpResponse : HttpMessage
    {
        public HttpStatusCode StatusCode { get; set; }
    }
}
