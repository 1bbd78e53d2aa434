using System;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// Names of the tables the server's XML is loaded into; each is the name of the typed table of
    /// its set.
    /// </summary>
    internal static class OemXmlConstants
    {
        internal const string OPERATORS_TABLE = "Operator";
        internal const string DOORS_TABLE = "Door";
        internal const string ACCESS_LEVELS_TABLE = "AccessLevel";
        internal const string ACCESS_LEVEL_DETAIL_TABLE = "AccessLevelDetail";
        internal const string INDIVIDUAL_READER_AREAS_TABLE = "IndividualReaderAreas";
        internal const string TIME_ZONES = "Timezones";
    }

    /// <summary>
    /// Settings of the client's remoting channel.
    /// </summary>
    internal static class OemConstants
    {
        /// <summary>
        /// Prefix of the client channel's name.
        /// </summary>
        internal const string OEM_CHANNEL_NAME = "OemClient";

        /// <summary>
        /// The channel's "Encryption" setting that turns on its Rijndael (AES) encryption sink.
        /// </summary>
        internal const bool ENCRYPTION_RIJNDAEL = true;
    }

    /// <summary>
    /// Keys of the properties a ZallerenChannel is created with.
    /// </summary>
    internal static class ChannelProperties
    {
        internal const string ChannelName = "namePrefix";
        internal const string RemotingPort = "port";
        internal const string RemotingHost = "server";
        internal const string EncryptionType = "Encryption";
    }

    /// <summary>
    /// Keys of the channel data sent with each remote object reference.
    /// </summary>
    internal static class ChannelDataParameters
    {
        /// <summary>
        /// The channel checks this entry against its own name before it lends its sink.
        /// </summary>
        internal const string ChannelName = "sinkName";
    }

    internal static class RemotingConstants
    {
        /// <summary>
        /// Appended to the channel URL to reach the server's remoting layer (published by 070's EngineSingleton).
        /// </summary>
        internal const string RemotingSessionURI = "/NCPabRemotingLayer";
    }

    /// <summary>
    /// Operator levels as the server reports them.
    /// </summary>
    public static class EnumOperatorLevel
    {
        public const int PERMISSIONS_NOT_FOUND = 0;
        public const int ADMINISTRATOR = 1;
        public const int READ_ONLY_OPERATOR = 2;
        public const int OPERATOR = 3;
    }

    /// <summary>
    /// Identities that log on with an encrypted password rather than as an operator id; the
    /// engine itself logs on as -1.
    /// </summary>
    public static class EnumAuthentication
    {
        public const int User = -2;
    }

    /// <summary>
    /// Text resources of the library. The resource table (.resx) is not in the source, so each
    /// string is its resource name.
    /// </summary>
    internal static class ResourceString
    {
        internal static string GetCultureString(string name)
        {
            return name;
        }
    }

    public partial class OemClient
    {
        // Names of the tables the server's XML is loaded into.
        private const string CardTemplatesTable = "CardTemplates";
        private const string CameraTable = "Camera";
        private const string UserTable = "User";
        private const string EventTable = "Event";
    }
}
