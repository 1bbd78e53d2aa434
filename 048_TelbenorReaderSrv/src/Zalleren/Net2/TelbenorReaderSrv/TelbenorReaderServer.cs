/*
 * Adapts the reader's WCF host to the ILoadableServer start and stop calls. On start the hosting
 * process opens the named-pipe service, and on stop it tears down clients, host and state machine.
 * Exceptions from either step are logged here and not rethrown.
 */
using Zalleren.Net2.DesktopReaderInterfaces;
using System;
using log4net;
using System.Reflection;

namespace Zalleren.Net2.TelbenorReaderSrv
{
    public class TelbenorReaderServer : ILoadableServer
    {
        private static readonly ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region ILoadableServer implementation

        public void OnStart(string[] args)
        {
            try
            {
                _logger.InfoFormat("TelbenorReaderServer - OnStart - creating WCF service");
                TelbenorReaderServiceHost.CreateWcfService();
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        public void OnStop()
        {
            try
            {
                _logger.InfoFormat("TelbenorReaderServer - OnStop");
                TelbenorReaderServiceHost.CloseWcfService();
                _logger.InfoFormat("TelbenorReaderServer: STOP - STOPPED");
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        #endregion
    }
}
