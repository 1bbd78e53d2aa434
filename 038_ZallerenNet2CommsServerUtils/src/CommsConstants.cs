namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// XPaths of the parameters of queued air commands, in the make-command form of the queued
    /// commands.
    /// </summary>
    public static class CommsConstants
    {
        private const string Parameter = "/command/make-command/parameter-list/parameter[@name='{0}']";

        public static readonly string CmdSetNanoConfigSerialNosXPathSerialNo = string.Format(Parameter, "NanoSerialNumbers");
        public static readonly string CmsSsciSN = string.Format(Parameter, "NanoSerialNumber");
        public static readonly string CmdSsciSscinPath = string.Format(Parameter, "SecondaryChannelIndex");
        public static readonly string CmsEibSN = string.Format(Parameter, "NanoSerialNumber");
        public static readonly string CmdGetEasyproxDiagnosticsPathSerialNo = string.Format(Parameter, "NanoSerialNumbers");
    }

    public static class Constants
    {
        /// <summary>The node naming an air command (a VALID_NANO_COMMAND_CODES name).</summary>
        public const string AIR_COMMAND_XPATH = "/command/make-command/air-command";
    }
}
