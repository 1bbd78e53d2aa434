namespace Zalleren.Net2.Net2SvrComms.Messages
{
    /// <summary>
    /// The tags and values of the client socket protocol, as the client (part 025,
    /// Zalleren.Login) writes and reads them.
    /// </summary>
    public static class MessageTags
    {
        public const string Action = "action";
        public const string ActionAuthenticate = "authenticate";
        public const string ActionServerInfo = "serverInfo";
        public const string ActionServerInit = "serverInit";
        public const string EncAuth = "encAuth/clientData";
        public const string Status = "status";
        public const string StatusSuccess = "success";
        public const string StatusFailed = "failed";
        public const string SessionKey = "sessionKey";
        public const string Client = "client";
        public const string ClientData = "clientData";

        // The challenge the key exchange's replies carry; the client answers it in clientData.
        public const string ChallengeAction = "Action";
        public const string ActionChallenge = "004";
        public const string AuthDateTime = "AuthDateTime";

        // The key exchange (action "auth").
        public const string ActionAuth = "auth";
        public const string ClientID = "clientID";
        public const string UserID = "userID";
        public const string PkHash = "pkHash";
        public const string Roaming = "roaming";
        public const string Salt = "salt";
        public const string AuthKeyHash = "authKeyHash";
        public const string AuthPasswordHash = "authPasswordHash";
        public const string EncPassword = "encPassword";
        public const string XmlTags = "xmlTags";
        public const string Guid = "guid";
        public const string PublicKeyHash = "publicKeyHash";
        public const string EncData = "encData";
        public const string MachineKey = "machineKey";

        public const string MessageType = "messageType";
        public const string LoginRequest = "loginRequest_V2";
        public const string LoginWithAdditionalSecurity = "LoginWithAdditionalSecurity";
        public const string Username = "username";
        public const string Password = "password";
        public const string EmailAddress = "emailAddress";
        public const string ChallengeToken = "challengeToken";
        public const string MfaCode = "mfaCode";
        public const string MfaType = "mfaType";
        // The first login step's reply carries its code under "result", the second factor's under "Result".
        public const string Result = "result";
        public const string MfaResult = "Result";

        /// <summary>Reply framing action: the payload is encrypted.</summary>
        public const char FrameEncrypted = '1';
        /// <summary>Reply framing action: the payload is base64 UTF-8 XML.</summary>
        public const char FramePlain = '2';
    }
}
