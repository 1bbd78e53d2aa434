/*
 * Builds the XPath of each command parameter once, when the type loads, by putting the parameter's
 * name into ParameterXPath. Handlers pass these paths to SelectSingleNode or SelectNodes on the
 * command node.
 */
namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// XPaths of the parameters of a queued air command, in the make-command form the other
    /// handlers (AirCommsServer.5) read.
    /// </summary>
    internal static class CommandXmlFields
    {
        internal const string ParameterXPath = "/command/make-command/parameter-list/parameter[@name='{0}']";

        /// <summary>
        /// These are static readonly rather than const because string.Format runs at run time. The
        /// names in them are matched case-sensitively.
        /// </summary>
        public static readonly string SerialNumberFieldName = string.Format(ParameterXPath, "SerialNumber");
        public static readonly string SerialNumberListFieldName = string.Format(ParameterXPath, "SerialNumbers");
        public static readonly string ChannelNumberFieldName = string.Format(ParameterXPath, "ChannelNumber");
        public static readonly string PowerLevelFieldName = string.Format(ParameterXPath, "PowerLevel");
        public static readonly string FileNameFieldName = string.Format(ParameterXPath, "FileName");
        public static readonly string FirmwareVersionFieldName = string.Format(ParameterXPath, "FirmwareVersion");
        public static readonly string MacAddressFieldName = string.Format(ParameterXPath, "MacAddress");
        public static readonly string UserIdFieldName = string.Format(ParameterXPath, "UserId");
        public static readonly string CardNumberFieldName = string.Format(ParameterXPath, "CardNumber");
    }
}
