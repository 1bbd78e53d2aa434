using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Zalleren.Login;
using Zalleren.Net2.Utils;

namespace Zalleren.Login.Tests
{
    /// <summary>
    /// Plays the operator at the Logon dialog: types the user name and each password in turn and
    /// presses OK, closing any message box that comes up (and counting them).
    /// </summary>
    public static class LogonDriver
    {
        public static int MessageBoxes;

        /// <summary>SocketConnection reads its client ID from this key, which must exist.</summary>
        public static void PrepareRegistry()
        {
            Registry.CurrentUser.CreateSubKey(RegistryFunctions.GetRegistryKey(@"Software\Zalleren Access")).Dispose();
        }

        public static bool Login(ServerConnection connection, string user, string[] passwords, out int userID, out string name, out int level)
        {
            MessageBoxes = 0;
            int next = 0;
            bool clicking = false;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (!(form is Logon))
                    {
                        MessageBoxes++;
                        form.DialogResult = DialogResult.OK;
                        return;
                    }
                }
                var logon = Application.OpenForms.OfType<Logon>().FirstOrDefault();
                if (logon == null || !logon.Visible || clicking || next >= passwords.Length)
                    return;
                var boxes = logon.Controls.OfType<TextBox>().ToArray();
                boxes.First(b => b.PasswordChar == '\0').Text = user;
                boxes.First(b => b.PasswordChar != '\0').Text = passwords[next++];
                clicking = true;
                // Clicked from the message loop, not inside Tick, so the timer goes on ticking
                // (and closes the message box) while the click's message box is up.
                logon.BeginInvoke((Action)(() =>
                {
                    ((Button)logon.AcceptButton).PerformClick();
                    clicking = false;
                }));
            };
            timer.Start();
            try
            {
                return new Logon(connection).AttemptLogin(out userID, out name, out level, "PAID");
            }
            finally
            {
                timer.Stop();
            }
        }
    }

    public static class Program
    {
        /// <summary>
        /// LogonHost HOST USER PASSWORD...: connects, logs in; exit code 5 on success, 3 if the
        /// dialog gave up. Logon itself ends the process (code 0) on the third failure.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            LogonDriver.PrepareRegistry();
            var connection = new ServerConnection();
            connection.Connect(args[0], "PAID");
            int id, level;
            string name;
            bool ok = LogonDriver.Login(connection, args[1], args.Skip(2).ToArray(), out id, out name, out level);
            Console.WriteLine("AttemptLogin returned {0} {1} {2} {3} boxes={4}", ok, id, name, level, LogonDriver.MessageBoxes);
            return ok ? 5 : 3;
        }
    }
}
