using System;
using System.Windows.Forms;
using Zalleren.Net2.Utils;

namespace Zalleren.Framework
{
    static class Program
    {
        /// <summary>
        /// The session token a launching client hands over; ZallerenMain skips the server chooser
        /// and passes it to Logon when it is set.
        /// </summary>
        public static string ClientSessionToken { get; set; }

        /// <summary>
        /// The options are read as the timeline (part 063) reads them: the first six characters
        /// name the option ("server"/"person" the host, "sessio"/"ptoken" the session token), the
        /// seventh separates, the rest is the value, e.g. "server=HOST" or "ptoken=TOKEN".
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            foreach (string arg in args)
            {
                string name = arg.Length < 7 ? string.Empty : arg.Substring(0, 6).ToLowerInvariant();
                if ((name == "server" || name == "person") && arg.Trim().Length != 7)
                    Net2Settings.HostName = arg.Substring(7).Trim();
                else if ((name == "sessio" || name == "ptoken") && arg.Trim().Length != 7)
                    ClientSessionToken = arg.Substring(7).Trim();
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ZallerenMain(args));
        }
    }
}
