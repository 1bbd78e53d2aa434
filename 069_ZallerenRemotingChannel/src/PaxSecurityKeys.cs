namespace Zalleren.Remoting.Channel
{
    /// <summary>
    /// Names the server's encryption sink uses in the session negotiation: the request header that asks for a
    /// session, the session id header, and the tags of the session info it returns.
    /// </summary>
    internal static class PaxSecurityKeys
    {
        internal const string SessionInitializationKey = PaxConstants.RSA_PUBLIC_KEY_HDR;
        internal const string SessionId = PaxConstants.ENCRYPTION_SESSION_GUID_HDR;
        internal const string SessionInitializationVector = PaxConstants.AES_SESSION_IV_TAG;
        internal const string SessionKeyName = PaxConstants.AES_SESSION_KEY_TAG;
    }

    /// <summary>
    /// The same names as the client's encryption sink uses them: it asks for a session with RequestUri = SessionUri
    /// and reads the AES key (EncryptionInfo) and IV (HashSizeInfo) back from the session info.
    /// </summary>
    internal static class PaxConstant
    {
        internal const string RequestUri = PaxSecurityKeys.SessionInitializationKey;
        internal const string SessionUri = PaxConstants.RSA_PUBLIC_KEY_SESSION;
        internal const string SessionId = PaxSecurityKeys.SessionId;
        internal const string EncryptionInfo = PaxSecurityKeys.SessionKeyName;
        internal const string HashSizeInfo = PaxSecurityKeys.SessionInitializationVector;
    }

    /// <summary>
    /// Intended sizes for PaxMessage.CreateNewStream; MemoryStream asks for nothing larger than memory holds.
    /// </summary>
    internal enum PaxStreamConstructor
    {
        MemoryStream = 0
    }
}
