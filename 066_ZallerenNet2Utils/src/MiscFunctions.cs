using System;
using System.Data;
using System.Data.SqlClient;

namespace Zalleren.Net2.Utils
{
    public static class MiscFunctions
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Controllers whose firmware is being updated: every download mode is above NORMAL_MODE (0).
        /// </summary>
        private const string UpdatesInProgressSql = "SELECT COUNT(*) FROM [dbo].[ACU] WHERE [FirmwareUpdateMode] > 0";

        /// <summary>
        /// How many controllers may update their firmware at once: "Batch_Size" of the
        /// FirmwareConfiguration key, at least 1.
        /// </summary>
        private static int UpdateBatchSize
        {
            get
            {
                int batchSize = RegistryFunctions.ReadIntFromRegistry(RegistryFunctions.GetRegistryKey("FirmwareConfiguration"), "Batch_Size");
                return batchSize < 1 ? 1 : batchSize;
            }
        }

        /// <summary>
        /// True when as many controllers as the batch allows are updating their firmware.
        /// </summary>
        public static bool IsUpdateBatchSizeReached()
        {
            return DataProvider.ExecuteScalar(UpdatesInProgressSql, 0) >= UpdateBatchSize;
        }

        /// <summary>
        /// True when the current batch of firmware updates has finished.
        /// </summary>
        public static bool IsUpdateBatchClearing()
        {
            return DataProvider.ExecuteScalar(UpdatesInProgressSql, 0) == 0;
        }

        /// <summary>
        /// True when date is in the holiday table.
        /// </summary>
        public static bool IsPublicHoliday(DateTime date)
        {
            return DataProvider.ExecuteScalar("SELECT COUNT(*) FROM THolidays WHERE HolidayDate = @HolidayDate",
                new SqlParameter("@HolidayDate", SqlDbType.DateTime) { Value = date.Date }) > 0;
        }

        /// <summary>
        /// Run by the server service after it stops. What it brings in line is not in the source, so
        /// it only records that it ran.
        /// </summary>
        public static void SynchroniseAutoStartUp()
        {
            _logger.Info("SynchroniseAutoStartUp: nothing to synchronise");
        }
    }
}
