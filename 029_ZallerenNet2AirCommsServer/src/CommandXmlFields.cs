namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// XPaths of the parameters of a queued air command, in the make-command form the other
    /// handlers (AirCommsServer.5) read.
    /// </summary>
    internal static class CommandXmlFields
    {
        private const string Parameter = "/command/make-command/parameter-list/parameter[@name='{0}']";

        public static readonly string SerialNumberFieldName = string.Format(Parameter, "SerialNumber");
        public static readonly string SerialNumberListFieldName = string.Format(Parameter, "SerialNumbers");
        public static readonly string ChannelNumberFieldName = string.Format(Parameter, "ChannelNumber");
        public static readonly string PowerLevelFieldName = string.Format(Parameter, "PowerLevel");
        public static readonly string FileNameFieldName = string.Format(Parameter, "FileName");
        public static readonly string FirmwareVersionFieldName = string.Format(Parameter, "FirmwareVersion");
        public static readonly string MacAddressFieldName = string.Format(Parameter, "MacAddress");
        public static readonly string UserIdFieldName = string.Format(Parameter, "UserId");
        public static readonly string CardNumberFieldName = string.Format(Parameter, "CardNumber");
    }
}
