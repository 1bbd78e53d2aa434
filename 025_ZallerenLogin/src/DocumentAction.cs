namespace Zalleren.Login
{
    /// <summary>
    /// The action character at offset 8 of a framed reply (after the 8-digit length): an
    /// encrypted reply or a base64 server-information reply.
    /// </summary>
    internal static class DocumentAction
    {
        public const int authenticate = 1;
        public const int serverInfo = 2;
    }
}
