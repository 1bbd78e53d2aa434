namespace Zalleren.Net2.TriggersActions
{
    /// <summary>
    /// The loopback UDP port on which the Net2 server listens for "SYSTEMDATAMAINTAINED" (see
    /// ActionProcess.NudgeNet2Svr). The source does not hold this class; the port is chosen plainly.
    /// </summary>
    internal static class Net10Controller
    {
        internal const int SYSTEM_MESSAGE_PORT = 12001;
    }
}

namespace Zalleren.Net2.TriggersActions.Core
{
    /// <summary>
    /// Formats shared with the database. The source does not hold this class; the format is the
    /// sortable one ("s") the rest of this part writes dates in.
    /// </summary>
    internal static class GlobalDefs
    {
        internal const string DBDateTimeFormat = "yyyy-MM-ddTHH:mm:ss";
    }
}
