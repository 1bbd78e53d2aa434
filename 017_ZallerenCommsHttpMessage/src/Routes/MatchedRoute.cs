/*
 * Result of a successful lookup: the route, its named URI captures and the original request.
 */
using System.Collections.Generic;

namespace Zalleren.Comms.HttpMessage.Routes
{
    public class MatchedRoute
    {
        public Route Route { get; set; }
        public IDictionary<string, string> UriParams { get; set; }
        public HttpRequest Request { get; set; }
    }
}
