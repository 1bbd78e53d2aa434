namespace Zalleren.Remoting.UserManagement
{
    /// <summary>
    /// Keys of the remoting message properties the permission sinks read and add.
    /// </summary>
    public static class Constants
    {
        public static class Message
        {
            /// <summary>The ticket 069's client formatter sink adds to each call (PaPermissionLevel.VerifyRequestMessage).</summary>
            public const string ClientGuidKey = "PaPermissionBearer";
            /// <summary>The verified caller's IPermissionLevel, added by the server context sink.</summary>
            public const string ClientUserKey = "__ClientUser";
            public const string MethodNameKey = "__MethodName";
            public const string NotLoggedInMsgKey = "__NotLoggedIn";
            public const string NotLoggedInMsgValue = "The caller has not logged in.";
            public const string InsufficientPermMsgKey = "__InsufficientPermissions";
        }
    }
}
