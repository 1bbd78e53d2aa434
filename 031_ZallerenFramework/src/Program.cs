using System;
using System.Windows.Forms;

namespace Zalleren.Framework
{
    static class Program
    {
        /// <summary>
        /// The session token a launching client hands over; ZallerenMain skips the server chooser
        /// and passes it to Logon when it is set.
        /// </summary>
        public static string ClientSessionToken { get; set; }

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ZallerenMain(args));
        }
    }
}
