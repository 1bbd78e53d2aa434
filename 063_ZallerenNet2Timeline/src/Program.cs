using System;
using System.Windows.Forms;
using Zalleren.Net2.Utils;


namespace Zalleren.Net2.Timeline
{
    static class Program
    {
        public static string ClientSessionToken { get; set; }

        [STAThread]
        static void Main()
        {
            // Loop through each command line argument
            string[] sArgs = Environment.GetCommandLineArgs();
            for (int i = 0; i < sArgs.Length; i++)
            {
                // Parse out the arg name
                string sArg = sArgs[i];
                // The first seven characters are the switch; its first six, lowercased, name it.
                // The value is whatever follows the seven. Shorter arguments are no switch.
                string sArgName = sArg.Length < 7 ? string.Empty : sArg.Substring(0, 6).ToLowerInvariant();

                if (sArgName == "server" || sArgName == "person")
                {
                    // An argument whose trimmed length is exactly seven has no value and leaves
                    // the setting unchanged.
                    if (sArg.Trim().Length != 7)
                    {
                        Net2Settings.HostName = sArg.Substring(7).Trim();
                    }
                }
                else if (sArgName == "sessio" || sArgName == "ptoken")
                {
                    if (sArg.Trim().Length != 7)
                    {
                        ClientSessionToken = sArg.Substring(7).Trim();
                    }
                }
            }


            // Both calls must come before any window is created, so they precede Application.Run.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
