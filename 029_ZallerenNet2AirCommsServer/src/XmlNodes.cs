/*
 * Builds each XPath once, at type initialization, by formatting CommandXmlFields.ParameterXPath
 * with a parameter name.
 */
namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// XPaths of the parameters of queued air commands, in the make-command form of
    /// CommandXmlFields.
    /// </summary>
    internal static class CommonXmlNodes
    {
        public static readonly string SERIAL_NUMBER = string.Format(CommandXmlFields.ParameterXPath, "SerialNumber");
        public static readonly string BRIDGE_SERIAL_NUMBER = string.Format(CommandXmlFields.ParameterXPath, "BridgeSerialNumber");
    }

    internal static class AirCommsServerXmlNodes
    {
        public static readonly string BANK = string.Format(CommandXmlFields.ParameterXPath, "Bank");
        /// <summary>
        /// Reuses the CommonXmlNodes string, so both classes hold the same XPath for the bridge
        /// serial number.
        /// </summary>
        public static readonly string BRIDGE_SERIAL_NUMBER = CommonXmlNodes.BRIDGE_SERIAL_NUMBER;
    }

    internal static class AccessControlEngineXmlNodes
    {
        public static readonly string NANO_SERIAL_NUMBER = string.Format(CommandXmlFields.ParameterXPath, "NanoSerialNumber");
    }
}
