using System;
using System.Reflection;
using log4net;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>Components of the server that report exceptions to NetExceptionMonitor.</summary>
    internal static class Diagnostics
    {
        internal enum Components
        {
            CommsServer
        }
    }

    /// <summary>
    /// Reports exceptions that stop a component of the server. The source gives only the call;
    /// a report is logged as fatal.
    /// </summary>
    internal sealed class NetExceptionMonitor
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static NetExceptionMonitor GetNetExceptionMonitor { get; } = new NetExceptionMonitor();

        public void ReportComponentExceptionSystemCritical(Diagnostics.Components component, Exception exception, string context)
        {
            _logger.Fatal($"{component}: {context}", exception);
        }
    }
}
