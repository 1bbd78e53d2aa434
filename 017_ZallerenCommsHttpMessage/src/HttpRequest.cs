/*
 * A request adds the URI and the verb that route matching compares.
 */
namespace Zalleren.Comms.HttpMessage
{
    public class HttpRequest : HttpMessage
    {
        public string Uri { get; set; }
        public Verb Verb { get; set; }
    }
}
