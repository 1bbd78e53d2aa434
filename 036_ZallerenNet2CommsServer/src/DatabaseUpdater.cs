/*
 * Brings stored names and settings in the Net2 database into line with the current language,
 * repairs or resets stored configuration, and queues scheduled work. ApplyDatabaseUpdates and
 * ChangeLanguage are the public entry points, and both pass through UpdateDatabaseText.
 * UpdateDatabaseText rewrites text columns by looking up localised strings with Lang.LoadString
 * and sending SQL templates held in StringResources, either through DataProvider or through a
 * SqlDataAdapter. The other helpers each run one or a few such statements and log how many rows
 * changed, and some return whether anything changed; others queue work through ActionsManager as
 * Net2Action records. The helpers share the logger and a connection string captured once when the
 * class is first used, and any exception in the public methods is logged and rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime;
using System.Text;
using Microsoft.Win32;
using Zalleren.Net2.Comms.N2CE;
using Zalleren.Net2.Utils;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using Zalleren.Net2.BusinessFunctionality;
using System.IO.Compression;
using Zalleren.Net2.Language;
using Net2Encryption = Zalleren.Net2.Utils.Net2Encryption;

namespace Zalleren.Net2.CommsServer
{
    public static partial class DatabaseUpdater
    {
        /// <summary>
        /// Logger named after the declaring type, so its output can be filtered by this class; the
        /// helpers below write their row counts through it at debug or info level.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Read once when the type is initialised, because it is static readonly; a later change to
        /// DataProvider.ConnectionString is not seen by the methods that open their own
        /// SqlConnection with this field, while UpdateTriggerDescriptions reads
        /// DataProvider.ConnectionString directly.
        /// </summary>
        private static readonly string connectionString = DataProvider.ConnectionString;

        private enum DATE_RANGE
        {
            DR_TODAY,
            DR_YESTERDAY,
            DR_THIS_WEEK,
            DR_LAST_WEEK
        }

        /// <summary>
        /// Event type codes that are formatted into SQL as numbers;
        /// DeleteObsoleteDesktopReaderActions passes csDesktopReader, whose value is 0.
        /// </summary>
        private enum csEventType
        {
            csDesktopReader = 0
        }

        /// <summary>
        /// Runs in a fixed order: localised names are rewritten first, then InitialiseDatabase
        /// decides whether devices are queued for reinstatement, and only where the timesheet
        /// application is licensed are the time-and-attendance and occupancy managers asked to load
        /// outstanding events and register their recurring maintenance tasks.
        /// </summary>
        public static void ApplyDatabaseUpdates()
        {
            try
            {
                // No transaction spans the steps of this method, so an exception here stops
                // everything after it, including InitialiseDatabase and the timesheet work.
                UpdateDatabaseText();
                // ReinstateDevices is queued only when InitialiseDatabase returns true; on false
                // no DeviceReInstate action is added by this method.
                if (InitialiseDatabase())
                {
                    ReinstateDevices();
                }

                // update and maintain timesheet data
                if (Licencing.IsApplicationLicenced(StringResources.StringResources.LN_Net2TimesheetFilename))
                {
                    TimeAndAttendanceManager timeAndAttendanceManager = new TimeAndAttendanceManager();

                    timeAndAttendanceManager.LoadNewTAEvents();               // create events that are outstanding
                    timeAndAttendanceManager.AddRecurringTask();              // create regular maintenance task

                    // maintain occupancy data
                    OccupancyManagment occupManager = new OccupancyManagment();

                    occupManager.AddRecurringTask();              // create regular maintenance task
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace; the bare throw rethrows the
                // same exception object and keeps its stack, so callers still see where it failed.
                _logger.Error(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Applies the language chosen in the registry: it stores the id as an application setting,
        /// switches Lang, rewrites the localised database text and, when timesheets are licensed,
        /// regenerates the timesheet templates and reports.
        /// </summary>
        public static void ChangeLanguage()
        {
            try
            {

                // Save the new language id ...
                int newLanguageId = RegistryFunctions.ReadIntFromRegistry(RegistryFunctions.GetRegistryKey(@"software\zalleren\net2"), @"Net2LegacyClientLanguage");
                // The id is saved as four bytes with the most significant byte first; on a
                // little-endian machine BitConverter gives the least significant byte first, so
                // the array is reversed, and id 2 goes from 02 00 00 00 to 00 00 00 02.
                byte[] newLanguageIdBinary = BitConverter.GetBytes(newLanguageId);
                if (BitConverter.IsLittleEndian) Array.Reverse(newLanguageIdBinary);
                DataProvider.SaveApplicationSetting("hardware", "Net2LegacyClientLanguage", "LegacyClientLanguage", newLanguageIdBinary);


                // Must come before UpdateDatabaseText, because every Lang.LoadString call in the
                // update helpers returns text in whichever language is set at that moment;
                // swapping these two lines would write the previous language's strings back into
                // the database.
                Lang.SetLanguage((Net2Languages)newLanguageId);
                UpdateDatabaseText();

                if (Licencing.IsApplicationLicenced(StringResources.StringResources.LN_Net2TimesheetFilename))
                {
                    // regenerate timesheet database fields and reports ..
                    TimeAndAttendanceManager timeAndAttendanceManager = new TimeAndAttendanceManager(true);

                    // Both manager calls run after UpdateDatabaseText has already rewritten the
                    // timesheet category names for the new language.
                    timeAndAttendanceManager.RecreateTemplates();
                    timeAndAttendanceManager.RefreshReports();
                }

            }
            catch (Exception ex)
            {
                // As in ApplyDatabaseUpdates, the message is logged and the same exception is
                // rethrown with its stack.
                _logger.Error(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Updates database fields with localised strings
        /// </summary>
        private static void UpdateDatabaseText()
        {
            // Each helper sends its own statements with no transaction shared across this list,
            // and an exception in any one skips every helper after it.
            UpdateEventTypeDescriptions();
            UpdateEventSubTypeDescriptions();
            UpdateDefaultAccessLevels();
            UpdateDefaultTmezones();
            UpdateDefaultDepartments();
            UpdateDefaultUsers();
            UpdateReaderNames();
            UpdateKeyPadNames();
            UpdateDefaultCardFormats();
            UpdateOperatingModes();
            UpdateCardTypes();
            // Unlike the others in this list, this helper returns at once when the timesheet
            // application is not licensed.
            UpdateDefaultTimesheetCategories();
            UpdateDefaultAreas();
            UpdatePeripheralSuffixes();
            UpdateDefaultPartitions();
            UpdateDefaultCustomDayTypes();
            UpdateDefaultReports();
            UpdateTriggerDescriptions();
        }

        /// <summary>
        /// turn a category id into a lang string and store it in the database where it differs
        /// </summary>
        private static void UpdateEventTypeDescriptions()
        {
            _logger.Debug("Updating event type descriptions");

            using (SqlConnection db = new SqlConnection(connectionString))
            {
                DataTable tb = null;
                string name = null;
                
                // The string at the base id itself becomes the leading text of the generated name
                // for categories that have no translation.
                string dbPrefix = Lang.LoadString(StringResources.StringResources.LN_EVENT_TYPE_BASE);
                bool updated = false;

                // Only select and update commands are set, because rows are only edited here,
                // never added or deleted.
                using (SqlDataAdapter sda = new SqlDataAdapter
                {
                    SelectCommand = new SqlCommand(StringResources.StringResources.LN_SQL_GET_EVENT_TYPE_NAMES, db),
                    UpdateCommand = new SqlCommand(StringResources.StringResources.LN_SQL_UPDATE_EVENT_TYPE_NAMES, db)
                })
                {
                    // add the parameter for the name field
                    sda.UpdateCommand.Parameters.Add("@Category_Text", SqlDbType.VarChar, 50, "Category_Text");

                    // add the parameter for the comparison field so we can refer to it directly
                    SqlParameter idParameter = sda.UpdateCommand.Parameters.Add("@Category_ID",
                                                                              SqlDbType.Int);
                    // Binding the id parameter to the row's current Category_ID makes each update
                    // target its own row; the id column is never edited, so its current and
                    // original values are the same.
                    idParameter.SourceColumn = "Category_ID";
                    idParameter.SourceVersion = DataRowVersion.Current;

                    // The connection is opened explicitly before Fill, so it stays open for both
                    // the fill and any later Update until the using block disposes it.
                    db.Open();
                    tb = new DataTable();
                    sda.Fill(tb);
                    
                    foreach (DataRow dr in tb.Rows)
                    {
                        // BeginEdit and EndEdit bracket the row's edit; Category_Text is assigned
                        // below only for rows whose stored text differs from the new name.
                        dr.BeginEdit();
                        // The localised id is LN_EVENT_TYPE_BASE plus the category id, so category
                        // 12 looks up string LN_EVENT_TYPE_BASE + 12.
                        name = Lang.LoadString(StringResources.StringResources.LN_EVENT_TYPE_BASE + Convert.ToInt32(dr["Category_ID"]));

                        // A category without a translation gets a generated name made of the base
                        // string, a fixed prefix, its numeric id and a fixed suffix, so the stored
                        // text still shows which id it belongs to.
                        if (String.IsNullOrEmpty(name))
                        {
                            name = dbPrefix + StringResources.StringResources.LN_EVENT_TYPE_UNKNOWN_PREFIX + dr["Category_ID"]?.ToString() + StringResources.StringResources.LN_EVENT_TYPE_UNKNOWN_SUFFIX;
                        }

                        // Both the comparison and the stored value use the first 50 characters,
                        // matching the 50-character VarChar parameter, so a name longer than 50 is
                        // compared in its cut form and is not rewritten again on every run.
                        if (dr["Category_Text"].ToString() != name.Substring(0, Math.Min(50, name.Length)))
                        {
                            updated = true;
                            dr["Category_Text"] = name.Substring(0, Math.Min(50, name.Length));
                        }
                        dr.EndEdit();
                    }

                    // The update is skipped when no row changed, so a run in an unchanged language
                    // only issues the select.
                    if (updated)
                    {
                        sda.Update(tb);
                    }
                }
            }
        }

        /// <summary>
        /// turn an event subtype name into a lang string ..
        /// </summary>
        private static void UpdateEventSubTypeDescriptions()
        {
            _logger.Debug("Updating event type descriptions");

            using (SqlConnection db = new SqlConnection(connectionString))
            {
                DataTable tb = null;
                string name = null;

                // The fallback text for subtypes starts with the event type base string, not a
                // subtype one.
                string dbPrefix = Lang.LoadString(StringResources.StringResources.LN_EVENT_TYPE_BASE);
                bool updated = false;

                using (SqlDataAdapter sda = new SqlDataAdapter
                {
                    SelectCommand = new SqlCommand(StringResources.StringResources.LN_SQL_GET_EVENT_SUBTYPE_NAMES, db),
                    UpdateCommand = new SqlCommand(StringResources.StringResources.LN_SQL_UPDATE_EVENT_SUBTYPE_NAMES, db)
                })
                {
                    // add the parameter for the name field
                    sda.UpdateCommand.Parameters.Add("@SubType_Text", SqlDbType.VarChar, 50, "SubType_Text");

                    // add the parameter for the comparison field so we can refer to it directly
                    SqlParameter idParameter = sda.UpdateCommand.Parameters.Add("@SubType_ID",
                                                                              SqlDbType.Int);
                    idParameter.SourceColumn = "SubType_ID";
                    idParameter.SourceVersion = DataRowVersion.Current;

                    db.Open();
                    tb = new DataTable();
                    sda.Fill(tb);

                    foreach (DataRow dr in tb.Rows)
                    {
                        dr.BeginEdit();
                        // Subtype names are looked up at LN_EVENT_SUBTYPES_BASE plus SubType_ID,
                        // so subtype 4 reads LN_EVENT_SUBTYPES_BASE + 4.
                        name = Lang.LoadString(StringResources.StringResources.LN_EVENT_SUBTYPES_BASE + Convert.ToInt32(dr["SubType_ID"]));

                        // The generated name is built only for positive ids; for SubType_ID 0 or
                        // below, whatever Lang.LoadString returned is compared and stored as it
                        // is.
                        if (Convert.ToInt32(dr["SubType_ID"]) > 0 && String.IsNullOrEmpty(name))
                        {
                            name = dbPrefix + StringResources.StringResources.LN_EVENT_SUBTYPE_UNKNOWN_PREFIX + dr["SubType_ID"]?.ToString() + StringResources.StringResources.LN_EVENT_SUBTYPE_UNKNOWN_SUFFIX;
                        }

                        // Same 50-character rule as for event types, matching the size of the
                        // SubType_Text parameter.
                        if (dr["SubType_Text"].ToString() != name.Substring(0, Math.Min(50, name.Length)))
                        {
                            updated = true;
                            dr["SubType_Text"] = name.Substring(0, Math.Min(50, name.Length));
                        }
                        dr.EndEdit();
                    }

                    if (updated)
                    {
                        sda.Update(tb);
                    }
                }
            }
        }

        /// <summary>
        /// Reinstates the default access levels 
        /// </summary>
        private static void UpdateDefaultAccessLevels()
        {
            _logger.Debug("Updating Default Access Levels");

            StringBuilder sql = new StringBuilder();
            // Array order matters: each index becomes argument 1 of the template, so the public
            // holiday, weekend and always texts are paired with 0, 1 and 2.
            string[] dayTypeDescriptions = { Lang.LoadString(StringResources.StringResources.LN_DAY_TYPE_PUBLIC_HOLIDAY), Lang.LoadString(StringResources.StringResources.LN_DAY_TYPE_WEEKEND), Lang.LoadString(StringResources.StringResources.LN_DAY_TYPE_ALWAYS) };


            for (int i = 0; i < dayTypeDescriptions.Length; i++) 
            {
                // Each pass appends one formatted statement with the localised text as argument 0,
                // and all three are sent in the single ExecuteNonQuery call below.
                sql.AppendFormat(StringResources.StringResources.LN_UPDATEADDEFAULTACCESSLEVELS, dayTypeDescriptions[i], i);
            }

            DataProvider.ExecuteNonQuery(sql.ToString());
        }


        /// <summary>
        /// Reinstates the default time zones ... 
        /// </summary>
        private static void UpdateDefaultTmezones()
        {
            _logger.Debug("Updating Default Time Zones");

            StringBuilder sql = new StringBuilder();
            // Array order pairs the all-day, all-except-AM and seven-to-eleven texts with indices
            // 0, 1 and 2 in the template.
            string[] dayTypeDescriptions = { Lang.LoadString(StringResources.StringResources.LN_TIMEZONE_ALL_DAY), Lang.LoadString(StringResources.StringResources.LN_TIMEZONE_ALL_EXCEPT_AM), Lang.LoadString(StringResources.StringResources.LN_TIMEZONE_ALL_DAY_SEVEN_TO_ELEVEN) };


            for (int i = 0; i < dayTypeDescriptions.Length; i++)
            {
                sql.AppendFormat(StringResources.StringResources.LN_SQL_UPDATEADDEFAULTTIMEZONES, dayTypeDescriptions[i], i);
            }

            DataProvider.ExecuteNonQuery(sql.ToString());
        }

        /// <summary>
        /// Reinstates the default departments
        /// </summary>
        private static void UpdateDefaultDepartments()
        {
            _logger.Debug("Updating Default Departments");

            // The localised default department name is formatted into the template as argument 0.
            DataProvider.ExecuteNonQuery(string.Format(StringResources.StringResources.LN_SQL_UPDATE_NEW_DEPARTMENTS, Lang.LoadString(StringResources.StringResources.LN_SQL_UPDATE_NEW_DEPARTMENT_DEFAULT)));
        }

        /// <summary>
        /// Reinstates the default users
        /// </summary>
        private static void UpdateDefaultUsers()
        {
            _logger.Debug("Updating the Default Admin User details");

            // Two statements, one for the surname and one for the first name, are concatenated and
            // sent in one call.
            DataProvider.ExecuteNonQuery(string.Format(StringResources.StringResources.LN_SQL_ADMIN_UPDATE_SURNAME, Lang.LoadString(StringResources.StringResources.LN_ADMIN_SURNAME)) +
                                           string.Format(StringResources.StringResources.LN_SQL_ADMIN_UPDATE_FIRSTNAME, Lang.LoadString(StringResources.StringResources.LN_ADMIN_FIRSTNAME)));
        }

        /// <summary>
        /// Reinstates the default readers
        /// </summary>
        private static void UpdateReaderNames()
        {
            _logger.Debug("Updating the Default Reader Names");

            StringBuilder sql = new StringBuilder();

            // Six readers, indices 0 to 5 inclusive; reader i takes string LN_ADDREADERS + i, so
            // index 3 reads LN_ADDREADERS + 3.
            for (int i = 0; i <= 5; i++)
            {
                sql.AppendFormat(StringResources.StringResources.LN_UPDATEADDREADERS, Lang.LoadString(StringResources.StringResources.LN_ADDREADERS + i), i);
            }

            DataProvider.ExecuteNonQuery(sql.ToString());
        }

        /// <summary>
        /// Reinstates the default keypad names ...
        /// </summary>
        private static void UpdateKeyPadNames()
        {
            _logger.Debug("Updating the Default Keypad Names");

            StringBuilder sql = new StringBuilder();

            // Two keypads, indices 0 and 1, named from LN_SQL_ADDKEYPADS + i.
            for (int i = 0; i <= 1; i++)
            {
                sql.AppendFormat(StringResources.StringResources.LN_SQL_UPDATEADDKEYPADS, Lang.LoadString(StringResources.StringResources.LN_SQL_ADDKEYPADS + i), i);
            }

            DataProvider.ExecuteNonQuery(sql.ToString());
        }

        /// <summary>
        /// Reinstates the default card formats
        /// </summary>
        private static void UpdateDefaultCardFormats()
        {
            _logger.Debug("Updating Default Card Formats");

            StringBuilder sql = new StringBuilder();

            // Nine card formats, indices 0 to 8, named from LN_CARD_FORMAT_NAME_MASTER + i.
            for (int i = 0; i <= 8; i++)
            {
                sql.AppendFormat(StringResources.StringResources.LN_UPDATEADDDEFAULTCARDFORMATS, Lang.LoadString(StringResources.StringResources.LN_CARD_FORMAT_NAME_MASTER + i), i);
            }

            DataProvider.ExecuteNonQuery(sql.ToString());
        }
        
        /// <summary>
        /// Reinstates the default operating modes
        /// </summary>
        private static void UpdateOperatingModes()
        {
            _logger.Debug("Updating Default Operating Modes");

            StringBuilder sql = new StringBuilder();

            // Ten operating modes, indices 0 to 9, named from LN_AUTHENTICATIONMODES_BASE + i.
            for (int i = 0; i <= 9; i++)
            {
                sql.AppendFormat(StringResources.StringResources.LN_UPDATEADDOPERATINGMODES, Lang.LoadString(StringResources.StringResources.LN_AUTHENTICATIONMODES_BASE + i), i);
            }
            DataProvider.ExecuteNonQuery(sql.ToString());
        }

        /// <summary>
        /// Reinstates the default card types
        /// </summary>
        private static void UpdateCardTypes()
        {
            _logger.Debug("Updating Default Card Types");

            StringBuilder sql = new StringBuilder();

            // Two card types, indices 0 and 1.
            for (int i = 0; i <= 1; i++)
            {
                sql.AppendFormat(StringResources.StringResources.LN_UPDATEADDCARDTYPES, Lang.LoadString(StringResources.StringResources.LN_CARDTYPES_BASE + i), i);
            }

            DataProvider.ExecuteNonQuery(sql.ToString());
        }

        /// <summary>
        /// Reinstates the default timesheet categories
        /// </summary>
        private static void UpdateDefaultTimesheetCategories()
        {

            _logger.Debug("Updating Default Timesheet Categories");

            // The licence check comes after the debug log, so the log line appears even when the
            // method then returns without touching the database.
            if (!Licencing.IsApplicationLicenced(StringResources.StringResources.LN_Net2TimesheetFilename))
                return;

            StringBuilder sql = new StringBuilder();
            string expiryCategoryList;

            // Fourteen category names, indices 0 to 13; a space before a colon is removed, so a
            // text such as "Late :" is stored as "Late:".
            for (int i = 0; i <= 13; i++)
            {
                sql.AppendFormat(StringResources.StringResources.LN_UPDATEADDTIMESHEETCATEGORIES, Lang.LoadString(StringResources.StringResources.LN_TIMESHEETCATEGORIES_BASE + i).Replace(@" :", @":"), i);
            }
            DataProvider.ExecuteNonQuery(sql.ToString());
            // Clearing lets the same builder collect the next batch once the previous one has been
            // sent.
            sql.Clear();

            // Two short names, indices 0 and 1, with the same colon tidy-up.
            for (int i = 0; i <= 1; i++)
            {
                sql.AppendFormat(StringResources.StringResources.LN_UPDATEADDTIMESHEETCATEGORYSHORTNAMES, Lang.LoadString(StringResources.StringResources.LN_TIMESHEETCATEGORIESSHORTNAME_BASE + i).Replace(@" :", @":"), i);
            }
            DataProvider.ExecuteNonQuery(sql.ToString());
            sql.Clear();

            List<int> daCategoryIdsForActivityExpiry = new List<int>();
            
            // Association_Id values are read as text and parsed as whole numbers; a value that
            // does not parse throws and stops the method before the expiry statement is built.
            using (DataSet tb = DataProvider.GetDataSet(StringResources.StringResources.LN_NET2_REMOTE_ACCESS_READERS))
            {
                daCategoryIdsForActivityExpiry.AddRange(tb.Tables[0].Rows.Cast<DataRow>().Select(dr => Convert.ToInt32(dr["Association_Id"].ToString())));
            }
            
            // The activity expiry statement is assembled line by line from fixed fragments, and
            // the order of these AppendLine calls is the order of the SQL text.
            sql.AppendLine(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART1);
            sql.AppendLine(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART2);

            expiryCategoryList = string.Empty;

            if (daCategoryIdsForActivityExpiry.Count > 0)
            {
                // Ids are joined with commas, so 4, 9 and 15 give "4,9,15".
                expiryCategoryList = String.Join(",", daCategoryIdsForActivityExpiry);
            }
            
            // Fragments 3 to 7 are added only when at least one id was found, because fragments 5,
            // 6 and 7 embed the id list as argument 0.
            if (!string.IsNullOrEmpty(expiryCategoryList))
            {
                sql.AppendLine(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART3);
                sql.AppendLine(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART4);
                sql.AppendLine(string.Format(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART5, expiryCategoryList));
                sql.AppendLine(string.Format(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART6, expiryCategoryList));
                sql.AppendLine(string.Format(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART7, expiryCategoryList));
            }

            // These fragments are always added; fragments 9 and 12 both receive the localised
            // activity expiry category name, and fragment 3 is appended here even when it was also
            // added inside the block above.
            sql.AppendLine(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART8);
            sql.AppendLine(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART3);
            sql.AppendLine(string.Format(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART9, Lang.LoadString(StringResources.StringResources.LN_TIMESHEETCATEGORIES_ACTIVITY_EXPIRY)));
            sql.AppendLine(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART10);
            sql.AppendLine(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART11);
            sql.AppendLine(string.Format(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART12, Lang.LoadString(StringResources.StringResources.LN_TIMESHEETCATEGORIES_ACTIVITY_EXPIRY)));
            sql.AppendLine(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART10);
            sql.AppendLine(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART13);
            sql.AppendLine(StringResources.StringResources.LN_SQL_ACTIVITY_EXPIRY_PART14);
            
            DataProvider.ExecuteNonQuery(sql.ToString());
        }

        /// <summary>
        /// Reinstates the default area
        /// </summary>
        private static void UpdateDefaultAreas()
        {
            _logger.Debug("Updating Default Areas");

            // The localised default area name is formatted into the template as argument 0.
            DataProvider.ExecuteNonQuery(string.Format(StringResources.StringResources.LN_SQL_UPDATE_NEW_AREA, Lang.LoadString(StringResources.StringResources.LN_SQL_UPDATE_NEW_AREA_DEFAULT)));
        }


        /// <summary>
        /// Turns the peripherals suffixes back into lang strings
        /// </summary>
        private static void UpdatePeripheralSuffixes()
        {
            _logger.Debug(@"Updating Peripheral Suffixes");

            // Nine named VarChar parameters of size 12 carry the localised peripheral suffix texts
            // into one statement, so this text reaches the database as parameter values rather
            // than being formatted into the SQL.
            SqlParameter[] dbParameters = new[] {
                new SqlParameter("@AReader0", SqlDbType.VarChar, 12) {
                    Value = Lang.LoadString(StringResources.StringResources.LN_SQL_UP_PERIPH_SUFF_AR0)}, 
                new SqlParameter("@AReader1", SqlDbType.VarChar, 12) { 
                    Value = Lang.LoadString(StringResources.StringResources.LN_SQL_UP_PERIPH_SUFF_AR1)}, 
                new SqlParameter("@BReader0", SqlDbType.VarChar, 12) { 
                    Value = Lang.LoadString(StringResources.StringResources.LN_SQL_UP_PERIPH_SUFF_BR0) },
                new SqlParameter("@BReader1", SqlDbType.VarChar, 12) { 
                    Value = Lang.LoadString(StringResources.StringResources.LN_SQL_UP_PERIPH_SUFF_BR1)}, 
                new SqlParameter("@OutputRelay1", SqlDbType.VarChar, 12) { 
                    Value = Lang.LoadString(StringResources.StringResources.LN_SQL_UP_PERIPH_SUFF_RLY1)}, 
                new SqlParameter("@OutputRelay2", SqlDbType.VarChar, 12) { 
                    Value = Lang.LoadString(StringResources.StringResources.LN_SQL_UP_PERIPH_SUFF_RLY2)}, 
                new SqlParameter("@OutputAux1", SqlDbType.VarChar, 12) { 
                    Value = Lang.LoadString(StringResources.StringResources.LN_SQL_UP_PERIPH_SUFF_AUX1) },
                new SqlParameter("@OutputAux2", SqlDbType.VarChar, 12) { 
                    Value = Lang.LoadString(StringResources.StringResources.LN_SQL_UP_PERIPH_SUFF_AUX2)}, 
                new SqlParameter("@AldReqEx", SqlDbType.VarChar, 12) {
                    Value = Lang.LoadString(StringResources.StringResources.LN_SQL_UP_PERIPH_SUFF_GEN1)}
            };

            // This parameterised statement runs first as its own call, before the suffix rows are
            // read and rewritten below.
            DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_UPDATEADDPANELTABLEMANYPANELPERIPHERALSUFFIXES, dbParameters);

            using (SqlConnection db = new SqlConnection(connectionString))
            {
                db.Open();

                using (SqlDataAdapter sda = new SqlDataAdapter(StringResources.StringResources.LN_SQL_ADDPERIPHSUFF1, db))
                {
                    DataSet tb = new DataSet("PeriphSuffix");

                    // FillSchema loads the source column definitions into the
                    // NET2_PERIPHERAL_SUFFIXES table before Fill adds the rows.
                    sda.FillSchema(tb, SchemaType.Source, "NET2_PERIPHERAL_SUFFIXES");
                    sda.Fill(tb, "NET2_PERIPHERAL_SUFFIXES");

                    foreach (DataRow dr in tb.Tables["NET2_PERIPHERAL_SUFFIXES"].Rows)
                    {
                        dr.BeginEdit();
                        // Suffix_Name holds a numeric string id that is parsed and looked up; a
                        // value that does not parse throws, and the looked-up text is cut to at
                        // most 32 characters.
                        var suffixName = Lang.LoadString(Convert.ToInt32(dr["Suffix_Name"]));
                        suffixName = suffixName.Substring(0, Math.Min(32, suffixName.Length));
                        // The status text is the localised name placed between two fixed
                        // fragments, and it is assigned on every row read, whether or not the
                        // stored text already matched.
                        dr["Suffix_NameStatus"] =
                            StringResources.StringResources.LN_SQL_ADDPERIPHSUFFVALUE + suffixName + StringResources.StringResources.LN_SQL_ADDPERIPHSUFFVALUE2;
                        dr.EndEdit();
                    }

                    // Creating the command builder attaches it to the adapter, and
                    // GetUpdateCommand generates the update statement from the select before
                    // Update sends the rows.
                    var commandBuilder = new SqlCommandBuilder(sda);
                    commandBuilder.GetUpdateCommand();
                    sda.Update(tb, "NET2_PERIPHERAL_SUFFIXES");
                }
            }
        }

        /// <summary>
        /// Reinstates the default partition
        /// </summary>
        private static void UpdateDefaultPartitions()
        {
            _logger.Debug("Updating Default Partitions");

            // The localised default partition name is formatted into the template as argument 0.
            DataProvider.ExecuteNonQuery(string.Format(StringResources.StringResources.LN_SQL_UPDATE_NEW_PARTITION, Lang.LoadString(StringResources.StringResources.LN_SQL_UPDATE_NEW_PARTITION_DEFAULT)));
        }

        /// <summary>
        /// Reinstates the default custom day types
        /// </summary>
        private static void UpdateDefaultCustomDayTypes()
        {
            _logger.Debug("Updating Default Custom Day Types");

            StringBuilder sql = new StringBuilder();

            // Eight custom day types, indices 0 to 7, named from LN_CUSTOMDAYTYPES_BASE + i.
            for (int i = 0; i <= 7; i++)
            {
                sql.AppendFormat(StringResources.StringResources.LN_UPDATEADDCUSTOMDAYTYPES, Lang.LoadString(StringResources.StringResources.LN_CUSTOMDAYTYPES_BASE + i), i);
            }

            DataProvider.ExecuteNonQuery(sql.ToString());
        }

        /// <summary>
        /// Reinstates the default reports
        /// </summary>
        private static void UpdateDefaultReports()
        {
            _logger.Debug("Updating Default Reports");

            StringBuilder sql = new StringBuilder();

            // Thirteen reports numbered 1 to 13; i itself goes into the template while the switch
            // uses i - 1, so report 1 is case 0.
            for (int i = 1; i <= 13; i++)
            {
                string reportType = string.Empty;
                string reportParameter = null;

                // Every case from 0 to 12 sets reportType, so none keeps the empty default;
                // reportParameter stays null unless the case sets it, for example report 6 (case
                // 5) gets TYPE_5 with parameter "1".
                switch (i - 1)
                {
                    case 0:
                        reportType = StringResources.StringResources.LN_DEFAULT_REPORT_TYPE_1;
                        reportParameter = "0";
                        break;
                    case 1:
                        reportType = StringResources.StringResources.LN_DEFAULT_REPORT_TYPE_2;
                        break;
                    case 2:
                        reportType = StringResources.StringResources.LN_DEFAULT_REPORT_TYPE_3;
                        reportParameter = "0";
                        break;
                    case 3:
                        reportType = StringResources.StringResources.LN_DEFAULT_REPORT_TYPE_4;
                        break;
                    // Reports 5 to 8 all use TYPE_5 and differ only in their parameters, "0" to
                    // "3".
                    case 4:
                        reportType = StringResources.StringResources.LN_DEFAULT_REPORT_TYPE_5;
                        reportParameter = "0";
                        break;
                    case 5:
                        reportType = StringResources.StringResources.LN_DEFAULT_REPORT_TYPE_5;
                        reportParameter = "1";
                        break;
                    case 6:
                        reportType = StringResources.StringResources.LN_DEFAULT_REPORT_TYPE_5;
                        reportParameter = "2";
                        break;
                    case 7:
                        reportType = StringResources.StringResources.LN_DEFAULT_REPORT_TYPE_5;
                        reportParameter = "3";
                        break;
                    case 8:
                        reportType = StringResources.StringResources.LN_DEFAULT_REPORT_TYPE_6;
                        break;
                    case 9:
                        reportType = StringResources.StringResources.LN_DEFAULT_REPORT_TYPE_7;
                        break;
                    case 10:
                        reportType = StringResources.StringResources.LN_DEFAULT_REPORT_TYPE_8;
                        break;
                    case 11:
                        reportType = StringResources.StringResources.LN_DEFAULT_REPORT_TYPE_9;
                        reportParameter = "2";
                        break;
                    case 12:
                        reportType = StringResources.StringResources.LN_DEFAULT_REPORT_TYPE_10;
                        break;
                }

                // Template arguments: 0 is the report number, 1 the localised name after the
                // find-and-replace, 2 is always 1, 3 the report type, and 4 the parameter or the
                // no-parameter constant when none was set.
                sql.AppendFormat(StringResources.StringResources.LN_UPDATEADDDEFAULTREPORTS,
                    i,
                    Lang.LoadString(i + StringResources.StringResources.LN_DEFAULT_REPORTS_BASE).Replace(StringResources.StringResources.LN_DEFAULT_REPORT_NAME_FIND, StringResources.StringResources.LN_DEFAULT_REPORT_NAME_REPLACE),
                    1,
                    reportType,
                    reportParameter ?? StringResources.StringResources.LN_DEFAULT_REPORT_NO_PARAMETER);
            }

            DataProvider.ExecuteNonQuery(sql.ToString());
        }
        
        /// <summary>
        /// Updates the database fields for standard triggers ..
        /// </summary>
        private static void UpdateTriggerDescriptions()
        {
            _logger.Debug(StringResources.StringResources.LN_SQL_UPDATE_TRIGGER_DESCRIPTIONS);

            // The connection is never opened here; Fill and Update open and close it themselves
            // when they find it closed.
            using (SqlConnection db = new SqlConnection(DataProvider.ConnectionString))
            using (SqlDataAdapter sda = new SqlDataAdapter(StringResources.StringResources.LN_SQL_GET_GLOBAL_TRIGGER_DESCRIPTIONS, db))
            {
                // build the update commands ..
                SqlCommandBuilder scb = new SqlCommandBuilder(sda);

                using (DataSet tb = new DataSet())
                {
                    sda.Fill(tb, StringResources.StringResources.LN_SQL_TRIGGER_TABLE);

                    foreach (DataRow dr in tb.Tables[StringResources.StringResources.LN_SQL_TRIGGER_TABLE].Rows)
                    {
                        // The cast unboxes, so Event_Name must come back as a SQL int holding a
                        // Lang string id, or an InvalidCastException is thrown.
                        string tempName = Lang.LoadString((int)dr["Event_Name"]);

                        // Empty lookups leave the stored text alone, and equal text is not
                        // reassigned, so only real differences mark the data set as changed.
                        if (!String.IsNullOrEmpty(tempName))
                        {
                            if (dr["Event_Text"].ToString() != tempName)
                                dr["Event_Text"] = tempName;
                        }
                    }

                    // HasChanges skips the round trip to the database when no trigger text
                    // differed.
                    if (tb.HasChanges())
                    {
                        sda.Update(tb, StringResources.StringResources.LN_SQL_TRIGGER_TABLE);
                    }
                }
            }
        }
        
        /// <summary>
        /// reads the stored credentials from the registry and writes a new salted hash of the password
        /// into the database
        /// </summary>
        private static void SetUIVUserPassword()
        {
            string dbPrefix;

            // The registry value is decrypted with Rijndael, and the decrypted text is what the
            // new hash is computed from.
            string md5Password = Net2Encryption.RijndaelDecrypt(RegistryFunctions.ReadStringFromRegistry(StringResources.StringResources.LN_CREDENTIALS_REGISTRY_PARAMETER, StringResources.StringResources.LN_CRESENTIALS_REGISTRY_ENTRY));

            // A fresh salt is created on every call, so the stored value changes each time even
            // when the password is the same.
            dbPrefix = Net2Encryption.SHA256CreateSalt();

            string dbSuffix = Net2Encryption.SHA256CreatePasswordHash(dbPrefix, md5Password);

            // Stored as salt followed by hash in one string, the same layout
            // UpdateOperatorPasswordsToHash writes for operators.
            string dbSaltedHash = dbPrefix + dbSuffix;

            // The combined salt and hash are formatted into the update statement as argument 0.
            DataProvider.ExecuteNonQuery(string.Format(StringResources.StringResources.LN_SQL_UPDATE_REGISTRY_BASED_CREDENTIALS_USER, dbSaltedHash));
        }

        /// <summary>
        /// drops the oprphaned control unit session data ...
        /// </summary>
        private static void DeleteOrphanedControlUnitSessions()
        {                        
            // The affected-row count is only used for logging; zero rows logs nothing.
            int rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_TESTDELETE_CONTROLUNIT_SESSION_DATA);
            
            if (rows > 0)
            {
                _logger.DebugFormat(StringResources.StringResources.XYZ2_DELETPEDDROPPEDCONTROLUNIT, rows);
            }
        }
        
        /// <summary>
        /// get rid of obsolete desktop reader actions ...
        /// </summary>
        private static void DeleteObsoleteDesktopReaderActions()
        {
            // csDesktopReader is formatted into the statement as its number, 0.
            int rows = DataProvider.ExecuteNonQuery(string.Format(StringResources.StringResources.LN_SQL_UPDATE_ACTION_TIMES_AND_DELETE_ACTIONS, (int)csEventType.csDesktopReader));

            if (rows > 0)
            {
                _logger.DebugFormat(StringResources.StringResources.LN_SQL_DELETE_DRES, rows);
            }
        }

        /// <summary>
        /// ensure that no actions have a null action time that would prevent them from being run ... 
        /// </summary>
        private static void UpdateNullActionTimes()
        {
            // The current local time, written with UPDATE_TIME_FORMAT, is formatted in as argument
            // 0, so null action times take the moment of this run.
            int rows = DataProvider.ExecuteNonQuery(string.Format(StringResources.StringResources.LN_SQL_USE_CURRENT_DATE_FOR_NULL_ACTION_TIMES, DateTime.Now.ToString(StringResources.StringResources.UPDATE_TIME_FORMAT)));

            if (rows > 0)
            {
                _logger.DebugFormat(StringResources.StringResources.LN_NULL_ACTION_TIMES_UPDATED, rows);
            }
        }

        /// <summary>
        /// reset anti-passback when the engineer setting asks for it
        /// </summary>
        private static bool ResetAntiPassback()
        {
            // The delete runs only when the engineer setting under this tag and section equals
            // LN_TRUE exactly; any other value skips it and returns false.
            if (DataProvider.GetApplicationSettingString(StringResources.StringResources.LN_ENGINEERSETTINGSTAG,
                StringResources.StringResources.LN_SQL_RESET_ANTI_PASSBACK_ON_STARTUP_TAG,
                StringResources.StringResources.LN_SQL_RESET_ANTI_PASSBACK_ON_STARTUP_SECTION) ==
                StringResources.StringResources.LN_TRUE)
            {
                int rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_TEST_DELETE_OLD_ANTI_PASSBACK_EVENTS);

                if (rows > 0)
                {
                    _logger.DebugFormat(StringResources.StringResources.LN_ANTI_PASSBACK_UPDATE_DONE, rows);

                    // True means at least one row was removed; a matching setting with nothing to
                    // delete still returns false.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// reset alarm integration - this is to stop people leaving test actions active when configuring the system and then forgetting to turn off ...
        /// </summary>
        private static bool ResetAlarmIntegration()
        {
            bool shouldSkip = false;

            // Pro and VPro product types skip both statements; every other product type has its
            // alarm integration actions cleared.
            switch (Licencing.GetProductType())
            {
                case Licencing.ProductType.Pro:
                case Licencing.ProductType.VPro:
                    shouldSkip = true;
                    break;
                default:
                    break;
            }

            if (!shouldSkip)
            {
                int rows;

                // remove all the X10 actions ...
                rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_X10_TO_UPDATE);

                if (rows > 0)
                {
                    _logger.DebugFormat(StringResources.StringResources.LN_UPDATE_ALARM_POINH_ACTION, rows);
                }

                // remove all the alarm status checks ...
                rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_DELETE_OLD_ALARM_POINT_ACTIONS);

                if (rows > 0)
                {
                    _logger.DebugFormat(StringResources.StringResources.LN_ALARM_POINT_UPDATE_DONE, rows);

                    // Only the second statement decides the result, so rows changed by the first
                    // alone still give false.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reset the lockdown settings
        /// </summary>
        private static void ResetLockdown()
        {
            // One of two lockdown statements is chosen by whether security lockdown is configured
            // in Net2Settings, and the affected-row count is only logged.
            int rows =
                        DataProvider.ExecuteNonQuery(Net2Settings.SecurityLockDownConfigured
                                                   ? StringResources.StringResources.LN_SQLLOCKDOWN1
                                                   : StringResources.StringResources.LN_SQLLOCKDOWN2);

            if (rows > 0)
            {
                _logger.DebugFormat(StringResources.StringResources.LN_LOCKDOWN_RESET, rows);
            }
        }

        /// <summary>
        /// resets the area actions and status checks when the setting asks for it
        /// </summary>
        private static bool ResetAreas()
        {
            // The three statements run only when the stored area reset setting equals
            // LN_SQL_RESETAREA_VALUE, in order: area actions, zone events, then area status
            // checks.
            if (DataProvider.GetApplicationSettingString(StringResources.StringResources.LN_SQL_RESETAREA_TAG,
                StringResources.StringResources.LN_SQL_RESETAREA_DATA,
                StringResources.StringResources.LN_SQL_RESETAREA_SECTION) == StringResources.StringResources.LN_SQL_RESETAREA_VALUE)
            {
                int rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_RESET_AREAS);

                if (rows > 0)
                {
                    _logger.DebugFormat(StringResources.StringResources.LN_AREAS_ACTION_RESET, rows);
                }

                // remove all zone events
                rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_RESET_AREAS_ZONE_EVENTS);

                if (rows > 0)
                {
                    _logger.DebugFormat(StringResources.StringResources.LN_AREA_ACTIONS_DELETED, rows);
                }

                // remove all area status checks ...
                rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_RESET_AREAS_ACTION_TEST);
                
                if (rows > 0)
                {
                    _logger.DebugFormat(StringResources.StringResources.LN_AREA_STATUS_ACTIONS_UPDATED, rows);

                    // As in ResetAlarmIntegration, only the last statement's row count decides the
                    // result.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// remove references to departments that have been deleted ...
        /// </summary>
        private static void ResetUserDepartments()
        {
            // The affected-row count is logged only when it is above zero.
            int rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_RESET_USER_DEPARTMENTS);

            if (rows > 0)
            {
                _logger.DebugFormat(StringResources.StringResources.LN_USER_DEPARTMENT_UPDATE_DONE, rows);
            }
        }

        /// <summary>
        /// tidies up the timesheet settings and cached timesheet data
        /// </summary>
        private static void UpdateTimesheetSettings()
        {
            // Installations without a timesheet licence return before any statement runs.
            if (!Licencing.IsApplicationLicenced(StringResources.StringResources.LN_Net2TimesheetFilename))
                return;

            int rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_RESET_INVALID_TIMESHEET_SETTINGS);

            if (rows > 0)
            {
                _logger.DebugFormat(StringResources.StringResources.LN_TIMESHEET_SETTINGS_RESET, rows);
            }
            
            // clear the cached punch states for old events
            rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_CLEARING_EVENT_CACHE_FOR_OLD_TIMESHEET_EVENTS);

            if (rows > 0)
            {
                _logger.DebugFormat(StringResources.StringResources.LN_SQL_XDELETED_TS_STATE_FOR_EVENTS_NR7, rows);
            }

            // The cut-off is now minus MaxWorkingDay seconds; with MaxWorkingDay at 86400 and a
            // run at 10:00, the cut-off passed to the delete statement is 10:00 on the previous
            // day.
            DateTime workingHours = DateTime.Now.AddSeconds(Net2Settings.MaxWorkingDay * -1);

            rows = DataProvider.ExecuteNonQuery(string.Format(StringResources.StringResources.LN_SQL_DELETE_SESSIONS_OLDER_THAN, workingHours.ToString(StringResources.StringResources.LN_TIME_AND_ATTENDANCE_DATETIME_FORMAT)));

            if (rows > 0)
            {
                _logger.DebugFormat(StringResources.StringResources.MSG_OLD_SESSIONS_DELETED_FROM_CACHE, rows);
            }

            rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_UPDATE_TIMESHEET_SETTINGS);

            if (rows > 0)
            {
                _logger.DebugFormat(StringResources.StringResources.LN_TIMESHEET_AA_SETT_DONE, rows);
            }

            // The row count of this last statement is neither read nor logged.
            DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_UPDATE_ACTION_TIMES_AND_ACTIONS_NET2_TIME_ATTENDANCE_PURGE_STALE_EVENTS);
        }

        /// <summary>
        /// repairs the user token assignments
        /// </summary>
        private static void RepairUserTokenAssignments()
        {
            // The current time, in the time-and-attendance date format, is formatted into the
            // repair statement as argument 0.
            int rows = DataProvider.ExecuteNonQuery(string.Format(StringResources.StringResources.LN_SQL_UPDATE_USER_TOKEN_ASSIGNMENT, DateTime.Now.ToString(StringResources.StringResources.LN_TIME_AND_ATTENDANCE_DATETIME_FORMAT)));

            if (rows > 0)
            {
                _logger.DebugFormat(StringResources.StringResources.LN_USER_TOKEN_UPDATES_DONE, rows);
            }
        }

        /// <summary>
        /// repair the net2 access control units table index ...
        /// </summary>
        private static bool RepairACUTableIndex()
        {
            // Returns true only when the rename statement reports affected rows.
            int rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.SQL_RENAME_INDEX_TABLE);
            
            if (rows > 0)
            {
                _logger.DebugFormat(StringResources.StringResources.LN_SQL_ACU_TABLE_UPDATES_DONE_NET2, rows);
                
                return true;
            }

            return false;
        }


        /// <summary>
        /// deletes the actions of the control units returned by the action list query
        /// </summary>
        private static void DeleteObsoleteActions()
        {
            using (DataSet tb = DataProvider.GetDataSet(StringResources.StringResources.LN_SQL_GET_ACTIONLIST))
            {
                // With no rows, no ActionsManager is created and nothing is deleted.
                if (tb.Tables[0].Rows.Count > 0)
                {
                    List<uint> acusToRemoveActionsFrom = new List<uint>();

                    // acu_id values are parsed as unsigned integers and passed together as the
                    // AcuAddr list of one Net2Action, so a single DeleteActions call covers every
                    // control unit returned.
                    acusToRemoveActionsFrom.AddRange(tb.Tables[0].Rows.Cast<DataRow>().Select(dr => Convert.ToUInt32(dr["acu_id"].ToString())));
                    
                    ActionsManager actMan = new ActionsManager();

                    actMan.DeleteActions(new Net2Action
                    {
                        AcuAddr = acusToRemoveActionsFrom
                    });    // removes all actions of the given control units

                    // The number logged is how many control unit ids were passed to DeleteActions,
                    // not a count returned by it.
                    _logger.DebugFormat("Deleted {0} old custom actions", acusToRemoveActionsFrom.Count);

                }
            }
        }
        
        /// <summary>
        /// deletes images that are no longer being used by users ...
        /// </summary>
        private static void DeleteObsoleteUserImages()
        {
            // The affected-row count is logged only when it is above zero.
            int rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_DELETE_ORPHANED_USER_IMAGES);
            
            if (rows > 0)
            {
                _logger.DebugFormat(StringResources.StringResources.LN_SQL_REMOVEX_UNREFERENCEDX, rows);
            }
        }
        
        /// <summary>
        /// delete obsolete registry entries.
        /// </summary>
        private static void DeleteObsoleteRegistryEntries()
        {
            // Both subkeys are removed from beneath the key that GetRegistryKey returns for
            // "software".
            RegistryFunctions.DeleteRegistrySubKey(RegistryFunctions.GetRegistryKey(@"software"), @"axway");
            RegistryFunctions.DeleteRegistrySubKey(RegistryFunctions.GetRegistryKey(@"software"), @"my legacy");
        }
        
        /// <summary>
        /// repairs the access level members
        /// </summary>
        private static void RepairAccessLevelMembers()
        {
            // The affected-row count is logged only when it is above zero.
            int rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_ADDAL_NAMES);
            
            if (rows > 0)
            {
                _logger.DebugFormat(StringResources.StringResources.LN_SQL_ADDAL_NAMES_XND, rows);
            }
        }
        /// <summary>
        /// repairs the system user accounts
        /// </summary>
        private static void RepairSystemAccounts()
        {
            int rows = DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_UPDATE_SYSTEM_ACCOUNTS);
            
            if (rows > 0)
            {
                // Logged at info level, unlike the debug-level counts in the other repair helpers.
                _logger.InfoFormat(StringResources.StringResources.LN_UPDATEDD, rows);
            }
            
        }

        /// <summary>
        /// deletes all expired actions ...
        /// </summary>
        private static void DeleteExpiredActions()
        {
            // The filter action has only Expires set, to the current moment, and DeleteActions
            // decides which stored actions match it.
            ActionsManager a = new ActionsManager();

            Net2Action na = new Net2Action
                                {
                                    Expires = DateTime.Now
                                };              // set the expiry time to the current time

            a.DeleteActions(na);            // remove all expired actions
        }

        /// <summary>
        /// adds the standard scheduled actions, plus the demo mode action when demo mode is enabled
        /// </summary>
        private static void AddActions()
        {
            // All scheduled times are built from this one reading of DateTime.Now, so the entries
            // share the same base moment.
            DateTime currentDate = DateTime.Now;
            // Adding one day and then rebuilding the date with fixed hours puts the 01:00, 01:30
            // and 05:00 entries on the next calendar day; a run at 00:10 therefore schedules them
            // about a day ahead, not less than an hour ahead.
            DateTime tomorrow = currentDate.AddDays(1);
            // 0.2 minutes is 12 seconds; the date is later rebuilt from its parts, dropping
            // milliseconds, so 09:15:50.700 becomes 09:16:02.
            DateTime reset = currentDate.AddMinutes(0.2);
            // A one-element list holding 0, used as the control unit list of the repeating door
            // mode test entry.
            List<uint> allAcus = new List<uint> { 0 };

            // Entries are queued in list order; DoorModeTestAllDoors, PurgeSingleEvents and
            // DeleteExpiredUsers each appear twice, with the second entry scheduled for a fixed
            // time tomorrow.
            List<Net2Action> onceDailyActions = new List<Net2Action>
            {
                new Net2Action
                {
                    ActionType = ActionTypeEnum.ResetLockdown,
                    ActionPriority = ActionPriorityEnum.apImmediate,
                    DeleteCurrent = true
                },
                new Net2Action
                {
                    ActionType = ActionTypeEnum.ClearAntiPassback,
                    ActionPriority = ActionPriorityEnum.apStartup,
                    DeleteCurrent = true
                },
                new Net2Action
                {
                    ActionType = ActionTypeEnum.DoorModeTestAllDoors,
                    ActionPriority = ActionPriorityEnum.apImmediate,
                    DeleteCurrent = true
                },
                new Net2Action
                {
                    // tomorrow at 01:00:00, repeated daily
                    ActionType = ActionTypeEnum.DoorModeTestAllDoors,
                    ActionPriority = ActionPriorityEnum.apImmediate,
                    DeleteCurrent = false,
                    When = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 1, 0, 0),
                    Interval = new DateTime(1899, 12, 31),
                    Data = 0,
                    DataEx = string.Empty,
                    AcuAddr = allAcus
                },
                new Net2Action
                {
                    ActionType = ActionTypeEnum.PurgeSingleEvents, 
                    ActionPriority = ActionPriorityEnum.apImmediate,
                    DeleteCurrent = true
                },
                new Net2Action
                {
                    // tomorrow at 01:30:00
                    ActionType = ActionTypeEnum.PurgeSingleEvents, 
                    ActionPriority = ActionPriorityEnum.apImmediate,
                    DeleteCurrent = false,
                    When = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 1, 30, 0),
                    Interval = new DateTime(1899, 12, 30)
                },
                new Net2Action
                {
                    ActionType = ActionTypeEnum.DeleteExpiredUsers, 
                    ActionPriority = ActionPriorityEnum.apImmediate,
                    DeleteCurrent = false,
                    When = new DateTime(reset.Year, reset.Month, reset.Day, reset.Hour, reset.Minute, reset.Second)
                },
                new Net2Action
                {
                    // tomorrow at 05:00:00
                    ActionType = ActionTypeEnum.DeleteExpiredUsers, 
                    ActionPriority = ActionPriorityEnum.apImmediate,
                    DeleteCurrent = false,
                    When = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 5, 0, 0),
                    Interval = new DateTime(1899, 12, 30)
                },
                new Net2Action
                {
                    ActionType = ActionTypeEnum.PurgeUnInitialisedEvents, 
                    ActionPriority = ActionPriorityEnum.apImmediate,
                    DeleteCurrent = false
                }
            };

            ActionsManager a = new ActionsManager();

            // The demo entry starts at the top of the current hour, so a run at 14:37 gives
            // 14:00:00, and it is appended after the standard entries.
            if (IsDemoMode())
            {
                onceDailyActions.Add(new Net2Action
                {
                    ActionType = ActionTypeEnum.RecallEventRecordPointer,
                    ActionPriority = ActionPriorityEnum.apImmediate,
                    DeleteCurrent = true,
                    When = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, currentDate.Hour, 00, 00),
                    Interval = new DateTime(1899, 12, 30, 0, 0, 7)
                });
            }

            // Each entry goes to AddAction separately, in list order.
            foreach (var daG in onceDailyActions)
            {
                a.AddAction(daG);
            }
            
        }

        /// <summary>
        /// Adds an anti-passback reset action for the start of each time zone that applies today
        /// </summary>
        private static void AddAPBResetActions()
        {
            // On a public holiday the Sunday value, 0, is used in place of today's weekday when
            // choosing time zones.
            DayOfWeek dayOfWeek = MiscFunctions.IsPublicHoliday(DateTime.Now) ? DayOfWeek.Sunday : DateTime.Now.DayOfWeek;

            DateTime now = DateTime.Now;

            ActionsManager ac = new ActionsManager();

            // Time zones are selected by the weekday number formatted into the query as argument
            // 0.
            using (DataSet dat = DataProvider.GetDataSet(string.Format(StringResources.StringResources.LN_SQL_GET_TIME_ZONES_THAT_CONTAIN_WEEKDAY_OR_PH, (int)dayOfWeek)))
            {
                // Each ZoneStart keeps only its time of day, moved onto today's date, so a
                // ZoneStart of 07:30:00 on any date becomes 07:30:00 today.
                using (IEnumerator<DateTime> enumerator = dat.Tables[0].Rows.Cast<DataRow>().Select(dr => Convert.ToDateTime(dr["ZoneStart"])).Select(ts => new DateTime(now.Year, now.Month, now.Day, ts.Hour, ts.Minute, ts.Second)).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        DateTime dr = enumerator.Current;

                        // One ClearAntiPassback action is queued per zone start, with apAPB
                        // priority and DeleteCurrent set.
                        ac.AddAction(new Net2Action
                        {
                            ActionType = ActionTypeEnum.ClearAntiPassback,
                            ActionPriority = ActionPriorityEnum.apAPB,
                            DeleteCurrent = true,
                            When = dr
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Picks the restart-request query by whether multizone alarms are configured, runs it as a
        /// scalar, logs the outcome and returns it as a boolean.
        /// </summary>
        private static bool CheckMultizoneConfiguration()
        {
            string sql;
            if (Net2Settings.MultizoneAlarmConfigured)
            {
                _logger.Debug(StringResources.StringResources.LN_MULTIZONE_NET4);

                sql = StringResources.StringResources.LN_MULTIZONE_XNETREQUESTRESTART;
            }
            else
            {
                _logger.Debug(StringResources.StringResources.LN_MULTIZONE_NETTWO);

                sql = StringResources.StringResources.LN_MULTIZONE_ONSREQUEST;
            }

            // Convert.ToBoolean turns a numeric scalar into true when non-zero and false when
            // zero.
            bool result = Convert.ToBoolean(DataProvider.ExecuteScalar(sql, -1));

            _logger.Debug((result ? StringResources.StringResources.LN_RESTART_REQUEST : StringResources.StringResources.LN_NO_RESTART_REQUEST));

            return result;
        }

        /// <summary>
        /// Check wiegand settings modified
        /// </summary>
        private static bool CheckWiegandSettingsModified()
        {
            // The registry flag works as a one-shot signal: the call that finds it set deletes it
            // and returns true, and a later call returns false unless something sets it again.
            bool modified = RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(StringResources.StringResources.LN_WIEGANDSETTINGSKEY),
                                                                      StringResources.StringResources.LN_WIEGANDSETTINGSMODIFIEDENTRY);
            
            if (modified)
            {
                _logger.Debug(StringResources.StringResources.LN_WIEGANDSETTINGSMODIFIEDDETECTEDMESSAGE);
                
                // The value is deleted under HKEY_LOCAL_MACHINE, at the key path that
                // GetRegistryKey returns.
                RegistryFunctions.DeleteRegistryValue(Registry.LocalMachine,
                    RegistryFunctions.GetRegistryKey(StringResources.StringResources.LN_WIEGANDSETTINGSKEY),
                    StringResources.StringResources.LN_WIEGANDSETTINGSMODIFIEDENTRY);
            }

            return modified;
        }

        /// <summary>
        /// update the vehicle registrations in the database and recalculate their vehicle ids
        /// </summary>

        private static void UpdateVehicleRegistration()
        {
            using (SqlConnection db = new SqlConnection(connectionString))
            {
                db.Open();

                using (SqlDataAdapter sda = new SqlDataAdapter(StringResources.StringResources.LN_AUTH_VX_GET, db))
                {
                    DataSet tb = new DataSet(StringResources.StringResources.LN_PHYSICAL_ADDRESSING_TABLE);

                    // FillSchema loads the source column definitions into the table before Fill
                    // adds the rows.
                    sda.FillSchema(tb, SchemaType.Source, StringResources.StringResources.LN_PHYSICAL_ADDRESSING_TABLE2);
                    sda.Fill(tb, StringResources.StringResources.LN_PHYSICAL_ADDRESSING_TABLE2);

                    foreach (DataRow dr in tb.Tables[StringResources.StringResources.LN_PHYSICAL_ADDRESSING_TABLE2].Rows)
                    {
                        dr.BeginEdit();
                        // The registration is upper-cased and all spaces removed, so "ab12 cde"
                        // becomes "AB12CDE", and this text is also written back as VehicleId.
                        var registration = dr[StringResources.StringResources.LN_VEHICLE_REGISTRATION_COLUMN].ToString().ToUpper().Replace(@" ", string.Empty);

                        // Both ids come from the same hash: the last 8 hex digits for NewId32 and
                        // the last 6 for NewId48.
                        long newId32 = GetVehicleID(registration, 8);
                        long newId48 = GetVehicleID(registration, 6);

                        dr["VehicleId"] = registration;
                        dr["NewId32"] = newId32;
                        dr["NewId48"] = newId48;

                        dr.EndEdit();
                    }

                    // Update runs only when rows were read, and every row read has had all three
                    // columns assigned.
                    if (tb.Tables[StringResources.StringResources.LN_PHYSICAL_ADDRESSING_TABLE2].Rows.Count > 0)
                    {
                        var command = new SqlCommandBuilder(sda);

                        var change = command.GetUpdateCommand();

                        sda.Update(tb, StringResources.StringResources.LN_PHYSICAL_ADDRESSING_TABLE2);
                    }
                }
            }
        }

        /// <summary>
        /// returns the vehicle id for a given registration ...
        /// </summary>
        /// <param name="vik"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private static long GetVehicleID(string vik, int len)
        {
            string bytestring;
            long f = 0;

            // The text is hashed and the bytes rendered as hex; only the last len hex digits are
            // kept, and Substring throws if the hex string is shorter than len.
            bytestring = HashFunctions.HashToHex(HashFunctions.GetHashBytes(vik));
            bytestring = bytestring.Substring(bytestring.Length - len);

            // The kept digits are parsed as hexadecimal from the left, multiplying by 16 before
            // each digit is added; for "0a1f" the value runs 0, 10, 161, 2591.
            for (; bytestring.Length > 0; bytestring = bytestring.Remove(0, 1))
            {
                f *= 16;
                // Lower-casing lets upper-case hex letters match the cases below.
                string letter = bytestring.Substring(0, 1).ToLower();

                if (letter == null || letter.Length != 1)
                    continue;

                // '0' needs no case, because after the multiply adding zero changes nothing.
                switch (letter[0])
                {
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        f += Convert.ToInt32(letter);
                        break;
                    case 'a':
                        f += 0x0A;
                        break;
                    case 'b':
                        f += 0x0B;
                        break;
                    case 'c':
                        f += 0x0C;
                        break;
                    case 'd':
                        f += 0x0D;
                        break;
                    case 'e':
                        f += 0x0E;
                        break;
                    case 'f':
                        f += 0x0F;
                        break;
                }
            }

            var converted = f.ToString();

            // Results longer than eight decimal digits keep only their last eight: with len 8 the
            // largest value, 0xFFFFFFFF, is 4294967295 and becomes 94967295, while with len 6 the
            // largest value, 16777215, already fits and is returned unchanged.
            if (converted.Length > 8)
            {
                converted = converted.Substring(converted.Length - 8);

                // Leading zeros in the kept digits disappear in the conversion, so "00000005"
                // returns 5.
                return Convert.ToInt32(converted);
            }

            return f;
        }

        /// <summary>
        /// update the supplementary firmware revisions with the packaged values 
        /// </summary>
        private static void UpdateDbFirmwareVersions()
        {
            // Firmware files are looked up in the firmware folder under the install path read from
            // the registry.
            string path = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(StringResources.StringResources.LN_NET2CLIENT_REGSTRING), StringResources.StringResources.LN_PATH_STRING);

            path = path + @"\firmware\";

            using (DataSet ds = DataProvider.GetDataSet(StringResources.StringResources.LN_SQL_SUPPLEMENT_FW_REVS_GET))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    int product = Convert.ToInt32(dr["IdType"]);
                    int iosp = Convert.ToInt32(dr["IdSupporting"]);
                    string discoveredString = dr["FileName"].ToString();

                    // Rows whose file does not exist are skipped with no update.
                    if (File.Exists(path + discoveredString))
                    {
                        string revision;

                        using (StreamReader file = new StreamReader(path + discoveredString))
                        {
                            // Only the first line is read; an empty file gives an empty revision,
                            // which the check below skips.
                            revision = file.ReadLine() ?? "";
                        }

                        // The revision is used only when it starts with LN_SQL_VERSION_CC_PART;
                        // Replace then removes every occurrence of that text, not just the leading
                        // one.
                        if (revision.Length > 0 && revision.Substring(0, 1).Equals(StringResources.StringResources.LN_SQL_VERSION_CC_PART))
                        {
                            revision = revision.Replace(StringResources.StringResources.LN_SQL_VERSION_CC_PART, string.Empty);

                            // For product types 1 and 3, a leading LN_SQL_RHT character is dropped
                            // and the rest padded with spaces to at least six characters, so a
                            // four-character remainder gains two trailing spaces.
                            if (product == 3 || product == 1)
                            {
                                if (revision.Length > 0 && revision.Substring(0, 1) == StringResources.StringResources.LN_SQL_RHT)
                                {
                                    revision = revision.Substring(1);
                                    revision = revision.PadRight(6, ' ');
                                }
                            }

                            // The revision, product type and supporting id are formatted into the
                            // update as arguments 0, 1 and 2.
                            DataProvider.ExecuteNonQuery(string.Format(StringResources.StringResources.LN_SQL_UPD_FW_REV, revision, product, iosp));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// update operator passwords to hash 
        /// </summary>
        private static void UpdateOperatorPasswordsToHash()
        {
            string detailsSql = StringResources.StringResources.LN_SQL_OPERATOR_DETAILS_GET;
            string sql = StringResources.StringResources.LN_SQL_OPERATOR_PASSWORD_UPD;
            string salt;
            string loadedAuths;
            string operatorId;

            // Every operator row is examined, and the password auth column decides which
            // decryption applies before rehashing.
            using (DataTable tb = DataProvider.GetDataSet(detailsSql).Tables[0])
            {
                foreach (DataRow dr in tb.Rows)
                {
                    // The cast unboxes, so the column must be a SQL int; 1 selects Rijndael
                    // decryption, 0 the legacy decryption, and any other value leaves the row
                    // untouched.
                    int objAuth = (int)dr[StringResources.StringResources.LN_PASSWORD_AUTH];

                    if (objAuth != 0)
                    {
                        if (objAuth != 1)
                            continue;
                        // Rows with an empty stored password are skipped.
                        if (dr[StringResources.StringResources.LN_PASSWORD_FIELD].ToString().Length > 0)
                        {
                            var m = Net2Encryption.RijndaelDecrypt(dr[StringResources.StringResources.LN_PASSWORD_FIELD].ToString());

                            // The decrypted text must be longer than six characters; the first six
                            // are dropped and only the rest is hashed, so "123456abc" hashes
                            // "abc".
                            if (m.Length > 6)
                            {
                                m = m.Substring(6);

                                // Each operator gets a new salt, and the stored value is the salt
                                // followed by the hash, the same layout as in SetUIVUserPassword.
                                salt = Net2Encryption.SHA256CreateSalt();
                                var hashedPass = Net2Encryption.SHA256CreatePasswordHash(salt, m);

                                loadedAuths = salt + hashedPass;
                                operatorId = dr[StringResources.StringResources.LN_OPERATOR_ID].ToString();
                                DataProvider.ExecuteNonQuery(string.Format(sql, loadedAuths, operatorId));
                            }
                        }

                        // Rows with auth 1 stop here whether or not they were updated, so they
                        // never reach the legacy branch.
                        continue;
                    }
                    
                    // Only rows with auth 0 reach this point.
                    if (dr[StringResources.StringResources.LN_PASSWORD_FIELD].ToString().Length > 0)
                    {
                        var encryptedMD5 = Net2Encryption.LegacyDecryptPassword(dr[StringResources.StringResources.LN_PASSWORD_FIELD].ToString());

                        // Same six-character rule as in the Rijndael branch.
                        if (encryptedMD5.Length > 6)
                        {
                            encryptedMD5 = encryptedMD5.Substring(6);

                            salt = Net2Encryption.SHA256CreateSalt();
                            var hashedPass = Net2Encryption.SHA256CreatePasswordHash(salt, encryptedMD5);

                            loadedAuths = salt + hashedPass;
                            operatorId = dr[StringResources.StringResources.LN_OPERATOR_ID].ToString();
                            DataProvider.ExecuteNonQuery(string.Format(sql, loadedAuths, operatorId));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update settings for how LED reports events to include new events
        /// </summary>
        private static void UpdateLEDStyle()
        {
            List<uint> acuIdCodes = new List<uint>();

            using (DataSet ds = DataProvider.GetDataSet(StringResources.StringResources.LN_SQL_GET_ACU_IDCODES))
            {
                // ID_CODE values are read as text and parsed as unsigned integers.
                acuIdCodes.AddRange(ds.Tables[0].Rows.Cast<DataRow>().Select(dr => Convert.ToUInt32(dr["ID_CODE"].ToString())));
            }

            // The LED data joins two fragments: the first is chosen by LEDStyle (0 gives the flash
            // fragment, any other value the alternate one), the second by HideLED (true gives the
            // alternate fragment, false the flash fragment).
            string LEDData = "";
            LEDData += (Settings.LEDStyle == 0) ? StringResources.StringResources.LN_LED_STYLE_FLASH_BOTH : StringResources.StringResources.LN_LED_STYLE_ALTERNATE_BOTH;
            LEDData += Settings.HideLED ? StringResources.StringResources.LN_LED_STYLE_ALTERNATE_BOTH : StringResources.StringResources.LN_LED_STYLE_FLASH_BOTH;

            foreach (uint acuIdCode in acuIdCodes)
            {
                // One parameterised statement is sent per control unit, carrying its id as an int
                // with Property 0, Type 9 and the LED data as NVarChar of size 100.
                SqlParameter[] dbParameters = new[]
                {
                    new SqlParameter("ACU_ID", SqlDbType.Int) { Value = (int)acuIdCode },
                    new SqlParameter("Property", SqlDbType.Int) { Value = 0 },
                    new SqlParameter("Type", SqlDbType.Int) { Value = 9 },
                    new SqlParameter("Data", SqlDbType.NVarChar, 100) { Value = LEDData }
                };
                DataProvider.ExecuteNonQuery(StringResources.StringResources.LN_SQL_UPDATE_LED_STYLE, dbParameters);
            }
        }

        /// <summary>
        /// Adds a reinstate action for all the main control units.
        /// </summary>
        private static void ReinstateDevices()
        {
            // Every main control unit id goes into a single DeviceReInstate action with startup
            // priority and DeleteCurrent set.
            List<uint> acuIdCodes = new List<uint>();

            using (DataSet ds = DataProvider.GetDataSet(StringResources.StringResources.SQL_NET2POLLINGINTERFACE_GETMAINACUS))
            {
                acuIdCodes.AddRange(ds.Tables[0].Rows.Cast<DataRow>().Select(dr => Convert.ToUInt32(dr["ID_CODE"].ToString())));
            }

            ActionsManager acMgr = new ActionsManager();
            acMgr.AddAction(new Net2Action
            {
                ActionType = ActionTypeEnum.DeviceReInstate,
                ActionPriority = ActionPriorityEnum.apStartup,
                DeleteCurrent = true,
                AcuAddr = acuIdCodes
            });
        }

        /// <summary>
        /// Runs the toggle-and-APB statement for each running device and then queues one
        /// DeviceReInstate action covering all of them; with no running devices nothing is logged,
        /// run or queued.
        /// </summary>
        private static void ResetDevicesUsingToggleAndAPB()
        {
            using (DataSet ds = DataProvider.GetDataSet(StringResources.StringResources.LN_SQL_GET_RUNNING_DEVICES))
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    _logger.Info(StringResources.StringResources.LN_B0);

                    ActionsManager acMgr = new ActionsManager();
                    List<uint> deviceCodes = new List<uint>();

                    // id_code is converted to int for the formatted statement and then cast to
                    // uint for the action's control unit list.
                    foreach (int idCode in ds.Tables[0].Rows.Cast<DataRow>().Select(dr => Convert.ToInt32(dr["id_code"])))
                    {
                        DataProvider.ExecuteNonQuery(string.Format(StringResources.StringResources.LN_SQLSETTOGGLEANDAPB, idCode));
                        deviceCodes.Add((uint)idCode);
                    }

                    // re-initialise the devices so they re-read their settings
                    acMgr.AddAction(new Net2Action
                    {
                        ActionType = ActionTypeEnum.DeviceReInstate,
                        ActionPriority = ActionPriorityEnum.apStartup,
                        DeleteCurrent = true,
                        AcuAddr = deviceCodes
                    });
                }
            }
        }

        /// <summary>
        /// Demo mode is on when either registry value is non-zero, and off only when both are zero.
        /// </summary>
        private static bool IsDemoMode()
        {
            int enableSystem = RegistryFunctions.ReadIntFromRegistry(RegistryFunctions.GetRegistryKey(StringResources.StringResources.LN_NET2_ROOT_KEY), StringResources.StringResources.LN_SETTINGFORYENABLESYSTEM);
            int enable      = RegistryFunctions.ReadIntFromRegistry(RegistryFunctions.GetRegistryKey(StringResources.StringResources.LN_NET2_ROOT_KEY), StringResources.StringResources.LN_SETTINGFORYENABLE);
            bool res        = (enableSystem != 0) || (enable != 0);

            return res;
        }
    }
}
