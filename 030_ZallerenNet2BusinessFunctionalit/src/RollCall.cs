using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using log4net;
using Microsoft.Win32;
using Zalleren.Net2.BusinessFunctionality;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.BusinessFunctionality
{
    /// <summary>
	/// Logic for Rollcall reports
	/// </summary>
    static partial class RollCall
    {
        /// <summary>
        /// Application registry path
        /// </summary>
        private const string APP_SETTING_SERVER_APPLICATION = "Net2Server";

        /// <summary>
        /// Application username registry path
        /// </summary>
        private const string APP_SETTING_SYSTEM_USERNAME = "System";

        /// <summary>
        /// Logging object.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.
           MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Rollcall feature name.
        /// </summary>
        private const string FEATURE_ROLLCALL = "RollCallEnabled";

        /// <summary>
        /// Create a rollcall report
        /// </summary>
        public static void CreateAndPrintRollCallReport(long ACUAddress)
        {
            try
            {
                System.DateTime dte = System.DateTime.Now;

                _logger.InfoFormat("Start of printRollCallReport for ACU: {0}", ACUAddress);

                // check for the corresponding feature - and just return if it isn't enabled - this shouldn't happen but
                // this is the main feature for rollcall reports so all sub-processes should be behind it
                if (IsRollcallFeatureEnabled())
                {
                    _logger.Info("Rollcall feature is enabled");

                    // check for impersonation
                    if (RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey("Language"), "RollCallImpersonation"))
                    {
                        // fetch the impersonation credentials
                        string userName = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey("Application"), "SystemUsername");
                        string domain = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey("Application"), "SystemDomain");
                        // The stored password is encrypted and decrypted here only when
                        // impersonation is enabled.
                        string password = Net2Encryption.RijndaelDecrypt(RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey("Application"), "SystemPassword"));

                        // The identity is logged both before and after impersonation starts, so
                        // the log shows whether the switch took effect.
                        _logger.InfoFormat("Run as user: {0}", WindowsIdentity.GetCurrent().Name);

                        // Only printing runs inside the impersonation scope. It ends when the
                        // using block is disposed, before the e-mail step.
                        using (Impersonation impersonation = new Impersonation(domain, userName, password))
                        {
                            // reflect the current user for debugging
                            _logger.InfoFormat("Run as user: {0}", WindowsIdentity.GetCurrent().Name);

                            // then create the report
                            PrintRollCall(ACUAddress, dte);
                        }
                    }
                    else
                    {
                        // create the report as is
                        PrintRollCall(ACUAddress, dte);
                    }

                    // Email the roll call if configured
                    if ((Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey("NetServiceSender"))?.GetValue("EmailBody") as string[])?.Length > 0)
                    {
                        EmailRollCall(ACUAddress, dte);
                    }
                }
            }
            catch (Exception ex)
            {
                // in this case we just log and re-throw
                _logger.Warn("Exception:", ex);
                // Rethrowing with a bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Check whether the rollcall feature is enabled or not
        /// </summary>
        private static bool IsRollcallFeatureEnabled()
        {
            // gets the application setting
            byte[] featureSetting = DataProvider.GetApplicationSetting(APP_SETTING_SERVER_APPLICATION, APP_SETTING_SYSTEM_USERNAME, FEATURE_ROLLCALL);

            // now correctly interpret it
            if (featureSetting != null)
            {
                // Only the first byte of the stored setting is read. No setting at all counts as
                // disabled.
                return BitConverter.ToBoolean(featureSetting, 0);
            }

            return false;
        }

        /// <summary>
        /// Fetch the rollcall dataset 
        /// </summary>
        private static void PrintRollCall(long ACUAddress, System.DateTime dte)
        {
            SqlParameter[] parameters;
            DataSet ds;
            DataTable dt;
            string areaName;

            // The report is stamped with this time, not with the query time dte passed in.
            System.DateTime creationDate = System.DateTime.Now;

            //get rollcall information
            parameters = new SqlParameter[3];
            parameters[0] = new SqlParameter("@ACUAddress", SqlDbType.Int) { Value = ACUAddress };
            parameters[1] = new SqlParameter("@Timedate", SqlDbType.DateTime) { Value = dte };
            parameters[2] = new SqlParameter("@ACUTimezone", SqlDbType.Int) { Direction = ParameterDirection.Output };

            ds = DataProvider.GetDataSet("p_fn_Rollcall_Data", parameters);

            // only continue when the output parameter reports a timezone
            if (Convert.ToInt32(parameters[2].Value, CultureInfo.InvariantCulture) != 0)
            {

                // The first result table is passed to the print thread as is; no copy is taken.
                dt = ds.Tables[0];

                // correspond the rollcall report with the correct printer name
                if (RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey("RollCallSite"), "ValidSite"))
                {
                    _logger.Info("Rollcall print on");

                    areaName = GetAreaName(ACUAddress);

                    // Printing runs on a background thread so the caller returns before printing
                    // finishes. A background thread also does not keep the process alive on
                    // shutdown.
                    Thread thr = new Thread(PrintRollCallReportWorker);
                    thr.IsBackground = true;
                    thr.Start(new PrintParams(RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey("CardholderFilters"), "RollCallPrinter"),
                        areaName, creationDate, dt));
                }
            }
        }

        /// <summary>
        /// Printer Params holder
        /// </summary>
        private class PrintParams
        {
            public readonly string Site;
            public readonly string AreaName;
            public readonly DateTime Date;
            public readonly DataTable dataTable;

            public PrintParams(string site, string areaName, DateTime date, DataTable dt)
            {
                Site = site;
                AreaName = areaName;
                Date = date;
                dataTable = dt;
            }
        }

        /// <summary>
        /// Thread entry for printing
        /// </summary>
        private static void PrintRollCallReportWorker(object pParams)
        {
            try
            {
                System.Boolean PageBreakRollCall;
                int numberCopies;

                PrintParams printParams = (PrintParams)pParams;

                numberCopies = Convert.ToInt32(RegistryFunctions.ReadStringFromRegistry((RegistryFunctions.GetRegistryKey("NetServiceSender")), "NumberOfCopies"));
                // A zero or negative registry value is raised to a single copy. A value that is
                // not a number throws instead, and the catch below logs it, so nothing is printed.
                numberCopies = Math.Max(numberCopies, 1);

                PageBreakRollCall = RegistryFunctions.ReadBooleanFromRegistry((RegistryFunctions.GetRegistryKey("NetServiceSender")), "PageRollCall");

                // get the list of html printers from the registry
                string[] htmlPrinters = RegistryFunctions.ReadStringArrayFromRegistry(RegistryFunctions.GetRegistryKey("HtmlPrinting"));
                // Printers are taken only from the "HtmlPrinting" key; one thread is started per
                // entry below.
                _logger.InfoFormat("Lookup Html printers (count {0})", htmlPrinters.Length);

                _logger.InfoFormat("Page Break Rollcall is {0}", PageBreakRollCall);

                _logger.Info("Run roll call worker thread");

                for (int i = 0; i < htmlPrinters.Length; ++i)
                {
                    // The printer is copied into a local inside the loop so each delegate captures
                    // its own value rather than a shared one.
                    string printer = htmlPrinters[i];
                    _logger.Info("Send to printer");

                    // Each printer gets its own foreground thread, so a slow or unavailable
                    // printer does not hold up the others.
                    Thread thr = new Thread(delegate() { SendRollCallPrint(printer, printParams, PageBreakRollCall, numberCopies); });
                    thr.Start();

                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private static void SendRollCallPrint(string printer, PrintParams printParams, Boolean PageBreakRollCall, int numberCopies)
        {
            var pd = new RollCallPrintDocument();

            try
            {
                _logger.InfoFormat("Printer to print to {0} ", printer);

                    _logger.InfoFormat("Printing rollcall on {0}", printer);

                    pd.PrintRollCall(printer,
                        printParams.Site,
                        printParams.AreaName,
                        printParams.Date,
                        printParams.dataTable,
                        PageBreakRollCall,
                        numberCopies
                        );
            }
            catch (Exception ex)
            {
                // Only log if the exception is an exception we weren't expecting
                if (ex.Message != Lang.RollCall.NoCardsFound_Description)
                {
                    _logger.Warn("Exception:", ex);
                }
            }
            finally
            {
                if (pd != null)
                {
                    pd.Dispose();
                }
            }
        }

        /// <summary>
        /// Fetch the email settings for this 'Net2' system and email the results to the addressee(s) specified
        /// </summary>
        private static void EmailRollCall(long ACUAddress, System.DateTime dte)
        {
            SqlParameter[] parameters = null;
            DataTable dt;
            string areaName = string.Empty;


            System.DateTime creationDate = System.DateTime.Now;

            //get rollcall information
            parameters = new SqlParameter[3];
            parameters[0] = new SqlParameter("@ACUAddress", SqlDbType.Int) { Value = ACUAddress };
            parameters[1] = new SqlParameter("@Timedate", SqlDbType.DateTime) { Value = dte };
            parameters[2] = new SqlParameter("@ACUTimezone", SqlDbType.Int) { Direction = ParameterDirection.Output };

            dt = DataProvider.GetDataSet("p_fn_Rollcall_Data", parameters).Tables[0];

            areaName = GetAreaName(ACUAddress);

            Thread thr = new Thread(EmailRollCallReportWorker);
            thr.IsBackground = true;
            thr.Start(new PrintParams(RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey("CardholderFilters"), "RollCallPrinter"), areaName, creationDate, dt));
        }

        /// <summary>
        /// Thread entry for emailing
        /// </summary>
        private static void EmailRollCallReportWorker(object pParams)
        {
            Email email = new Email();
            System.Net.Mail.MailMessage mailMessage = new System.Net.Mail.MailMessage();
            string attachmentFile = string.Empty;
            string[] recipients;

            try
            {
                if (string.IsNullOrEmpty(email.Server))
                {
                    _logger.Warn("No E-Mail server specified. Roll-call not E-mailed.");
                }
                else
                {
                    // The attachment file is built before the recipient list is checked, so it is
                    // created even when no recipients are configured. The finally block still
                    // deletes it in that case.
                    attachmentFile = CreateRollcallAttachment(pParams);
                    recipients = GetRecipients();

                    if (recipients != null && recipients.Length != 0 && !string.IsNullOrEmpty(attachmentFile))
                    {
                        mailMessage.From = new System.Net.Mail.MailAddress(email.FromAddr);
                        mailMessage.Subject = Lang.LoadString(378);
                        // The subject text also opens the body, followed by the configured footer.
                        mailMessage.Body = Lang.LoadString(378) + email.EmailFooter;

                        for (int i = 0; i < recipients.Length; i++)
                        {
                            var targetAddress = recipients[i];
                            // To.Add throws on a malformed address; the catch logs it and the
                            // message is not sent to anyone.
                            mailMessage.To.Add(targetAddress);
                        }

                        mailMessage.Attachments.Add(new System.Net.Mail.Attachment(attachmentFile));

                        using (var smtp = new System.Net.Mail.SmtpClient(email.Server))
                        {
                            smtp.Port = email.Port;

                            // Credentials must be set AFTER the client port
                            if ((int)(email.AuthMode) > (int)(email.AnonymousAuthentication))
                            {
                                smtp.UseDefaultCredentials = ((int)(email.AuthMode) >= (int)(email.WindowsAuthentication));
                            }

                            if ((int)(email.AuthMode) == (int)(email.BasicAuthentication))
                            {
                                System.Net.NetworkCredential basicAuthenticationInfo = new System.Net.NetworkCredential(email.Username, email.Password);
                                smtp.Credentials = basicAuthenticationInfo;
                                // SSL is switched on only for basic authentication; the other
                                // modes send without it.
                                smtp.EnableSsl = true;
                            }

                            smtp.Send(mailMessage);
                        }

                        _logger.Info("Successfully sent roll-call email");
                    }

                }
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception: " + ex);
            }
            finally
            {
                // The message is disposed before the attachment is deleted, so the attachment's
                // handle on the file is released first.
                mailMessage.Dispose();
                DeleteRollcallAttachment(attachmentFile);
            }
        }

        /// <summary>
        /// Delete the rollcall attachment once it is no longer in use
        /// </summary>
        /// <param name="fName">The attachment file</param>
        private static void DeleteRollcallAttachment(string fName)
        {
            // We can't delete the attachment as it is in memory still waiting for the message to be queued for sending.  By 
            // the time this code has been executed the message has been passed to a spool directory with the attachment in
            // memory still. Simple retries are used to get around this issue.
            for (int i = 0; i <= 10; i++)
            {
                // Up to eleven checks, 500 ms apart, so the caller can be held for about five
                // seconds. If the file is still locked after the last check it is left in the temp
                // folder.
                if (FileInUse(fName))
                {
                    System.Threading.Thread.Sleep(500);
                }
                else
                {
                    System.IO.FileInfo rollcallAttachment = new System.IO.FileInfo(fName);
                    rollcallAttachment.Delete();
                    break;
                }
            }

        }

        /// <summary>
        /// Check whether the file cannot be opened
        /// </summary>
        /// <param name="path">The file to check</param>
        /// <returns>True if the file could not be opened</returns>
        private static bool FileInUse(string path)
        {
            bool inUse = false;
            try
            {
                //Just opening the file as open/create
                using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate))
                {
                    if (fs.CanWrite)
                    {
                        inUse = false;
                        fs.Close();
                    }
                }
            }
            catch (Exception)
            {
                inUse = true;
            }
            return inUse;
        }

        /// <summary>
        /// Use the machine view substitution to generate the associated header html to use in the file that
        /// will be printed.  This will eventually have headers, footers and other human-readable text.
        /// </summary>
        private static string BuildReportHeader(PrintParams printParams)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<object id=\"WebBrowser\" width=0 height=0 classid=\"clsid:8856F961-340A-11D0-A96B-00C04FD705A2\"></object>");
            builder.AppendLine("<HEAD>");
            builder.AppendLine("<TITLE></TITLE>");
            builder.AppendLine("<STYLE>table{font-size:12px} body{font-size:12px; margin:0.698cm 1.10cm 2.17cm 1.10cm;}");
            builder.AppendLine("td.sl1{background-color: #F1F1F1;}");
            builder.AppendLine("td.sl2{background-color: #FFFFFF;}");
            builder.AppendLine("table.resizetable{width:100%;border:solid #CDCDCD 1px;cellpadding=0;cellspacing=0;font-size:12px}");
            builder.AppendLine("th.resizetable{height:30px; background-color:#BBBBBB;border:solid #cdcdcd 1px; font-weight:bold;font-size:12px}");
            builder.AppendLine("td.rowpercent{width:30px;}");
            builder.AppendLine("tr.sl1{background-color:#D2FDB0;border:solid #BBBBBB 1px; font-size:12px}");
            builder.AppendLine("tr.sl2{background-color:#FFFFFF;border:solid #BBBBBB 1px; font-size:12px}");
            builder.AppendLine("tr.sl3{background-color:#FFFFFF;border:solid #BBBBBB 1px url gridsplitter.gif; font-size:12px}");
            builder.AppendLine("td.siteareaelement{background-color:#CDCDCD;font-size:14px; font-weight:bold;}");
            builder.AppendLine("td.sitearealabel{background-color:#CDCDCD;font-size:12px}");
            builder.AppendLine("td.sitearealabel_1{background-color:#CDCDCD;font-size:14px; font-weight:bold;}");
            builder.AppendLine("td.rollcalllabel{background-color:#CDCDCD;font-size:24px;font-weight:bold;}");
            builder.AppendLine("td.rollcalllabelvalue{; font-size:24px;}");
            builder.AppendLine("td.info{; font-size:14px;}");
            builder.AppendLine("td.error{color:red;font-weight:bold;}");
            builder.AppendLine("</STYLE>");
            builder.AppendLine("<META content=\"Microsoft Internet Explorer 5.00.3020.1300\" name=GENERATOR></HEAD>");
            builder.AppendLine("<body>");
            builder.AppendLine("<table width=\"100%\"><tr><td class=\"rollcalllabel\">$NET2.ROLLCALLPRINT.ROLLCALL$</td><td class=\"rollcalllabelvalue\">$NET2.ROLLCALLPRINT.LBLDATE$: $NET2.ROLLCALLPRINT.DATE$</td></tr>");
            builder.AppendLine("<tr><td class=\"sitearealabel_1\">$NET2.ROLLCALLPRINT.SITE$: $NET2.ROLLCALLPRINT.SITEAREA$</td><td class=\"sitearealabel_1\">$NET2.ROLLCALLPRINT.AREA$: $NET2.ROLLCALLPRINT.SITENAME$</td></tr></table><table class=\"resizetable\"><tr>");

            // create a headers for the next level of feedback
            for (int i = 1; i <= 10; i += 2)
            {
                builder.AppendLine("<th class=\"resizetable\">");
                builder.AppendLine(string.Format("Level{0}<br>", i));
                builder.AppendLine(string.Format("Level{0}<br>", i + 1));
                builder.AppendLine("</th>");
            }

            builder.AppendLine("</tr>");
            builder.AppendLine("<tr class=\"sl3\"></tr>");

            builder.Replace("$NET2.ROLLCALLPRINT.ROLLCALL$", Lang.LoadString(378));
            // The area and site names come from data, so they are HTML-encoded. The fixed labels
            // come from language strings and are not encoded.
            builder.Replace("$NET2.ROLLCALLPRINT.SITENAME$", System.Web.HttpUtility.HtmlEncode(printParams.AreaName));
            builder.Replace("$NET2.ROLLCALLPRINT.SITEAREA$", System.Web.HttpUtility.HtmlEncode(printParams.Site));
            // SITEAREA and SITENAME are replaced first because they start with the same text as
            // SITE. Otherwise replacing SITE would corrupt them.
            builder.Replace("$NET2.ROLLCALLPRINT.SITE$", Lang.LoadString(617));
            builder.Replace("$NET2.ROLLCALLPRINT.AREA$", Lang.LoadString(654));
            builder.Replace("$NET2.ROLLCALLPRINT.LBLDATE$", Lang.LoadString(1166));
            builder.Replace("$NET2.ROLLCALLPRINT.DATE$", printParams.Date.ToLongDateString() + " " + printParams.Date.ToLongTimeString());

            return builder.ToString();
        }

        /// <summary>
        /// Terminate the report footer data
        /// </summary>
        private static string BuildReportFooter()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("<p align=\"center\">Page ");
            builder.AppendLine("<span lang=\"en-gb\">(Automatic)</span>");
            builder.Append("of</p>");

            return builder.ToString();
        }

        /// <summary>
        /// Return a temporary file name that can be false-filed to the printer utility
        /// </summary>
        private static string GetTempFileName(string areaName)
        {
            string fileName;
            char[] invalids;

            string temp = System.IO.Path.GetTempPath();
            fileName = areaName + "_rollcall";

            // make sure the fileName is not going to cause any nasty surprises
            invalids = System.IO.Path.GetInvalidFileNameChars();

            foreach (char invalidChar in invalids)
            {
                // Invalid characters are replaced rather than removed, so a name such as "A/B"
                // becomes "A_B_rollcall".
                fileName = fileName.Replace(invalidChar, '_');
            }

            // The "%" goes between the temp folder and the name, so the result looks like
            // "<temp>\%Lobby_rollcall.html". Two roll calls for the same area share this path and
            // overwrite each other.
            return temp + "%" +
                fileName + @".html";
        }

        /// <summary>
        /// Return the configured list of recipients
        /// </summary>
        private static string[] GetRecipients()
        {
            return (System.String[])Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey("NetServiceSender")).GetValue("EmailBody");
        }

        /// <summary>
        /// Return the name for the user-readable Machine View using the isntallation ID to look it up
        /// </summary>
        private static string GetAreaName(long ACUAddress)
        {
            Object equipmentData;

            // The address is a long formatted into the SQL text, so only digits reach the query.
            var cmdText = string.Format("select EquipmentData from CTSchedule where Address = {0}", ACUAddress);

            try
            {
                equipmentData = DataProvider.ExecuteScalar(cmdText, typeof(System.String));
                // If no row matches, the scalar is null and ToString throws. The catch below then
                // logs it and returns an empty area name.
                return equipmentData.ToString();
            }

            catch (Exception ex)
            {
                // The doubled braces leave a literal "{0}" after the first format, for the
                // logger's own formatting pass.
                _logger.WarnFormat(string.Format("Unable to find area name for {0}: {{0}}", ACUAddress), ex);
                return string.Empty;
            }
        }
    }
}
