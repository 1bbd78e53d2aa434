/*
 * Reads time-sheet settings from the registry into static fields, then on demand runs database
 * queries and writes two HTML reports into a configured folder: one listing who is in and one
 * listing clock-ins since the start of the week. The constructors fill the settings.
 * LoadNewTAEvents and RefreshReports each run a query and then GenerateReports. GenerateReports
 * first writes placeholder report files and a stylesheet if a flag asks for it, then builds both
 * reports. AddRecurringTask schedules a repeating low-priority action at the configured reload
 * period. Every field is static, so all instances share the same settings, flags and locks.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Data;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Language;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// This class loads time and attendance events and generates 
    /// the time and attendance reports.
    /// </summary>
    public class TimeAndAttendanceManager
    {
        #region Properties

        #region Fields

        /// <summary>
        /// Synchronisation object
        /// </summary>
        private static readonly object _talock = new object();
        /// <summary>
        /// Serialises GenerateReports, so a LoadNewTAEvents call and a RefreshReports call cannot
        /// write the same report files at the same time.
        /// </summary>
        private static readonly object _reportlock = new object();
        /// <summary>
        /// Set only when the TimeSheets licence check passes. Without the licence, each
        /// default-constructed instance reads the licence again.
        /// </summary>
        private static bool ispopulated;
        private static bool timesheetactive;
        private static bool showlastpos;
        /// <summary>
        /// Used as a number of seconds when the warning time is worked out, and also passed to both
        /// report queries. A registry value of 0 becomes 24.
        /// </summary>
        private static int wd; //warning duration
        private static bool showOW;
        private static bool showprintbtn;
        private static string reportpath;
        /// <summary>
        /// Compared with (int)DayOfWeek, where Sunday is 0. It holds the registry value minus one,
        /// so a stored 2 gives 1 (Monday). A missing value also gives 1.
        /// </summary>
        private static int weekstart;
        private static bool paxtonsite;
        /// <summary>
        /// Number of seconds between recurring reloads. A registry value of 0 becomes 900, which is
        /// fifteen minutes.
        /// </summary>
        private static int reloadperiod;
        /// <summary>
        /// When true, the next report run deletes and rewrites the placeholder report files and the
        /// stylesheet before building the reports.
        /// </summary>
        private static bool checkfilecreation;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new instance of the time and attendance 
        /// manager.
        /// </summary>
        public TimeAndAttendanceManager()
        {
            // Only the first successful population reads the registry. Later instances reuse the
            // static values.
            if (!ispopulated) PopulateMe();
        }

        /// <summary>
        /// Constructs a new instance of the time and attendance 
        /// manager.
        /// </summary>
        public TimeAndAttendanceManager(bool repopulate)
        {
            // Passing false does nothing, not even a first population, so settings stay as they
            // are until some other instance fills them.
            if (repopulate)
            {
                ispopulated = false;
                PopulateMe();
            }
        }

        /// <summary>
        /// When the TimeSheets licence is missing, this leaves every other field at its earlier
        /// value. Both report entry points then return early because timesheetactive is false.
        /// </summary>
        private static void PopulateMe()
        {
            timesheetactive = Licencing.IsApplicationLicenced(LicencedProducts.TimeSheets);
            if (timesheetactive)
            {
                // An empty string means the value is missing, and a missing value defaults to
                // true. Reading it as a boolean only happens when something is stored.
                showlastpos = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(LicencedProducts.TimeSheets), ReportRegistry.ShowLastPosition) == string.Empty ? true : RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(LicencedProducts.TimeSheets), ReportRegistry.ShowLastPosition);
                wd = RegistryFunctions.ReadIntFromRegistry(RegistryFunctions.GetRegistryKey(LicencedProducts.TimeSheets), ReportRegistry.WarningDuration);
                if (wd == 0) wd = 24;

                showOW = RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(LicencedProducts.DataCollection), ReportRegistry.OutWorking);
                showprintbtn = RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(LicencedProducts.DataCollection), ReportRegistry.ShowPrintButton);

                reportpath = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(LicencedProducts.TimeSheets), ReportRegistry.ReportPath);
                // An empty TimeSheets report path falls back to the DataCollection product's
                // report path.
                if (reportpath == string.Empty)
                {
                    reportpath = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(LicencedProducts.DataCollection), ReportRegistry.ReportPath);
                }

                // Example: no stored value gives 1 (Monday). A stored 1 gives 0 (Sunday).
                weekstart = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(LicencedProducts.TimeSheets), ReportRegistry.UserWeekStart) == string.Empty ? 1 : RegistryFunctions.ReadIntFromRegistry(RegistryFunctions.GetRegistryKey(LicencedProducts.TimeSheets), ReportRegistry.UserWeekStart) - 1;
                paxtonsite = RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(LicencedProducts.DataCollection), ReportRegistry.ZallerenSite);
                reloadperiod = RegistryFunctions.ReadIntFromRegistry(RegistryFunctions.GetRegistryKey(LicencedProducts.TimeSheets), ReportRegistry.RecurringInterval);
                if (reloadperiod == 0) reloadperiod = 900;

                // Forces the template files to be rebuilt on the first report run after each
                // population.
                checkfilecreation = true;
                ispopulated = true;
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Loads any new time and attendance events into the 
        /// database.
        /// </summary>
        public void LoadNewTAEvents()
        {
            // Nothing is queried or written unless the TimeSheets licence was found during
            // population.
            if (!timesheetactive) return;

            // Holds _talock while GenerateReports takes _reportlock. The locks are therefore
            // always acquired in the order _talock, then _reportlock.
            lock (_talock)
            {
                DataProvider.ExecuteNonQuery(SQLQueries.DelTADataFromTempTable_Default);
                GenerateReports();
            }
        }

        /// <summary>
        /// Updates the zero second records and regenerates 
        /// the reports.
        /// </summary>
        public void RefreshReports()
        {
            // Runs without _talock. Only report generation is serialised against LoadNewTAEvents.
            if (!timesheetactive) return;
            UpdateZeroSeconds();
            GenerateReports();
        }

        public void AddRecurringTask()
        {
            ActionsManager am = new ActionsManager();
            // The repeat interval is a DateTime offset from 1970-01-01. With reloadperiod 900 it
            // becomes 1970-01-01 00:15:00. The first run is due that many seconds from now.
            DateTime interval = new DateTime(1970, 1, 1);
            interval = interval.AddSeconds(reloadperiod);

            am.AddAction(new Net2Action() { ActionType = ActionTypeEnum.TimeAndAttendanceManager, ActionPriority = ActionPriorityEnum.Low, DeleteCurrent = true, When = DateTime.Now.AddSeconds(reloadperiod), Interval = interval });
        }

        /// <summary>
        /// Takes effect on the next GenerateReports call, which rewrites the placeholder files and
        /// the stylesheet.
        /// </summary>
        public void RecreateTemplates() { checkfilecreation = true; }

        private static void UpdateZeroSeconds()
        {
            DataProvider.ExecuteNonQuery(SQLQueries.UpdateZeroSeconds);
        }

        private static void GenerateReports()
        {
            lock (_reportlock)
            {
                // An empty or missing folder skips everything and leaves checkfilecreation
                // unchanged. The templates are then still written once the folder exists.
                if (string.IsNullOrEmpty(reportpath) || !new DirectoryInfo(reportpath).Exists) return;
                if (checkfilecreation)
                {
                    CheckFileCreation();
                    // The flag is cleared only after all three files are written. An exception
                    // during creation therefore leads to another attempt on the next run.
                    checkfilecreation = false;
                }
                CreateWhosInReport();
                CreateLoggedInReport();
            }
        }

        private static void CreateWhosInReport()
        {
            // Header template. [returnbtn], [columns] and [net2data] are filled in below, and {0}
            // is filled by string.Format with a localised heading.
            string htmlreport = string.Format(@"<div class='Net2Body'>[returnbtn]<table class='Net2Table'>
                                <tr><th>{0}</th>[columns]</tr>[net2data]", Lang.LoadString(653));
            string repeater = @"<tr class='[odd]'><td{0}>[location]</td><td class='AreaLocCell'>[area]</td><td>[date]</td></tr>";
            DateTime now = DateTime.Now;
            // The warning time is the current time minus wd seconds. With the default wd of 24, it
            // is 24 seconds before now.
            DateTime wftime = now.AddSeconds(wd * -1);

            string previousrow = string.Empty;

            // With the last position shown, the row has separate location and date cells. Without
            // it, the name cell spans two columns and the other cells stay empty.
            if (showlastpos)
            {
                htmlreport = htmlreport.Replace("[columns]", string.Concat("<th class='ReportTextCell'>", Lang.LoadString(2722), "</th><th>", Lang.LoadString(2721), "</th>"));
                repeater = repeater.Replace("{0}", " class='AreaLocCell'");
            }
            else
            {
                htmlreport = htmlreport.Replace("[columns]", string.Concat("<th class='AreaLocCell'>", Lang.LoadString(65), "</th>"));
                repeater = repeater.Replace("{0}", " colspan='2'");
            }

            htmlreport = htmlreport.Replace("[returnbtn]", showprintbtn ? string.Format("<div class=\"BwsCmd\" id=\"RepPrintBtn\">{0}</div>", Lang.LoadString(2760)) : string.Empty);
            string footer = @"</table><div class='InfoLine'>Report at: [reporttime]</div>[printbtn]</div>".Replace("[printbtn]", showprintbtn ? string.Format("<div class=\"BwsCmd\" id=\"RepPrintBtn\">{0}</div>", Lang.LoadString(2760)) : string.Empty);

            StringBuilder html = new StringBuilder();

            // The query receives the warning time and duration, the out-working flag, and two
            // localised words for it to use.
            SqlParameter[] sp = { 
                                new SqlParameter("@WarningTime", SqlDbType.DateTime) { Value = wftime },
                                new SqlParameter("@WarningDuration", SqlDbType.Int) { Value  = wd },
                                new SqlParameter("@OutWorking", SqlDbType.Bit) { Value = showOW },
                                new SqlParameter("@OutFor", System.Data.SqlDbType.NVarChar) { Value = Lang.LoadString(2719) },
                                new SqlParameter("@Hours", System.Data.SqlDbType.NVarChar) { Value = Lang.LoadString(2720) }
                                };
            using (DataSet ds = DataProvider.GetDataSet(QuickQueries.WhosIn, sp))
            {
                html.Append(htmlreport.Replace("[net2data]", Environment.NewLine));
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Starts a new group heading whenever AreaName changes. Rows grouped correctly
                    // depend on the query returning them ordered by area.
                    if (previousrow != dr["AreaName"].ToString())
                    {
                        previousrow = dr["AreaName"].ToString();
                        // The heading spans 4 columns with the last position shown and 3 without.
                        // An area name equal to localised string 74 is shown as string 64 instead;
                        // any other name is HTML-encoded.
                        html.AppendFormat("<th colspan={0} class=\"AreaLocCell\">{1}</th></tr>", showlastpos ? 4 : 3, previousrow == Lang.LoadString(74) ? Lang.LoadString(64) : WebUtility.HtmlEncode(previousrow));
                    }

                    string area = repeater.Replace("[net2data]", Environment.NewLine);
                    area = area.Replace("[location]", WebUtility.HtmlEncode(dr["UserName"].ToString()));
                    area = area.Replace("[area]", showlastpos ? WebUtility.HtmlEncode(dr["LastLocation"].ToString()) : "");
                    area = area.Replace("[date]", showlastpos ? WebUtility.HtmlEncode(dr["LastDate"].ToString()) : "");
                    // Striping uses the row's index in the whole result, not its place within the
                    // group. Rows 1, 3 and 5 get OddRow.
                    area = area.Replace("[odd]", (ds.Tables[0].Rows.IndexOf(dr) % 2 != 0) ? "OddRow" : "");
                    html.Append(area);
                }
            }

            // Stamps the report with a 12-hour time, for example 05-03-2024 02:07 PM.
            html.Append(footer.Replace("[net2data]", Environment.NewLine).Replace("[reporttime]", DateTime.Now.ToString("dd-MM-yyyy hh:mm tt")));
            // Overwrites the previous Who's In report each run, rather than appending.
            using (StreamWriter op = new StreamWriter(reportpath + "\\WhosInReport.html", false))
                op.Write(html.ToString());
        }

        private static void CreateLoggedInReport()
        {
            string previousrow = string.Empty;
            // The start of the current week, used as the earliest clock-in for this report.
            DateTime startingdate = GetStartingDate();
            string htmlreport = string.Format(@"<div class='Net2Body'>[returnbtn]<table class='Net2Table'>
                                    <tr>[areacol]<th>{0}</th><th id='UserCell'>{1}</th><th id='DateCell'>{2}</th></tr>[net2data]", Lang.LoadString(653), Lang.LoadString(652), Lang.LoadString(654));
            // Row cells in order: area, reader, date, user. Each value is HTML-encoded before it
            // is inserted.
            string repeater = @"<tr class='[odd]'><td{0}>[location]</td><td>[reader]</td><td>[date]</td><td>[user]</td></tr>";
            if (showlastpos)
            {
                htmlreport = htmlreport.Replace("[areacol]", string.Format("<th>{0}</th>", Lang.LoadString(65)));
                repeater = repeater.Replace("{0}", " class='AreaLocCell'");
            }
            else
            {
                htmlreport = htmlreport.Replace("[areacol]", string.Format("<th class=\"AreaLocCell\">{0}</th>", Lang.LoadString(65)));
                repeater = repeater.Replace("{0}", " colspan=\"2\"");
            }

            htmlreport = htmlreport.Replace("[returnbtn]", showprintbtn ? string.Format("<div class=\"BwsCmd\" id=\"RepPrintBtn\">{0}</div>", Lang.LoadString(2760)) : string.Empty);
            string footer = @"</table><div class='InfoLine'>Report at: [reporttime]</div>[printbtn]</div>".Replace("[printbtn]", showprintbtn ? string.Format("<div class=\"BwsCmd\" id=\"RepPrintBtn\">{0}</div>", Lang.LoadString(2760)) : string.Empty);

            StringBuilder html = new StringBuilder();
            
            SqlParameter[] sp = { new SqlParameter("@StartingDate", SqlDbType.DateTime) { Value = startingdate },
                                  new SqlParameter("@paxtonsite", SqlDbType.Bit) { Value = paxtonsite },
                                  new SqlParameter("@WarningDuration", SqlDbType.Int) { Value = wd }
                                };
            using (DataSet ds = DataProvider.GetDataSet(SQLQueries.LoggedIn, sp))
            {
                html.Append(htmlreport.Replace("[net2data]", Environment.NewLine));
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (previousrow != dr["AreaName"].ToString())
                    {
                        previousrow = dr["AreaName"].ToString();
                        // The group heading always spans 3 columns, whatever the showlastpos
                        // setting.
                        html.AppendFormat("<th colspan=3>{0}</th></tr>", previousrow == Lang.LoadString(74) ? Lang.LoadString(64) : WebUtility.HtmlEncode(previousrow));                                    
                    }

                    string area = repeater.Replace("[net2data]", Environment.NewLine);
                    area = area.Replace("[location]", WebUtility.HtmlEncode(dr["AreaName"].ToString()));
                    area = area.Replace("[reader]", WebUtility.HtmlEncode(dr["ReaderName"].ToString()));
                    area = area.Replace("[date]", WebUtility.HtmlEncode(dr["LastDate"].ToString()));
                    area = area.Replace("[user]", WebUtility.HtmlEncode(dr["UserName"].ToString()));
                    area = area.Replace("[odd]", (ds.Tables[0].Rows.IndexOf(dr) % 2 != 0) ? "OddRow" : "");
                    html.Append(area);
                }
            }

            html.Append(footer.Replace("[net2data]", Environment.NewLine).Replace("[reporttime]", DateTime.Now.ToString("dd-MM-yyyy hh:mm tt")));
            // Overwrites ClockedInReport.html, the same file the placeholder step creates.
            using (StreamWriter op = new StreamWriter(reportpath + "\\ClockedInReport.html", false))
                op.Write(html.ToString());
        }

        /// <summary>
        /// Removes seconds, minutes and hours, then steps back one day at a time until the weekday
        /// matches weekstart, at most six steps. Example: Wednesday 14:35:20 with weekstart 1 gives
        /// Monday 00:00:00. Milliseconds are not removed.
        /// </summary>
        private static DateTime GetStartingDate()
        {
            DateTime d = DateTime.Now;

            d = d.AddSeconds(d.Second * -1);
            d = d.AddMinutes(d.Minute * -1);
            d = d.AddHours(d.Hour * -1);
            while ((int)d.DayOfWeek != weekstart)
                d = d.AddDays(-1);

            return d;
        }

        #endregion

        #region Stylesheet and Template Backup

        /// <summary>
        /// Each file is deleted and rewritten, so the reports show placeholder text until the
        /// report builders run straight after.
        /// </summary>
        private static void CheckFileCreation()
        {
            CheckClockedInCreation();
            CheckWhosInCreation();
            CheckStyleSheetCreation();
        }

        private static void CheckClockedInCreation()
        {
            // An existing report is removed first so the placeholder replaces it completely.
            FileInfo fi = new FileInfo(reportpath + @"\ClockedInReport.html");
            if (fi.Exists) fi.Delete();
            

            // The placeholder shows the reload period as a bare number of seconds, followed by
            // localised text.
            string html = "<div class='Net2Body'>" + string.Format("<div class='InfoLine'>Last updated at: {0}. {1}</div></div>", reloadperiod, Lang.LoadString(3105));
            html = html.Replace("[net2data]", Environment.NewLine);

            using (StreamWriter op = new StreamWriter(fi.FullName))
                op.Write(html);
        }

        private static void CheckWhosInCreation()
        {
            FileInfo fi = new FileInfo(reportpath + @"\WhosInReport.html");
            if (fi.Exists) fi.Delete();

            // Same placeholder as the clocked-in file, except for the localised message string.
            string html = "<div class='Net2Body'>" + string.Format("<div class='InfoLine'>Last updated at: {0}. {1}</div></div>", reloadperiod, Lang.LoadString(3106));
            html = html.Replace("[net2data]", Environment.NewLine);

            using (StreamWriter op = new StreamWriter(fi.FullName))
                op.Write(html);
        }

        /// <summary>
        /// Writes the stylesheet for the report pages, replacing any existing copy.
        /// </summary>
        private static void CheckStyleSheetCreation()
        {
            FileInfo fi = new FileInfo(reportpath + @"\StyleSheet.css");
            if (fi.Exists) fi.Delete();

            string html = @"body{font-size:12px;font-family:Verdana, Arial, Helvetica, sans-serif; background-color:white;}
                            body,td,th {font-weight:normal;color:Black;margin-top:10px;margin-bottom:0px;margin-right:auto;margin-left:auto;line-height:30px;text-decoration:none;}
                            td,th{border-top-width:1px; border-top-style:ridge; border-top-color:#cccccc; font-size:12px;}
                            th{text-align:right;}
                            table{border-collapse:collapse;}
                            a{text-decoration:none; font-size:13px;}
                            a:link{color:#003da5;}
                            a:visited{color:#003da5;}
                            a:hover{color:#003da5;}
                            a:active{color:#003da5;}";
            html = html.Replace("[net2data]", Environment.NewLine);

            using (StreamWriter op = new StreamWriter(fi.FullName))
                op.Write(html);
        }
        #endregion
    }
}
