/*
 * Keeps the telemetry sharing choice and the upload schedule in application settings through
 * DataProvider, storing each value as a BitConverter byte array. The last upload time is saved as
 * DateTime ticks and read back as a nullable date. NextUploadDate picks a time early on the first
 * day of the month after a given date, and Run tells whether such a time has been reached.
 * SetTelemetryDataShare saves the choice under a lock, refreshes the cached fields and raises
 * StateChanged.
 */
using Newtonsoft.Json;
using Zalleren.Net2.Language;
using Zalleren.Net2.Telemetry.Models;
using Zalleren.Net2.Utils;
using System;
using System.Net.Http;
using System.Reflection;
using System.Text;
using log4net;
using log4net.Repository.Hierarchy;

namespace Zalleren.Net2.Telemetry
{
    public static partial class TelemetryManager
    {
        #region Fields

        internal const string SETTING_APPLICATION_NAME = "Net2Server";
        internal const string SETTING_SETTING_NAME = "TelemetryDataShare";
        private const string SETTING_DATE_LAST_UPDATE = "TelemetryLastUpdate";
        internal const string SETTING_USER_NAME = "SYSTEM";

        /// <summary>
        /// Cached flag written by SetTelemetryDataShare; the TelemetryEnabled property reads
        /// through IsTelemetryEnabled instead of this field.
        /// </summary>
        private static bool telemetryEnabled = false;
        private static DateTime? lastUpload = null;
        /// <summary>
        /// Serializes SetTelemetryDataShare so the saves, cache updates and event of one call are
        /// not interleaved with another call.
        /// </summary>
        private static Object _lock = new object();
        public static event StateChangeEventHandler StateChanged;

        #endregion

        #region Constants

        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion


        #region Enum's

        /// <summary>
        /// Values run 1 to 12, matching DateTime.Month numbering.
        /// </summary>
        public enum UploadMonths
        {
            Jan = 1,
            Feb,
            Mar,
            Apr,
            May,
            Jun,
            Jul,
            Aug,
            Sep,
            Oct,
            Nov,
            Dec
        }

        #endregion

        #region Events

       

        #endregion

        #region Properties


        public static bool TelemetryEnabled
        {
            get { return IsTelemetryEnabled(); }
        }

        public static DateTime? LastUpload
        {
            get { return GetLastUploadDateTime(); }
        }

        #endregion

        #region Methods



        public static void OnStateChanged(TelemEventArgs e)
        {
            // Copying the delegate first means a handler removed after the null check cannot turn
            // the call into a null invocation.
            StateChangeEventHandler handler = StateChanged;
            if (handler != null)
            {
                handler(e);
            }
        }

        public static bool Run(DateTime? nextUploadTime)
        {
            // A missing schedule never triggers an upload.
            if (!nextUploadTime.HasValue)
            {
                return false;
            }

            DateTime now = DateTime.Now;

            return now >= nextUploadTime;
        }

        public static DateTime NextUploadDate(DateTime? lastUploaded)
        {
            if (!lastUploaded.HasValue)
            {
              // With no prior upload, a date eight days back is used, so the result is the first
              // of the month after that date.
              lastUploaded = DateTime.Now.AddDays(-8);
            }

            // random setting
            int hour = RandomNumber(0, 1);
            // The hour is 0 or 1 because RandomNumber treats max as inclusive; the seconds below
            // reuse this minute value.
            int min = RandomNumber(0, 59);

            int month = lastUploaded.Value.Month;
            int dayOfMonth;
            dayOfMonth = 1;
            int year = lastUploaded.Value.Year;

            // The year must be adjusted before the month is reset, since this test reads the
            // original month. Example: 15 Dec 2023 gives year 2024, then month 1, so the result is
            // 1 Jan 2024.
            year = month == 12 ? year + 1 : year;
            month = month == 12 ? 1 : month + 1;

            return new DateTime(year, month, dayOfMonth, hour, min, min);
        }


        private static DateTime? GetLastUploadDateTime()
        {
            // load last upload time 
           DateTime? lastUploadDate = null;
           var storedTicks = DataProvider.GetApplicationSetting(SETTING_APPLICATION_NAME, SETTING_USER_NAME, SETTING_DATE_LAST_UPDATE);

            // The result is null when the setting was never stored; otherwise its first eight
            // bytes hold the ticks written by StoreLastUploadDate.
            if (storedTicks != null)
            {
                Int64 timeStamp = BitConverter.ToInt64(storedTicks, 0);
                lastUploadDate = new DateTime(timeStamp);
            }

            return lastUploadDate;

        }

        public static void StoreLastUploadDate(DateTime date)
        {

            logger.Info("Storing Network.Telemetry.LastUploadDate Date");    

            // save to database
            DataProvider.SaveApplicationSetting(SETTING_APPLICATION_NAME, SETTING_USER_NAME, SETTING_DATE_LAST_UPDATE, BitConverter.GetBytes(date.Ticks));

        }

        public static bool SetTelemetryDataShare(bool state, int operatorId)
        {
            bool ret = true;
            try
            {
                lock (_lock)
                {
                    // save to database
                    DataProvider.SaveApplicationSetting(SETTING_APPLICATION_NAME, SETTING_USER_NAME, SETTING_SETTING_NAME, BitConverter.GetBytes(state));
                    // The operator id is saved with the setting and user name arguments in swapped
                    // positions, which gives it a separate key from the state.
                    DataProvider.SaveApplicationSetting(SETTING_APPLICATION_NAME, SETTING_SETTING_NAME, SETTING_USER_NAME, BitConverter.GetBytes(operatorId));
                    // cache the state
                    telemetryEnabled = state;

                    // recalcuate the time to upload
                    NextUploadDate(lastUpload);

                    // Handlers run while _lock is held.
                    OnStateChanged(new TelemEventArgs(telemetryEnabled));

                    // cache date of last upload
                    lastUpload = GetLastUploadDateTime();
                }
            }
            catch (Exception)
            {
                // Any failure is logged with the requested state and reported as false; saves that
                // already succeeded are not undone.
                logger.ErrorFormat("Setting Telem State {0}", state);
                ret = false;
            }


            return ret;
        }

        public static bool Internal
        {
            get
            {
                bool ret = false;
                try
                {
                    // A throwing domain lookup leaves the result false.
                    ret = Environment.UserDomainName == "EXAMPLE BUILD DOMAIN";
                }
                catch (Exception)
                {

                }

                return ret;


            }
        }
        private static int RandomNumber(int min, int max)
        {
            // Each call seeds a new Random from a GUID hash so calls in quick succession do not
            // share a time-based seed; max + 1 is needed because Next excludes its upper bound.
            Random random = new Random(Guid.NewGuid().GetHashCode());
            return random.Next(min, max + 1);
        }
        #endregion

    }
}
