namespace Zalleren.Login
{
    /// <summary>
    /// The server's answer to a GenerateMFA request.
    /// </summary>
    internal class MfaGenResponse
    {
        public string ResponseStringResult { get; set; }
        public bool IsFirstTimeAppAuth { get; set; }
        public bool IsOperatorLockedOut { get; set; }
    }
}
