/*
 * Entry point that writes a start banner to the log4net log and then runs the log collector wizard
 * as the application's main form.
 */
using System;
using System.Windows.Forms;
using Zalleren.Net2.Utils;
using System.Reflection;
using log4net;

namespace Zalleren.LogCollector;

public static class Program
{
    /// <summary>
    /// The logger is named after the Program class, found through reflection on the current method.
    /// </summary>
    private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    public static void Main()
    {
        // These separator lines make the start of each run easy to find in a log file that holds
        // several runs.
        _logger.Info("===================================================================================");
        _logger.Info("===================================================================================");
        _logger.Info("===================================================================================");
        _logger.Info("=======================Starting out of band log collector==========================");
        _logger.Info("===================================================================================");

        var logCollectorWizardSheet = new LogCollectorWizardSheet();

        Application.EnableVisualStyles();
        Application.DoEvents();
        // Run blocks until the wizard window closes, and then Main returns.
        Application.Run(logCollectorWizardSheet);
    }
}
