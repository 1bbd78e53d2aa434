using System;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Zalleren.Net2.Language;


namespace Zalleren.Net2.UserImageVerification
{
    static class Program
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Gets or sets security token to connect to REST API server
        /// </summary>
        public static string ClientSessionToken { get; set; }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] Args)
        {
            foreach (string Arg in Args)
            {
                // Only the first two characters decide the option, lower-cased so that "/N" and
                // "-n" match.
                switch (Arg.Substring(0, Math.Min(2, Arg.Length)).ToLowerInvariant())
                {
                    case "/n": //if server name is provided use it
                    case "-n":
                        // Arguments with only a two-character prefix are ignored; if several are
                        // given, the last one wins.
                        if (Arg.Trim().Length > 2)
                        {
                            Zalleren.Net2.Utils.Net2Settings.HostName = Arg.Substring(2).Trim();
                        }
                        break;

                    // Any other argument longer than two characters is the token, trimmed, so a
                    // later argument replaces an earlier one.
                    default: //if no option provided, assume it's a token string
                        if (Arg.Trim().Length > 2)
                        {
                            ClientSessionToken = Arg.Trim();
                        }
                        break;
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The raw Args are passed on unchanged to the viewer form.
            Application.Run(new DoorViewer(Args));
            return;
        }
    }
}
