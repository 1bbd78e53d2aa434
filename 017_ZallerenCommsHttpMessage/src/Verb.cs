namespace Zalleren.Comms.HttpMessage
{
    /// <summary>
    /// HTTP method of an HttpRequest. Routes name it in two spellings (GET and Get); both stand for
    /// the same value, so a route matches whichever spelling registered it.
    /// </summary>
    public enum Verb
    {
        GET,
        POST,
        PUT,
        DELETE,
        PATCH,
        Get = GET,
        Post = POST,
        Put = PUT,
        Delete = DELETE,
        Patch = PATCH
    }
}
