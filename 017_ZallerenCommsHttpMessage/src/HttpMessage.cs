/*
 * Base for requests and responses: a header map, which the constructor starts empty, plus a string
 * body.
 */
using System.Collections.Generic;

namespace Zalleren.Comms.HttpMessage
{
    public class HttpMessage
    {
        public HttpMessage ()
        {
            Headers = new Dictionary<string, string> ();
        }
            
        public IDictionary<string, string> Headers { get; set; }
        public string Body { get; set; }
    }
}
