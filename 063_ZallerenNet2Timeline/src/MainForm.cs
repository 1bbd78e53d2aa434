/*
 * Connects to a server, logs in and shows an event timeline control that fills the form. On load,
 * the host comes from settings, or from a chooser dialog when running as a client with no session
 * token. The load then connects, checks the licence, logs in, sets up data access from the
 * server's SQL connection string, and docks the timeline with its date range. A splash screen
 * stays up for at least half a second. Mouse, key and control events refresh UserLastActive, and a
 * timer ends the process once idle time reaches the configured interval.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Zalleren.Login;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Timeline.Control;
using log4net;


namespace Zalleren.Net2.Timeline
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Written by the mouse, key and control activity handlers and read by the timer tick to
        /// measure idle time.
        /// </summary>
        public DateTime UserLastActive { get; set; }
        /// <summary>
        /// Idle limit in minutes, read from the database after login; zero or less leaves the idle
        /// timer disabled.
        /// </summary>
        private int AutoLogOutInterval { get; set; }

        private int userID, level;
        private string username;
        private const string applicationName = "ZALLEREN.NET2.TIMELINE";
        /// <summary>
        /// Connect must succeed before Logon or SQLConnectionString are used on this object.
        /// </summary>
        private Zalleren.Login.ServerConnection serverConnection = new Zalleren.Login.ServerConnection();
        private ServerConfig _serverConfig;
        private string host;
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public MainForm()
        {
            InitializeComponent();

            Icon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
            this.Text = Zalleren.Net2.Timeline.Control.Language.GetText("TimelineTitle");
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Depends on etc having been created during a successful MainForm_Load.
            etc.SaveSettings();
        }

        /// <summary>
        /// Assigned only in MainForm_Load, after login and data access setup have succeeded.
        /// </summary>
        Zalleren.Net2.Timeline.Control.EventTimelineControl etc;

        private void MainForm_Load(object sender, EventArgs e)
        {
            SplashScreen splashscreen = null;

            try
            {
                host = Net2Settings.HostName;

                // An empty result (cancelled dialog or blank name) keeps the host read from
                // settings.
                if (Net2Settings.Client && Program.ClientSessionToken == null)
                {
                    string chosenHost = ChooseAndSetHost();
                    if (chosenHost.Length > 0)
                        host = chosenHost;
                }
            }
            catch (Exception ex)
            {
                // Startup carries on after this error with whatever value host already holds.
                _logger.Error("error reading hostname", ex);
            }

            _logger.Info("ZALLEREN.NET2.TIMELINE starting...");

            _logger.Info("opening TIMELINE.IC");
            _logger.Info("ZALLEREN.NET2.TIMELINE starting...");

            splashscreen = new SplashScreen { TopMost = false };
            splashscreen.Show();

            _logger.Info(String.Format("attempting login to {0}", host));

            try
            {
                _serverConfig = serverConnection.Connect(host, applicationName);
                if (!_serverConfig.IsLicenced)
                {
                    MessageBox.Show(Zalleren.Net2.Timeline.Control.Language.GetText("MsgNoLicence"));
                    Environment.Exit(0);
                }
            }
            catch (Exception)
            {
                // Any exception thrown by Connect ends up here, not only timeouts.
                MessageBox.Show("Connection timed out.");
                Environment.Exit(0);
            }

            if (!serverConnection.IsConnected)
            {
                // Thrown outside any try, so this exception leaves the Load handler.
                throw new Exception("Connection timed out.");
            }

            DateTime splashTimer = DateTime.Now;
            // Start of the minimum splash time: later code waits until this moment before hiding
            // the splash.
            DateTime splashExpire = splashTimer.AddSeconds(0.5);

            Application.DoEvents();

            try
            {

                _logger.Info("attempting TIMELINE.NET2 login");
                Logon lgn = new Logon(serverConnection, false);

                string sqlConnectionString = serverConnection.SQLConnectionString;

                // A failed login throws here, and the general catch below logs it as fatal and
                // exits.
                if (!lgn.AttemptLogin(out userID, out username, out level, applicationName, Program.ClientSessionToken))
                    throw new Exception("Login FAILED");

                _logger.Info("login successful");

                Application.DoEvents();

                _logger.Info("UserID:" + userID);
                _logger.Info("Username:" + username);
                _logger.Info("Level:" + level);
                _logger.Info("Client session:" + (Program.ClientSessionToken != null ? "present" : "none"));

                splashscreen.TopMost = true;

                // Passed by ref, so the string may be changed before Initialise uses it.
                DataAccess.CheckConnectionString(ref sqlConnectionString);

                try
                {
                    DataAccess.Initialise(sqlConnectionString);
                }
                catch
                {
                    // Pumps messages until the half second has passed, so the splash stays visible
                    // before the SQL error is raised.
                    while (splashExpire > DateTime.Now)
                    {
                        Application.DoEvents();
                    }

                    splashscreen.Hide();
                    throw new Exception(Zalleren.Net2.Timeline.Control.Language.GetText("ProblemConnectingSql"));
                }

                Application.DoEvents();

                etc = new Zalleren.Net2.Timeline.Control.EventTimelineControl() { userId = userID, Dock = DockStyle.Fill };

                this.Controls.Add(etc);
                // Lets activity inside the timeline control reset the idle clock as well.
                etc.UserLastActiveEvent += new EventHandler(HandleSetUserLastActive);

                DateTime fromDate, toDate;

                fromDate = DateTime.Now;
                fromDate = fromDate.AddYears(-1);

                toDate = DateTime.Now;
                toDate = toDate.AddYears(7);

                // Subtracting DayOfYear and adding one lands on day 1 of the same year; for
                // example, DayOfYear 75 gives AddDays(-74). So fromDate is January 1 of last year
                // and toDate is January 1 seven years ahead.
                fromDate = fromDate.AddDays(-1 * fromDate.DayOfYear + 1);
                toDate = toDate.AddDays(-1 * toDate.DayOfYear + 1);

                // Passes today as the centre, with the number of whole days back to fromDate and
                // forward to toDate.
                etc.InitialiseDateRange(DateTime.Now, (int)DateTime.Now.Subtract(fromDate).TotalDays, (int)toDate.Subtract(DateTime.Now).TotalDays);
                etc.SetupDepartmentSelector();

                while (splashExpire > DateTime.Now)
                {
                    Application.DoEvents();
                }
                splashscreen.Hide();

                // Reads from the database through DataAccess, so it must come after
                // DataAccess.Initialise.
                AutoLogOutInterval = GetAutologOutInterval();

                if (AutoLogOutInterval > 0)
                {
                    UserLastActive = DateTime.Now;
                    // The timer runs only when an interval is configured; otherwise no auto-logout
                    // happens.
                    this.tmrUserLastActive.Enabled = true;
                }


            }
            catch (UnauthorizedAccessException)
            {
                // Access denial raised anywhere in the login block shows this message instead of
                // being logged as fatal.
                MessageBox.Show(Zalleren.Net2.Timeline.Control.Language.GetText("MsgNoAccess"));
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                // Covers a failed login, the SQL connection problem and any other startup error;
                // the process exits without a message box.
                _logger.Fatal("Login Failed", ex);
                Environment.Exit(0);
            }
            finally
            {
                // Runs on every path out of the try, including normal completion, so the splash is
                // always disposed.
                splashscreen.Dispose();
            }
        }

        private void MainForm_MouseMove(object sender, MouseEventArgs e)
        {
            UserLastActive = DateTime.Now;
        }

        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            UserLastActive = DateTime.Now;
        }

        private void tmrUserLastActive_Tick(object sender, EventArgs e)
        {
            var ts = DateTime.Now - UserLastActive;

            // Example: with an interval of 15 and no activity for 15 minutes or more, the process
            // exits.
            if (ts.TotalMinutes >= AutoLogOutInterval)
            {
                _logger.InfoFormat("Checking if user is older than {0}", AutoLogOutInterval);
                System.Environment.Exit(0);
            }
        }

        private static int GetAutologOutInterval()
        {
            DataAccess da = new DataAccess();
            return da.GetAutoLogoutInterval();
        }

        private void HandleSetUserLastActive(object sender, EventArgs e)
        {
            UserLastActive = DateTime.Now;
        }

        /// <summary>
        /// Returns the chosen server name and saves it to settings, or returns an empty string if
        /// the dialog is cancelled or the name is blank.
        /// </summary>
        private static string ChooseAndSetHost()
        {
            string result;
            var frm = new ServerChooser { StartPosition = FormStartPosition.CenterScreen };

            if (frm.ShowDialog() == DialogResult.OK && frm.ServerName.Length > 0)
            {
                result = frm.ServerName;
                Net2Settings.HostName = result;
            }
            else
            {
                result = "";
            }

            // The chooser's connections are closed and the dialog disposed whether or not a server
            // was chosen.
            frm.CloseConnections();
            frm.Dispose();
            return result;
        }
    }
}
