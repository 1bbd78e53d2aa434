/*
 * Sends email and SMS messages for rule-triggered events or for explicit requests, plays sounds,
 * and builds report attachments for emails. Each public entry point either reads a rule ID and
 * event ID from an XML document or takes its fields directly. Both routes build an
 * EmailMessageDetails or SMSMessageDetails, which one private sender then checks and sends.
 * Rule-based text is loaded from the database, and ProcessMessage fills its placeholders from the
 * event row. Attachment entries are report IDs: GetReportCriteria and CreateAttachment run the
 * report's stored procedure, write an HTML table to a temp file, and gzip it through
 * NamedGZipStream when it is large.
 */
using log4net;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;
using System.IO;
using System.Xml;
using Zalleren.Net2.Language;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Zalleren.Net2.CommsServer
{
    public static partial class MessageProcessing
    {
        /// <summary>
        /// The logger is named after the declaring type. The nested classes also log through it,
        /// since nested types can read the outer type's private static members.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created once when the type initialises and shared by every call. It supplies the SMTP
        /// server check, the footer appended to each body, and the default sender used when a rule
        /// gives none.
        /// </summary>
        private static readonly Email emailSettings = new Email();
        /// <summary>
        /// Created once and shared by every call. The rule-based SMS path takes the client ID,
        /// password, billing reference and fallback originator from it. The explicit-argument
        /// overload does not use it at all.
        /// </summary>
        private static readonly Sms smsSettings = new Sms();

        /// <summary>
        /// The rule and event IDs are read and the details are loaded from the database before the
        /// private SendEmail's try block. A missing node, non-numeric ID text or a database error
        /// here therefore reaches the caller instead of returning false.
        /// </summary>
        public static bool SendEmail(XmlDocument xmlDoc)
        {
            return SendEmail(GetEmailGetMessageDetails(xmlDoc));
        }

        /// <summary>
        /// The message gets no attachments and no placeholder substitution. The configured footer
        /// is still appended, and both addresses must pass IsValidEmailAddress.
        /// </summary>
        public static bool SendEmail(string fromAddress, string toAddress, string subject, string body)
        {
            return SendEmail(GetEmailGetMessageDetails(fromAddress, toAddress, subject, body));
        }

        /// <summary>
        /// As with SendEmail, the XML parsing and the database lookup run before the sender's try
        /// block, so their exceptions reach the caller.
        /// </summary>
        public static bool SendSMS(XmlDocument xmlDoc)
        {
            return SendSMS(GetSMSMessageDetails(xmlDoc));
        }

        /// <summary>
        /// All six values are used exactly as given and the settings object is not consulted. An
        /// empty originator therefore stays empty and changes one argument passed to the service.
        /// </summary>
        public static bool SendSMS(string originator, string mobileList, string textMessage, string billingRef, string clientID, string clientPass)
        {
            return SendSMS(GetSMSMessageDetails(originator, mobileList, textMessage, billingRef, clientID, clientPass));
        }

        /// <summary>
        /// Nothing is caught here. A missing node gives a NullReferenceException and a non-integer
        /// loop flag makes int.Parse throw; both reach the caller. The flag is passed on unchanged.
        /// </summary>
        public static void PlaySound(XmlDocument xmlDoc)
        {
            string soundString = xmlDoc.SelectSingleNode("Net2/RuleDetails/SoundString").InnerText;
            int loopFlag = int.Parse(xmlDoc.SelectSingleNode("Net2/RuleDetails/SoundLoopFlag").InnerText);
            ServerSoundPlayer.Play(soundString, loopFlag);
        }

        /// <summary>
        /// Both IDs must be present as integer text under Net2/RuleDetails. The constructor does
        /// the database work.
        /// </summary>
        private static EmailMessageDetails GetEmailGetMessageDetails(XmlDocument xmlDocument)
        {
            int eventID = int.Parse(xmlDocument.SelectSingleNode("Net2/RuleDetails/EventID").InnerText);
            int ruleID = int.Parse(xmlDocument.SelectSingleNode("Net2/RuleDetails/RuleID").InnerText);

            return new EmailMessageDetails(ruleID, eventID);
        }

        private static EmailMessageDetails GetEmailGetMessageDetails(string fromAddress, string toAddress, string subject, string body)
        {
            return new EmailMessageDetails(fromAddress, toAddress, subject, body);
        }

        /// <summary>
        /// The result comes from three nested checks in order: a valid sender, a valid recipient,
        /// then a configured SMTP server. A failed check logs a warning and leaves success false.
        /// Anything thrown inside is logged and also gives false; this includes the attachment size
        /// limit. True means only that the message was handed to EmailSpooler without an exception,
        /// not that it was delivered.
        /// </summary>
        private static bool SendEmail(EmailMessageDetails emailMessageDetails)
        {
            bool success = false;

            try
            {
                _logger.Info("Sending email from service");

                if (IsValidEmailAddress(emailMessageDetails.FromAddress))
                {
                    if (IsValidEmailAddress(emailMessageDetails.ToAddress))
                    {
                        if (!string.IsNullOrEmpty(emailSettings.Server))
                        {
                            MailMessage message = new MailMessage();
                            message.From = new MailAddress(emailMessageDetails.FromAddress);
                            message.To.Add(emailMessageDetails.ToAddress.Replace(";", ","));
                            message.Subject = emailMessageDetails.Subject;
                            // The configured footer is appended to every message, whichever
                            // overload built it.
                            message.Body = emailMessageDetails.Body + emailSettings.EmailFooter;

                            long totalSize = 0;

                            // Attachments is null for explicit-argument messages and for rules
                            // whose attachment column is empty, so neither generates reports.
                            if (emailMessageDetails.Attachments != null)
                            {
                                List<string> attachments = new List<string>();
                                // Each entry is a report ID held as text. Convert.ToInt32 throws
                                // on non-numeric text, which aborts the whole send through the
                                // outer catch. Every report file is generated and measured before
                                // any of them is attached.
                                foreach (var attachment in emailMessageDetails.Attachments)
                                {
                                    var attachmentPath = CreateAttachment(Convert.ToInt32(attachment));
                                    FileInfo fileInfo = new FileInfo(attachmentPath);
                                    // The size is measured after CreateAttachment may have gzipped
                                    // the report, so the compressed size is what counts toward the
                                    // limit.
                                    totalSize += fileInfo.Length;
                                    attachments.Add(attachmentPath);
                                }

                                // 20971520 is 20 × 1024 × 1024 bytes. Going over throws, and the
                                // outer catch logs this and returns false. The generated report
                                // files stay on disk.
                                if (totalSize > 20971520)
                                {
                                    throw new Exception("The total file size is 20mb, To big to send email");
                                }

                                foreach (string attachment in attachments)
                                {
                                    Attachment a = new Attachment(attachment);
                                    message.Attachments.Add(a);
                                }
                            }

                            // success is set only after this call returns, so an exception from
                            // the spooler also gives false.
                            EmailSpooler.AddMailMessage(message);

                            success = true;
                            _logger.Info("Email sent successfully from service");
                        }
                        else
                        {
                            _logger.Warn("SMTP server not specified not sending message");
                        }
                    }
                    else
                    {
                        _logger.Warn("Invalid from address not sending message");
                    }
                }
                else
                {
                    _logger.Warn("Invalid from address not sending message");
                }
            }
            catch (Exception e)
            {
                _logger.Warn(e.ToString());
            }

            return success;
        }

        private static bool IsValidEmailAddress(string emailAddress)
        {
            bool success = false;

            if (!string.IsNullOrEmpty(emailAddress))
            {
                success = Regex.Match(emailAddress, @"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*").Success;
            }

            return success;
        }

        /// <summary>
        /// Same lookup as the email path. The SMS constructor calls the same rule procedure but
        /// reads different columns.
        /// </summary>
        private static SMSMessageDetails GetSMSMessageDetails(XmlDocument xmlDocument)
        {
            int eventID = int.Parse(xmlDocument.SelectSingleNode("Net2/RuleDetails/EventID").InnerText);
            int ruleID = int.Parse(xmlDocument.SelectSingleNode("Net2/RuleDetails/RuleID").InnerText);

            return new SMSMessageDetails(ruleID, eventID);
        }

        private static SMSMessageDetails GetSMSMessageDetails(string originator, string mobileList, string textMessage, string billingRef, string clientID, string clientPass)
        {
            return new SMSMessageDetails(originator, mobileList, textMessage, billingRef, clientID, clientPass);
        }

        /// <summary>
        /// Each number is sent on its own, and the per-number try lets the loop carry on after one
        /// fails. success becomes true once any single send returns without throwing. For example,
        /// if only one of three numbers succeeds, the result is still true.
        /// </summary>
        private static bool SendSMS(SMSMessageDetails messageDetails)
        {
            bool success = false;

            try
            {
                _logger.Info("Sending SMS from service");

                // A new service client is created on every call and reused for all numbers in the
                // list.
                TextAnywhere.Service service = new TextAnywhere.Service();

                // An empty list splits into one empty string, so the service is still called once
                // with an empty number. A null list throws here, and the outer catch returns
                // false.
                string[] mobiles = messageDetails.MobileList.Split(';');

                for (int i = mobiles.GetLowerBound(0); i <= mobiles.GetUpperBound(0); i++)
                {
                    try
                    {
                        // The literal arguments are passed to the service unchanged. The
                        // originator picks one argument: an empty originator sends 3, anything
                        // else sends 1.
                        service.SendSMS(false,
                                        messageDetails.ClientID,
                                        messageDetails.ClientPass,
                                        messageDetails.BillingRef, // billing reference
                                        "Zalleren.Net2.CommsServer.exe",
                                        messageDetails.Originator,
                                        mobiles[i],
                                        messageDetails.TextMessage,
                                        24,
                                        2,
                                        (messageDetails.Originator != "") ? 1 : 3,
                                        "",
                                        "");
                        success = true;
                    }
                    catch (Exception e)
                    {
                        _logger.Warn(e.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Warn(e.ToString());
            }

            return success;
        }

        /// <summary>
        /// Fills event placeholders in a rule's message text from the row the stored procedure
        /// returns for the event ID. If no row comes back, the text is returned unchanged with its
        /// placeholders still in it. This method opens its own connection, so it can be called
        /// while a caller's reader on another connection is still open.
        /// </summary>
        static string ProcessMessage(string msg, int eventID)
        {
            string Message = msg;

            // The connection, command and reader are disposed even if a read throws. Nothing is
            // caught here: for rule-based messages, the calling details constructor's catch logs
            // any database error.
            using (SqlConnection conn = new SqlConnection(DataProvider.ConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand("stpGetLastViewedEvent", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@EventID", SqlDbType.Int));
                    cmd.Parameters["@EventID"].Value = eventID;
                    conn.Open();
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            // {Date}, {FullDate} and {Time} use the clock at the moment the
                            // message is built, not the event time. The event's own time comes
                            // from column 2 through the {...EventDate} tokens.
                            Message = Message.Replace("{Date}", DateTime.Now.ToShortDateString());
                            Message = Message.Replace("{FullDate}", DateTime.Now.ToLongDateString());
                            Message = Message.Replace("{Time}", DateTime.Now.ToLongTimeString());
                            // Columns are read by position, so the procedure's column order is a
                            // fixed contract. The ordinals are: 0 {User}, 1 {ActivityMessage}, 2
                            // event date, 3 {Unit}, 4 {EventID}, 6 {Location}, 8 {Reader}, 9
                            // {CardNumberUNC} and 11 {FourteenDigit}. A NULL in any of these
                            // becomes an empty string, and Replace changes every occurrence of a
                            // token, matching case exactly.
                            Message = Message.Replace("{EventID}", dr.IsDBNull(4) ? "" : dr.GetSqlInt32(4).ToString());
                            Message = Message.Replace("{CardNumberUNC}", dr.IsDBNull(9) ? "" : dr.GetString(9));
                            Message = Message.Replace("{ShortEventDate}", dr.IsDBNull(2) ? "" : dr.GetDateTime(2).ToShortDateString());
                            Message = Message.Replace("{FullEventDate}", dr.IsDBNull(2) ? "" : dr.GetDateTime(2).ToLongDateString());
                            Message = Message.Replace("{TimeEventDate}", dr.IsDBNull(2) ? "" : dr.GetDateTime(2).ToLongTimeString());
                            Message = Message.Replace("{ActivityMessage}", dr.IsDBNull(1) ? "" : dr.GetString(1));
                            Message = Message.Replace("{User}", dr.IsDBNull(0) ? "" : dr.GetString(0));
                            Message = Message.Replace("{Location}", dr.IsDBNull(6) ? "" : dr.GetSqlInt32(6).ToString());
                            Message = Message.Replace("{Unit}", dr.IsDBNull(3) ? "" : dr.GetSqlInt32(3).ToString());
                            Message = Message.Replace("{Reader}", dr.IsDBNull(8) ? "" : dr.GetSqlInt32(8).ToString());
                            Message = Message.Replace("{FourteenDigit}", dr.IsDBNull(11) ? "" : dr.GetString(11));
                        }
                        dr.Close();
                    }
                }
            }

            // The final text is logged in full at Info level.
            _logger.Info("Message is now:" + Message);

            return Message;

        }

        /// <summary>
        /// Loads the name, procedure name, date range and stored dates for one report, then turns
        /// any non-custom range into concrete dates. If no row is found, only ReportID is set and
        /// DateRange keeps the enum's zero value, DR_TODAY. GetDateRange then still fills in
        /// today's range.
        /// </summary>
        static ReportCriteria GetReportCriteria(int ReportID)
        {
            ReportCriteria rc = new ReportCriteria();
            rc.ReportID = ReportID;
            using (SqlConnection conn = new SqlConnection(DataProvider.ConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand("stpGetReportCriteria", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Sends the literal "Net2" as the dealer string alongside the report ID.
                    cmd.Parameters.AddWithValue("cDealerIDString", "Net2");
                    cmd.Parameters.AddWithValue("@ReportID", ReportID);
                    conn.Open();
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            rc.ReportSQL = dr.GetString(dr.GetOrdinal("ReportSQL"));
                            rc.ReportName = dr.GetString(dr.GetOrdinal("ReportName"));
                            // The column name is used exactly as spelled. A NULL range means
                            // today. Otherwise the stored integer is cast straight to DATE_RANGE.
                            // A value with no named member matches no case in GetDateRange's
                            // switch, so the stored dates stay as they are.
                            rc.DateRange = dr.IsDBNull(dr.GetOrdinal("DatRange")) ? DATE_RANGE.DR_TODAY : (DATE_RANGE)dr.GetInt32(dr.GetOrdinal("DatRange"));
                            // Missing stored dates become the widest DateTime bounds. These bounds
                            // survive only for DR_CUSTOM or an unnamed range value, because
                            // GetDateRange overwrites both dates in every other case.
                            rc.FromDate = dr.IsDBNull(dr.GetOrdinal("FromDate")) ? DateTime.MinValue : dr.GetDateTime(dr.GetOrdinal("FromDate"));
                            rc.ToDate = dr.IsDBNull(dr.GetOrdinal("ToDate")) ? DateTime.MaxValue : dr.GetDateTime(dr.GetOrdinal("ToDate"));
                        }
                        dr.Close();
                    }
                }
            }

            // AlarmsHistory is given this week's range here. CreateAttachment later replaces its
            // FromDate with a point a few seconds before now.
            if (rc.ReportSQL == "AlarmsHistory")
            {
                rc.DateRange = DATE_RANGE.DR_THIS_WEEK;
            }

            // DR_CUSTOM keeps whatever dates the row held, or the MinValue/MaxValue defaults.
            if (rc.DateRange != DATE_RANGE.DR_CUSTOM)
            {
                GetDateRange(ref rc);
            }
            
            return rc;
        }

        /// <summary>
        /// Computes FromDate and ToDate from the local clock and the configured first day of the
        /// week. Ranges that end "now" stop at the current time. Completed ranges end at
        /// 23:59:59.999 of their last day.
        /// </summary>
        private static void GetDateRange(ref ReportCriteria rc)
        {
            DateTime Now = DateTime.Now;
            // The setting is cast straight to DayOfWeek, where 0 is Sunday and 6 is Saturday. The
            // week cases below need a value from 0 to 6, because their loops can only stop on a
            // real weekday.
            DayOfWeek firstDayOfWeek = (DayOfWeek)Net2Settings.FirstDayOfWeek;
            

            switch (rc.DateRange)
            {
                case DATE_RANGE.DR_TODAY:
                    rc.FromDate = new DateTime(Now.Year, Now.Month, Now.Day, 0, 0, 0);
                    rc.ToDate = Now;
                    break;

                case DATE_RANGE.DR_YESTERDAY:
                    DateTime Yesterday = Now.AddDays(-1);
                    rc.FromDate = new DateTime(Yesterday.Year, Yesterday.Month, Yesterday.Day, 0, 0, 0);
                    rc.ToDate = new DateTime(Yesterday.Year, Yesterday.Month, Yesterday.Day, 23, 59, 59, 999);
                    break;

                case DATE_RANGE.DR_THIS_WEEK:
                    DateTime TempDate = Now;
                    // Steps back one day at a time until it reaches the first day of the week; on
                    // that day itself the loop does not run. Example: with Monday as the first day
                    // and today a Wednesday, two steps land on Monday, so the range is Monday
                    // 00:00 to now.
                    while (TempDate.DayOfWeek != firstDayOfWeek)
                    {
                        TempDate = TempDate.AddDays(-1);
                    }
                    rc.FromDate = new DateTime(TempDate.Year, TempDate.Month, TempDate.Day, 0, 0, 0);
                    rc.ToDate = Now;
                    break;

                case DATE_RANGE.DR_LAST_WEEK:
                    DateTime TempDate2 = Now;
                    while (TempDate2.DayOfWeek != firstDayOfWeek)
                    {
                        TempDate2 = TempDate2.AddDays(-1);
                    }
                    // Example: Monday is the first day and today is Wednesday the 10th. The loop
                    // lands on Monday the 8th, so last week runs from Monday the 1st at 00:00 to
                    // Sunday the 7th at 23:59:59.999.
                    DateTime TempDate2b = TempDate2.AddDays(-7);
                    rc.FromDate = new DateTime(TempDate2b.Year, TempDate2b.Month, TempDate2b.Day, 0, 0, 0);
                    DateTime TempDate2c = TempDate2.AddDays(-1);
                    rc.ToDate = new DateTime(TempDate2c.Year, TempDate2c.Month, TempDate2c.Day, 23, 59, 59, 999);
                    break;

                case DATE_RANGE.DR_THIS_MONTH:
                    rc.FromDate = new DateTime(Now.Year, Now.Month, 1, 0, 0, 0);
                    rc.ToDate = Now;
                    break;

                case DATE_RANGE.DR_LAST_MONTH:
                    // AddMonths clamps the day, so on 31 March this gives a day in February; only
                    // its year and month are used. The end day comes from DaysInMonth, so February
                    // ends on the 28th or 29th as the year requires. In January the result rolls
                    // back to December of the previous year.
                    DateTime temp = Now.AddMonths(-1);
                    rc.FromDate = new DateTime(temp.Year, temp.Month, 1, 0, 0, 0);
                    rc.ToDate = new DateTime(temp.Year, temp.Month, DateTime.DaysInMonth(temp.Year, temp.Month), 23, 59, 59, 999);
                    break;

                case DATE_RANGE.DR_THIS_YEAR:
                    rc.FromDate = new DateTime(Now.Year, 1, 1, 0, 0, 0);
                    rc.ToDate = Now;
                    break;

                case DATE_RANGE.DR_LAST_YEAR:
                    rc.FromDate = new DateTime(Now.Year - 1, 1, 1, 0, 0, 0);
                    rc.ToDate = new DateTime(Now.Year - 1, 12, 31, 23, 59, 59, 999);
                    break;

                case DATE_RANGE.DR_ALL:
                    // "All" starts at a fixed 1 January 1980 rather than DateTime.MinValue.
                    rc.FromDate = new DateTime(1980, 1, 1, 0, 0, 0);
                    rc.ToDate = Now;
                    break;

                // Seven whole days ending yesterday, leaving today out. Example: on the 10th the
                // range runs from the 3rd at 00:00 to the 9th at 23:59:59.999.
                case DATE_RANGE.DR_LAST_SEVEN_DAYS:
                    DateTime last7Day = Now.AddDays(-7);
                    DateTime yesterday = Now.AddDays(-1);
                    rc.FromDate = new DateTime(last7Day.Year, last7Day.Month, last7Day.Day, 0, 0, 0);
                    rc.ToDate = new DateTime(yesterday.Year, yesterday.Month, yesterday.Day, 23, 59, 59, 999);
                    break;

            }
        }

        /// <summary>
        /// Runs the report's stored procedure and writes its rows as an HTML table to the
        /// criteria's temp file. It returns that path, or a .gz path when the file exceeds 5 MB.
        /// Parameters are chosen by procedure name, so a new procedure with a different signature
        /// needs its own case. An empty procedure name skips the query and writes no file.
        /// </summary>
        static string CreateAttachment(int ReportID)
        {
            ReportCriteria rc = GetReportCriteria(ReportID);

            _logger.InfoFormat("Creating csv file for {0}", rc.ReportName);

            StringBuilder data = new StringBuilder();
            bool firstRow = true;

            try
            {
                using (SqlConnection conn = new SqlConnection(DataProvider.ConnectionString))
                {
                    if (rc.ReportSQL != string.Empty)
                    {
                        using (SqlCommand cmd = new SqlCommand(rc.ReportSQL, conn))
                        {
                            // The registry timeout is in seconds, and a missing or zero value
                            // falls back to 30. It is sent to the procedures as @QueryTimeout. For
                            // AlarmsHistory it also sets how far back the query starts.
                            int iDBTimeOut = RegistryFunctions.ReadIntFromRegistry(RegistryFunctions.GetRegistryKey("SOFTWARE\\Zalleren\\Net2"), "DBTimeOut");
                            if (iDBTimeOut == 0)
                            {
                                iDBTimeOut = 30;
                            }
                            // The stored ReportSQL value is a procedure name, not SQL text. It
                            // also selects which parameter set is built below.
                            cmd.CommandType = CommandType.StoredProcedure;
                            switch (rc.ReportSQL)
                            {
                                case "AlarmsHistory":
                                    bool bUKDate = RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey("Software\\Zalleren\\Net2"), "UKDate");
                                    // 13340 and 13341 are message IDs looked up through Lang and
                                    // sent as the title and subtitle parameters.
                                    cmd.Parameters.AddWithValue("@Title", Lang.LoadString(13340));
                                    if (rc.ReportSQL == "AlarmsHistory")
                                    {
                                        // Example: with a 30-second timeout, the report covers
                                        // rows from 30 seconds before now. This replaces the week
                                        // range that GetReportCriteria set. No ToDate is sent for
                                        // this procedure.
                                        rc.FromDate = (System.DateTime.Now).AddSeconds(-iDBTimeOut); // remove the Query Timeout Value so that we retrieve any SQL timeouts which have occurred.                                        
                                    }

                                    cmd.Parameters.AddWithValue("@FromDate", rc.FromDate);
                                    cmd.Parameters.AddWithValue("@SubTitle", Lang.LoadString(13341));
                                    cmd.Parameters.AddWithValue("@QueryTimeout", iDBTimeOut);
                                    // The registry flag is sent as @Locale to these two
                                    // procedures. The other procedures receive a fixed @Local of 0
                                    // instead.
                                    cmd.Parameters.AddWithValue("@Locale", bUKDate);
                                    break;

                                case "CheckInCheckOut":
                                    bool bUk = RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey("SOFTWARE\\Zalleren\\Net2"), "UKDate");
                                    cmd.Parameters.AddWithValue("@FromDate", rc.FromDate);
                                    cmd.Parameters.AddWithValue("@ToDate", rc.ToDate);
                                    cmd.Parameters.AddWithValue("@QueryTimeout", iDBTimeOut);
                                    cmd.Parameters.AddWithValue("@Locale", bUk);
                                    break;

                                case  "FT14DigitHellenic":
                                    // This procedure receives the report ID and fixed language and
                                    // locale values, but no dates.
                                    cmd.Parameters.AddWithValue("@ReportID", ReportID);
                                    cmd.Parameters.AddWithValue("@Local", 0);
                                    cmd.Parameters.AddWithValue("@Lang", 29);
                                    break;

                                case  "DailyEventReport":
                                    cmd.Parameters.AddWithValue("@ReportID", ReportID);
                                    cmd.Parameters.AddWithValue("@FromDate", rc.FromDate);
                                    cmd.Parameters.AddWithValue("@ToDate", rc.ToDate);
                                    cmd.Parameters.AddWithValue("@Local", 0);
                                    cmd.Parameters.AddWithValue("@Lang", 29);
                                    break;

                                // Any other procedure name gets the date range plus the same fixed
                                // values, so that procedure must accept these four parameters.
                                default:
                                    cmd.Parameters.AddWithValue("@FromDate", rc.FromDate);
                                    cmd.Parameters.AddWithValue("@ToDate", rc.ToDate);
                                    cmd.Parameters.AddWithValue("@Local", 0);
                                    cmd.Parameters.AddWithValue("@Lang", 29);
                                    break;
                            }

                            conn.Open();
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                // The file is opened with append false, so an earlier file with
                                // the same name is overwritten. The header is written first and
                                // the footer last, because BuildReportFooter closes the table this
                                // method opens.
                                using (StreamWriter sw = new StreamWriter(rc.FileName, false))
                                {
                                    sw.WriteLine(BuildReportHeader(rc));

                                    data.AppendLine("<table>");
                                    data.AppendLine(@"<tr style=""background-color: #DEE2E8"">");
                                    data.Append("    <td width='10'>&nbsp;</td>");
                                    int iMsgNo;
                                    string strFormattedValue;
                                    // A column name may hold a message ID. A name that parses as
                                    // an integer is replaced by that Lang string; otherwise its
                                    // first seven characters, then its first four, are tried.
                                    // Example: "1234Name" fails both the full and the
                                    // seven-character parse, and its prefix "1234" loads string
                                    // 1234. A name with no numeric prefix is shown as it is.
                                    for (int c = 0; c < dr.FieldCount; c++)
                                    {
                                        strFormattedValue = dr.GetName(c);

                                        if (Int32.TryParse(strFormattedValue, out iMsgNo))
                                        {
                                            strFormattedValue = Lang.LoadString(iMsgNo);
                                        }
                                        else
                                        {
                                            if (strFormattedValue.Length >= 7 && Int32.TryParse(strFormattedValue.Substring(0, 7), out iMsgNo))
                                            {
                                                strFormattedValue = Lang.LoadString(iMsgNo);
                                            }
                                            else if (strFormattedValue.Length >= 4)
                                            {
                                                if (Int32.TryParse(strFormattedValue.Substring(0, 4), out iMsgNo))
                                                {
                                                    strFormattedValue = Lang.LoadString(iMsgNo);
                                                }
                                            }
                                        }

                                        data.Append("    <td nowrap><b>" + strFormattedValue + "</b></td>");
                                    }
                                    data.AppendLine("</tr>");
                                    sw.WriteLine(data.ToString());
                                    // Clearing the builder after each write keeps only one row in
                                    // memory at a time.
                                    data.Length = 0;
                                    while (dr.Read())
                                    {
                                        // firstRow flips on every row, so rows alternate between
                                        // no background and grey #e2e2e2, starting with a plain
                                        // row.
                                        if (firstRow)
                                        {
                                            data.Append("<tr>");
                                            firstRow = false;
                                        }
                                        else
                                        {
                                            data.Append("<tr bgcolor='#e2e2e2'>");
                                            firstRow = true;
                                        }
                                        string strFields;
                                        for (int c = 0; c < dr.FieldCount; c++)
                                        {
                                            // A DateTime column is formatted according to the
                                            // message ID in its name: the whole name if it parses,
                                            // else its first four characters. TryParse leaves 0
                                            // when parsing fails. IDs 13465, 13385 and 13320 show
                                            // only the date, 13466 and 13460 only the time, and
                                            // any other ID, including 0, shows both.
                                            if (dr.GetFieldType(c) == typeof(DateTime))
                                            {
                                                strFields = dr.GetName(c);
                                                int.TryParse(strFields, out iMsgNo);
                                                if (iMsgNo == 0)
                                                {
                                                    int.TryParse(strFields.Substring(0, 4), out iMsgNo);
                                                }
                                                switch (iMsgNo)
                                                {
                                                    case 13465:
                                                    case 13385:
                                                    case 13320:
                                                        strFormattedValue = dr.IsDBNull(c) ? "" : dr.GetDateTime(c).ToShortDateString();
                                                        break;

                                                    case 13466:
                                                    case 13460:
                                                        strFormattedValue = dr.IsDBNull(c) ? "" : dr.GetDateTime(c).ToLongTimeString();
                                                        break;

                                                    default:
                                                        strFormattedValue = dr.IsDBNull(c) ? "" : dr.GetDateTime(c).ToShortDateString() + " " + dr.GetDateTime(c).ToLongTimeString();
                                                        break;
                                                }
                                            }
                                            else { strFormattedValue = dr.IsDBNull(c) ? "" : dr.GetValue(c).ToString(); }
                                            // Each value is preceded by an empty spacer cell.
                                            data.Append("    <td>&nbsp;</td>");
                                            data.Append("    <td nowrap>" + strFormattedValue + "</td>");
                                        }
                                        data.Append("</tr>");
                                        sw.WriteLine(data.ToString());
                                        data.Length = 0;
                                    }
                                    sw.WriteLine(BuildReportFooter());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            // The length is read after the writer has been disposed, so it reflects the complete
            // file.
            FileInfo csvFileInfo = new FileInfo(rc.FileName);

            // 5242880 is 5 × 1024 × 1024 bytes. A larger file is replaced by a gzip copy and the
            // original is deleted, so the caller always gets the path that exists.
            if (csvFileInfo.Length > 5242880)
            {
                return CompressFile(csvFileInfo);
            }
            return csvFileInfo.FullName;
        }

        /// <summary>
        /// Builds the HTML head, the styles and one title line. {ReportTitle} and {RunDate} are
        /// filled in at the end by StringBuilder.Replace. {RunDate} gets the report name plus a
        /// date part chosen by procedure name. AlarmsHistory and CheckInCheckOut get no date. The
        /// two single-date procedures get FromDate alone. Any other gets one date when FromDate
        /// equals ToDate, or else the Lang strings 13401 and 13402 around the two dates.
        /// </summary>
        private static string BuildReportHeader(ReportCriteria rc)
        {
            StringBuilder Dates;
            StringBuilder Header = new StringBuilder();

            Header.AppendLine(@"<html>");
            Header.AppendLine(@"<head>");
            Header.AppendLine(@"<title>Net2</title>");
            Header.AppendLine(@"<style>");

            Header.AppendLine(".ZallerenNormal {font-family: Tahoma, Geneva, sans-serif; font-size: 8pt; color: #333333; background-color: #FFFFFF;}");
            Header.AppendLine(".ZallerenHeader {font-family: Tahoma, Geneva, sans-serif; font-size: 18pt; color: #005287; background-color: #FFFFFF; font-style: italic;}");
            Header.AppendLine(".ZallerenFooter {font-family: Tahoma, Geneva, sans-serif; font-size: 6pt; color: #333333;}");

            Header.AppendLine("</style>");
            Header.AppendLine("</head>");
            Header.AppendLine(@"<body bgcolor=""#FFFFFF"">");

            Dates = new StringBuilder();

            Header.AppendLine("<font class='ZallerenHeader'>{ReportTitle} - <u>{RunDate}</u></font><br>");

            Dates.Append(rc.ReportName);
            Dates.Append(" <u>");

            string SQL = rc.ReportSQL;

            switch (SQL)
            {
                case "AlarmsHistory":
                case "CheckInCheckOut":
                    break;

                case "FT14DigitHellenic":
                case "DailyEventReport":
                    Dates.Append(@"<font class='ZallerenHeader'>");
                    Dates.Append(" <u>");
                    Dates.Append(rc.FromDate.ToLongDateString());
                    break;

                default:
                    if (rc.FromDate == rc.ToDate)
                    {
                        Dates.Append(@"<font class='ZallerenHeader'>");
                        Dates.Append(" <u>");
                        Dates.Append(rc.FromDate.ToLongDateString());
                    }
                    else
                    {
                        Dates.Append(Lang.LoadString(13401));
                        Dates.Append(" <u>");
                        Dates.Append(rc.FromDate.ToLongDateString());
                        Dates.Append(" <u>");
                        Dates.Append(Lang.LoadString(13402));
                        Dates.Append(" <u>");
                        Dates.Append(rc.ToDate.ToLongDateString());
                    }
                    break;
            }

            // The replacements run after the whole template is built. The report name therefore
            // appears twice: once as the title and again at the start of {RunDate}.
            Header.Replace("{ReportTitle}", rc.ReportName);
            Header.Replace("{RunDate}", Dates.ToString());
            return Header.ToString();
        }

        /// <summary>
        /// Closes the table that CreateAttachment opens, then adds the Lang 13342 statement and the
        /// date and time the report was made. It must therefore be written after the last row.
        /// </summary>
        private static string BuildReportFooter()
        {
            StringBuilder Footer = new StringBuilder();

            Footer.AppendLine("</table>");
            Footer.AppendLine("<br><br>");
            Footer.AppendLine("<b>");
            Footer.AppendLine("<font class='ZallerenFooter'>{ProtectionStatment}</font><br>");
            Footer.Append("<font class='ZallerenFooter'>{AttrText} {Date} - {Time}</font>");
            Footer.Replace("{ProtectionStatment}", Lang.LoadString(13342));
            // No text is given for {AttrText}, so it is cleared rather than shown as it is.
            Footer.Replace("{AttrText}", string.Empty);
            Footer.Replace("{Date}", DateTime.Now.ToLongDateString());
            Footer.Replace("{Time}", DateTime.Now.ToLongTimeString());

            return Footer.ToString();
        }

        /// <summary>
        /// Writes a copy named like fi but with a .gz extension in the same folder, then deletes
        /// the original; for example, Name.csv becomes Name.gz. The using blocks dispose in reverse
        /// order, so NamedGZipStream is disposed and finishes its output before the target file
        /// stream closes. The leave-open flag is true because the outer using owns the target
        /// stream and closes it.
        /// </summary>
        private static string CompressFile(FileInfo fi)
        {
            string filePath;

            _logger.InfoFormat("File too big compressing {0}", fi.Name);

            filePath = fi.FullName;

            var compressedFilaPath = Path.ChangeExtension(filePath, "gz");

            using (var sourceStream = File.OpenRead(filePath))
            using (var targetFileStream = File.OpenWrite(compressedFilaPath))
            using (var zipStream = new NamedGZipStream(targetFileStream, Path.GetFileName(filePath), true))
            {
                CopyStream(sourceStream, zipStream);
            }

            fi.Delete();

            return compressedFilaPath;
        }

        /// <summary>
        /// Copies in 32 KB chunks until Read returns 0. Each Write goes through NamedGZipStream's
        /// override, so the CRC and size are updated for every chunk.
        /// </summary>
        private static void CopyStream(Stream input, Stream output)
        {
            int bytesRead;
            byte[] buffer = new byte[32768];
            while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, bytesRead);
            }
        }

        /// <summary>
        /// The values match the integers stored in the report's DatRange column. DR_CUSTOM keeps
        /// the stored dates; GetDateRange computes the dates for each other named member.
        /// </summary>
        private enum DATE_RANGE
        {
            DR_TODAY = 0,
            DR_YESTERDAY = 1,
            DR_THIS_WEEK = 2,
            DR_LAST_WEEK = 3,
            DR_THIS_MONTH = 4,
            DR_LAST_MONTH = 5,
            DR_THIS_YEAR = 6,
            DR_LAST_YEAR = 7,
            DR_ALL = 8,
            DR_LAST_SEVEN_DAYS = 9,
            DR_CUSTOM = 100
        }

        /// <summary>
        /// Holds the sender, recipients, subject, body and attachment report IDs for one email.
        /// Only its constructors can set the properties.
        /// </summary>
        private class EmailMessageDetails
        {
            internal EmailMessageDetails(string fromAddress, string toAddress, string subject, string body)
            {
                this.FromAddress = fromAddress;
                this.ToAddress = toAddress;
                this.Subject = subject;
                this.Body = body;
            }          

            /// <summary>
            /// Loads a rule's email fields by column position: 3 sender, 4 recipients, 5 body, 6
            /// subject, and 7 a comma-separated list of report IDs. If no row comes back, every
            /// property stays null, and SendEmail rejects the null sender as invalid. An exception
            /// partway through is logged, and the fields read before it keep their values.
            /// </summary>
            internal EmailMessageDetails(int ruleID, int eventID)
            {
                // The procedure runs as a text command with the rule ID appended. The event ID is
                // used only for placeholder substitution.
                string sql = "stpGetRuleDetails " + ruleID.ToString() + ",";

                using (SqlConnection conn = new SqlConnection(DataProvider.ConnectionString))
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                try
                                {
                                    this.FromAddress = dr.IsDBNull(3) ? "" : dr.GetString(3);
                                    this.ToAddress = dr.IsDBNull(4) ? "" : dr.GetString(4);
                                    this.Subject = dr.IsDBNull(6) ? "" : dr.GetString(6);
                                    this.Body = dr.IsDBNull(5) ? "" : dr.GetString(5);
                                    // Placeholders are filled in the body only; the subject is
                                    // used as stored.
                                    this.Body = MessageProcessing.ProcessMessage(this.Body, eventID);
                                    string sAttachment = dr.IsDBNull(7) ? "" : dr.GetString(7);
                                    if (sAttachment != "")
                                    {
                                        // Example: "12,15" gives two entries, "12" and "15". Each
                                        // is turned into a report attachment when the email is
                                        // sent.
                                        this.Attachments = sAttachment.Split(",".ToCharArray());
                                    }
                                    // The configured sender is used only when the rule's sender is
                                    // empty. The recipient has no fallback.
                                    if (string.IsNullOrEmpty(this.FromAddress)) this.FromAddress = MessageProcessing.emailSettings.FromAddr;
                                }
                                catch (Exception e)
                                {
                                    _logger.Warn(e.ToString());
                                }
                            }
                            dr.Close();
                        }
                    }

                    conn.Close();
                }
            }

            internal string FromAddress { get; private set; }
            internal string ToAddress { get; private set; }
            internal string Subject { get; private set; }
            internal string Body { get; private set; }
            internal string[] Attachments { get; private set; }
        } // private class EmailMessageDetails
        
        /// <summary>
        /// Holds the originator, a semicolon-separated list of mobile numbers, the text and the
        /// service credentials for one SMS.
        /// </summary>
        private class SMSMessageDetails
        {
            /// <summary>
            /// Reads the same rule procedure as the email path: column 3 becomes the originator, 4
            /// the mobile list and 6 the text. Here the credentials and billing reference always
            /// come from the shared SMS settings. If no row is returned, every property stays null
            /// and SendSMS returns false when it splits the null list.
            /// </summary>
            internal SMSMessageDetails(int ruleID, int eventID)
            {
                string sql = "stpGetRuleDetails " + ruleID.ToString() + ",";

                using (SqlConnection conn = new SqlConnection(DataProvider.ConnectionString))
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                try
                                {
                                    this.Originator = dr.IsDBNull(3) ? "" : dr.GetString(3);
                                    this.MobileList = dr.IsDBNull(4) ? "" : dr.GetString(4);
                                    this.TextMessage = dr.IsDBNull(6) ? "" : dr.GetString(6);
                                    this.ClientID = MessageProcessing.smsSettings.SMSClientID;
                                    this.ClientPass = MessageProcessing.smsSettings.SMSClientPass;
                                    this.BillingRef = MessageProcessing.smsSettings.SMSBillingRef;
                                    // Placeholders are filled after the credentials are copied. If
                                    // ProcessMessage fails, the credentials stay set and the text
                                    // stays unsubstituted. The originator fallback below is then
                                    // skipped.
                                    this.TextMessage = MessageProcessing.ProcessMessage(this.TextMessage, eventID);
                                    if (string.IsNullOrEmpty(this.Originator)) this.Originator = MessageProcessing.smsSettings.SMSOriginator;
                                }
                                catch (Exception e)
                                {
                                    _logger.Warn(e.ToString());
                                }
                            }
                            dr.Close();
                        }
                    }
                    conn.Close();
                }
            }

            internal SMSMessageDetails(string originator, string mobileList, string textMessage, string billingRef, string clientID, string clientPass)
            {
                this.Originator = originator;
                this.MobileList = mobileList;
                this.TextMessage = textMessage;
                this.BillingRef = billingRef;
                this.ClientID = clientID;
                this.ClientPass = clientPass;
            }

            internal string Originator { get; private set; }
            internal string MobileList { get; private set; }
            internal string TextMessage { get; private set; }
            internal string BillingRef { get; private set; }
            internal string ClientID { get; private set; }
            internal string ClientPass { get; private set; }            
        } // private class SMSMessageDetails

        /// <summary>
        /// Criteria for one report run. GetReportCriteria fills them and CreateAttachment adjusts
        /// them; FileName derives the output path from ReportName.
        /// </summary>
        private class ReportCriteria
        {
            private string _fileName;

            internal int ReportID { get; set; }
            internal string ReportName { get; set; }
            internal string ReportSQL { get; set; }
            internal DateTime FromDate { get; set; }
            internal DateTime ToDate { get; set; }
            internal DATE_RANGE DateRange { get; set; }

            /// <summary>
            /// Built on the first read and cached in _fileName, so later changes to ReportName do
            /// not move the file. Spaces are removed from the name: "Daily Events" becomes
            /// DailyEvents.csv in the temp folder. ReportName must be set before the first read.
            /// </summary>
            internal string FileName
            {
                get
                {
                    if (string.IsNullOrEmpty(_fileName))
                    {
                        string tempFileLocation = System.IO.Path.GetTempPath();
                        string reportName = ReportName.Replace(" ", "");
                        _fileName = tempFileLocation + @"\" + reportName +".csv" ;
                    }
                    return _fileName;
                }
            }
        } // private class ReportCriteria

        private partial class NamedGZipStream : DeflateStream
        {
            /// <summary>
            /// Count of uncompressed bytes passed to Write or BeginWrite. Only its low 32 bits are
            /// written to the trailer.
            /// </summary>
            private long _size;
            /// <summary>
            /// Running CRC-32 of the same uncompressed bytes, updated on each write call.
            /// </summary>
            private uint _crc;
            /// <summary>
            /// When false, Dispose closes _output after writing the trailer.
            /// </summary>
            private readonly bool _leaveOpen;
            /// <summary>
            /// The stream that receives the trailer. It is set to null once the trailer is written,
            /// so a second Dispose writes nothing more.
            /// </summary>
            private Stream _output;
            /// <summary>
            /// Lookup table for UpdateCrc, indexed by the low byte of the running CRC xor the next
            /// input byte.
            /// </summary>
            private static readonly uint[] crcTable = new uint[256];

           
            /// <summary>
            /// The bytes are counted and the CRC updated as soon as the write starts, not when it
            /// completes.
            /// </summary>
            public override IAsyncResult BeginWrite(byte[] array, int offset, int count, AsyncCallback asyncCallback, object asyncState)
            {
                IAsyncResult iar = base.BeginWrite(array, offset, count, asyncCallback, asyncState);
                _size += count;
                _crc = UpdateCrc(_crc, array, offset, count);
                return iar;
            }

            /// <summary>
            /// The base class compresses the bytes, while this override records their count and CRC
            /// for the gzip trailer.
            /// </summary>
            public override void Write(byte[] array, int offset, int count)
            {
                base.Write(array, offset, count);
                _size += count;
                _crc = UpdateCrc(_crc, array, offset, count);
            }

            /// <summary>
            /// The base dispose runs first, so the compressed data is flushed before the trailer
            /// bytes follow it. The trailer is the CRC-32 and then the size, each as four bytes
            /// with the low byte first, as the gzip format requires. Example: a size of 0x12345678
            /// is written as 78 56 34 12.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);

                if (disposing)
                {
                    if (_output != null)
                    {
                        _output.WriteByte((byte)(_crc & 0xFF));
                        _output.WriteByte((byte)((_crc >> 8) & 0xFF));
                        _output.WriteByte((byte)((_crc >> 16) & 0xFF));
                        _output.WriteByte((byte)((_crc >> 24) & 0xFF));
                        _output.WriteByte((byte)(_size & 0xFF));
                        _output.WriteByte((byte)((_size >> 8) & 0xFF));
                        _output.WriteByte((byte)((_size >> 16) & 0xFF));
                        _output.WriteByte((byte)((_size >> 24) & 0xFF));

                        if (!_leaveOpen) _output.Close();
                        _output = null;
                    }
                }
            }

            /// <summary>
            /// Undoes the final inversion on entry and reapplies it on exit. That lets calls chain:
            /// running it on two buffers in turn gives the same result as one call on both
            /// together. Each step shifts the CRC right by eight bits and mixes in the table entry
            /// for one byte. With a length of 0 the value comes back unchanged.
            /// </summary>
            private static uint UpdateCrc(uint crc, byte[] buffer, int offset, int length)
            {
                crc = crc ^ 0xFFFFFFFF;
                while (--length >= 0)
                {
                    crc = crcTable[(crc ^ buffer[offset++]) & 0xFF] ^ (crc >> 8);
                }
                crc = crc ^ 0xFFFFFFFF;
                return crc;
            }
        }// NamedGZipStream class
    } // class MessageProcessing
}
