/*
 * Starts the Windows Forms UI, passing command-line arguments to MainUI and running the message
 * loop until it closes.
 */
using System;
using System.Windows.Forms;

namespace Zalleren.Net2.LocalAPI.ConfigurationUtility
{
    static class Program
    {
        [STAThread]
        static void Main(String[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainUI(args));
        }
    }
}
