/*
 * Holds the string keys the channel classes share: configuration property names, channel command
 * names, message property keys, remoted method names, header names, session tag names, a URL
 * prefix and a list of executable names. The struct has only const members and no instance state.
 * Several later constants are defined as earlier ones, so two naming schemes resolve to the same
 * string. Because const values are copied into the calling code when it is compiled, changing one
 * here takes effect only after every assembly that uses it is rebuilt.
 */
using System;

namespace Zalleren.Remoting.Channel
{
    /// <summary>
    /// General constants
    /// </summary>
    internal struct PaxConstants
    {
        // Properties
        internal const String GUID_PROP_IDENT = "Guid";

        /// <summary>
        /// Configuration keys mix casings, such as "UsersList" and "notify", so the exact spelling
        /// and casing here is what a settings lookup must match.
        /// </summary>
        internal const String USER_LIST_PROP = "UsersList";
        internal const String NOTIFY_PROP = "notify";
        internal const String LISTEN_PROP = "listen";
        internal const String PORT_PROP = "port";
        internal const String PRIORITY_PROP = "priority";
        internal const String USER_PORT_PROP = "UserPort";
        internal const String USER_SERVER_PROP = "server";
        internal const String USER_NAME_PROP  = "UserId";
        internal const String USER_PASSWORD_PROP = "Password";
        internal const String USER_TICKET_PROP = "UserTicket";
        internal const String ENCRYPTION_PROP = "Encryption";

        // Channel Name
        internal const String CHANNEL_NAME = "Zalleren Remoting Channel";

        // General Commands
        internal const String GET_USERS_COMMAND = "GetUsers";
        internal const String AUTHENTICATE_COMMAND = "AuthenticateUser";
        internal const String VALIDATE_USER_COMMAND = "ValidateOperator";

        // Message properties
        internal const String CHANNEL_COMMAND_MSG_PROP = "__ChannelCommand";
        /// <summary>
        /// Message property keys all start with a double underscore, which keeps them apart from
        /// the plain configuration keys above.
        /// </summary>
        internal const String URI_MSG_PROP = "__Uri";
        internal const String USER_NAME_MSG_PROP = "__UserName";
        internal const String PASSWORD_MSG_PROP = "__UserPassword";
        internal const String FAILED_AUTHENTICATION_MSG_PROP = "__AuthenticationFailure";
        internal const String USER_TICKET_MSG_PROP = "__UserTicket";
        internal const String REQUEST_URI_MSG_PROP = "__RequestUri";
        internal const String METHOD_NAME_MSG_PROP = "__MethodName";

        /// <summary>
        /// ".ctor" is the name the runtime gives an instance constructor.
        /// </summary>
        internal const String CONSTRUCTOR_METHOD_NAME = ".ctor";
        internal const String INIT_LIFETIME_METHOD_NAME = "InitializeLifetimeService";
        internal const String START_ENGINE_METHOD_NAME = "StartEngine";
        internal const String DISPOSE_METHOD_NAME = "Dispose";
        internal const String DISCONNECT_METHOD_NAME = "Disconnect";
        internal const String DOCOMMAND_METHOD_NAME = "DoCommand";
        internal const String GET_USERS_LIST_METHOD_NAME = "GetListOfOperators";
        internal const String NET2_TEST_EVENT_METHOD_NAME = "_remoteEngineManager_Net2Event";
        /// <summary>
        /// This is a message property key with the double-underscore prefix, although it sits among
        /// the method names.
        /// </summary>
        internal const String CUSTOM_ERRORS_MSG_PROP = "__CustomErrorsEnabled";

        /// <summary>
        /// Both header names use the "X-" prefix for custom headers, and their spelling and casing
        /// are kept exactly.
        /// </summary>
        internal const String ENCRYPTION_SESSION_GUID_HDR = "X-Session-Id";
        internal const String RSA_PUBLIC_KEY_HDR = "X-Public-Key";

        internal const String FULL_URL_HDR = "fullURL";

        internal const String RSA_PUBLIC_KEY_SESSION = "Session";
        /// <summary>
        /// "guid", "key" and "iv" are the tag names for the parts of an AES session: its
        /// identifier, its key and its initialization vector.
        /// </summary>
        internal const String AES_SESSION_GUID_TAG = "guid";
        internal const String AES_SESSION_KEY_TAG = "key";
        internal const String AES_SESSION_IV_TAG = "iv";

        internal const String CHANNEL_URL_PREFIX = "zalleren";

        /// <summary>
        /// Three executable file names are joined with '|' in one string, so adding another name
        /// means appending it after one more '|'.
        /// </summary>
        internal const String ALLOWED_EXES_FOR_STARTENGINE = "Zalleren.Net2.CommsServerService.exe|EngineHarness.exe|EngineHarness.vshost.exe";

        // The names the channel classes use. The channel guid lives under the key ZallerenChannel gives it.
        internal const String PropKey_ClientId = "ChannelGuid";
        /// <summary>
        /// These aliases are defined as the earlier constants rather than as copies of their text,
        /// so they change whenever the originals change.
        /// </summary>
        internal const String PropKey_ChannelPriority = PRIORITY_PROP;
        internal const String PropKey_SystemEncryption = ENCRYPTION_PROP;

        internal const String Client_Channel_Initial_Name = CHANNEL_NAME;
        internal const String Client_Channel_Hyphon = "-";

        internal const String Property_ChannelCmd_UserGetList = GET_USERS_COMMAND;
        internal const String Property_ChannelCmd_UserLogon = AUTHENTICATE_COMMAND;
        internal const String Property_UserList = USER_LIST_PROP;
        internal const String Property_Message_CommandKey = CHANNEL_COMMAND_MSG_PROP;
        internal const String Property_Message_UriKey = URI_MSG_PROP;
        internal const String Property_RequestUriKey = REQUEST_URI_MSG_PROP;
        /// <summary>
        /// URI_Key and Property_Message_UriKey both resolve to "__Uri", so either name reaches the
        /// same message property.
        /// </summary>
        internal const String URI_Key = URI_MSG_PROP;
        internal const String URI_Admin = "URI_Admin";
        internal const String Property_ExceptionData_Type = "__ExceptionType";

        // Exception texts: no wording is given in the source, so each is its own name.
        internal const String Exception_InvalidPermissions2 = "Exception_InvalidPermissions2";
        internal const String Exception_ToDo = "Exception_ToDo";
        internal const String InternalError_NotImplemented_IClientChannelSink_GetRequestStream = "InternalError_NotImplemented_IClientChannelSink_GetRequestStream";
        internal const String InternalError_NotImplemented_IClientChannelSink_ProcessMessage = "InternalError_NotImplemented_IClientChannelSink_ProcessMessage";
        internal const String InternalError_NotImplemented_IClientChannelSink_Properties = "InternalError_NotImplemented_IClientChannelSink_Properties";

    }
}
