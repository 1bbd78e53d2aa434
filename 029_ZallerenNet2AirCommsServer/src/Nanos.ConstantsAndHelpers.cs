using System;
using System.Threading;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Members of Nanos and Nano that their callers use and the other pieces lack. The log texts
    /// are not in the source: each is its own name. The countdowns are in seconds; their values
    /// are not in the source (a lock in low power mode is given 120 and 60 by its callers).
    /// </summary>
    public sealed partial class Nanos
    {
        private const string ThreadName = "Nanos";
        private const string strSenderNullMsg = "strSenderNullMsg";
        private const string strMessageNullMsg = "strMessageNullMsg";
        private const string strNanoEventNullMsg = "strNanoEventNullMsg";
        private const string strEnumerationUnderway = "strEnumerationUnderway";
        private const string strUnknownCardNumber = "strUnknownCardNumber";
        private const string strUnknownMessageType = "strUnknownMessageType";
        private const string strGetCommsPriority = "strGetCommsPriority";
        private const string strBindFailureMessage = "strBindFailureMessage";

        private const string strQueryNanoExist = "SELECT COUNT(*) FROM Nano WHERE Serial_NO = @ACUId";
        private const string strQueryKnownCredential = "SELECT CASE WHEN EXISTS (SELECT 1 FROM CARD WHERE CardNumber = @CardNumber) THEN 1 ELSE 0 END";
        private const string strQueryKnownCredentialSN = "SELECT CASE WHEN EXISTS (SELECT 1 FROM CARD INNER JOIN SCHEDULEDEVICE ON CARD.com_id = SCHEDULEDEVICE.com_id WHERE CARD.CardNumber = @CardNumber AND SCHEDULEDEVICE.SerialNo = @SerialNumber) THEN 1 ELSE 0 END";

        /// <summary>Registry key and value of the commissioning flag.</summary>
        private const string ZALLEREN_REGISTRY_KEY = "Air";
        private const string COMMISSION_MODE = "CommissionMode";

        public const uint EasyproxNanoOnlineCountdownMaximum = 60;
        private const uint OnlineStatusCountdownMaximum = 60;
        private const uint AsleepProxOneStatusCountdownMaximum = 120;
        private const uint SEC_TO_OFFLINE_STATE = 60;

        /// <summary>
        /// Packs a date for a lock as (year - 2000) in bits 9-15, month in bits 5-8 and day in bits
        /// 0-4 (the lock's date format is not in the source).
        /// </summary>
        private static ushort ConvertDateFormat(DateTime date)
        {
            return (ushort)(((date.Year - 2000) << 9) | (date.Month << 5) | date.Day);
        }

        /// <summary>
        /// The lock reported more events than one heartbeat carried: the ones handled are deleted
        /// on the lock, so it reports the next ones.
        /// </summary>
        private void ReadMoreNanoEvents(ulong macAddress, int readMessages)
        {
            try
            {
                this[macAddress].DeleteEvents((byte)Math.Max(readMessages, 0));
            }
            catch (Exception ex)
            {
                _logger.Error("ReadMoreNanoEvents failed for " + EUI64MAC.AddressToFormattedValue(macAddress), ex);
            }
        }

        private partial class Nano
        {
            /// <summary>Older names of lock types compared with Type.</summary>
            internal static class NanoType
            {
                public const DeviceType PhoneK = DeviceType.Peripheral;
            }

            /// <summary>Reinstates this lock (after a firmware update).</summary>
            private void ReInstate()
            {
                Nanos.Instance.Reinstate(new[] { this._eui64Mac.Value });
            }
        }
    }
}
