/*
 * Unpacks a 48-byte diagnostics reply from an Easyprox unit into counters, battery readings and a
 * battery start time, and keeps the raw bytes so they can be re-encoded as Base64. SetValues is
 * the only way to fill the object; until it succeeds, the properties keep their defaults and there
 * is no raw buffer. Battery readings go through the nested BatteryStatus, which turns a raw ADC
 * count into volts and a percentage. EasyproxDiagValuesNotification carries a parsed instance
 * inside a Net2Notification.
 */
using System;
using System.Reflection;
using log4net;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.AirCommsServer {
    public class EasyproxDiagValues {
        static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the whole reply array given to SetValues, including any bytes past the 48 that are
        /// parsed.
        /// </summary>
        byte[] _RawData = null;

        #region Properties and public methods

        public uint TotalLockActuations { get; private set; }

        public uint CurrentBatteryLockActuations { get; private set; }

        public uint TotalAwakeTime { get; private set; }

        public uint CurrentBatteryAwakeTime { get; private set; }

        public BatteryStatus SampledBatteryVoltage { get; private set; }

        public BatteryStatus FirmwareAveragedBatteryVoltage { get; private set; }

        public uint TotalMisfires { get; private set; }

        public uint FirstAttemptMisfires { get; private set; }

        public uint FalseWakeups { get; private set; }

        public uint ValidAccessWakes { get; private set; }

        public uint InvalidAccessWakes { get; private set; }

        public uint ScheduledWakes { get; private set; }

        public DateTime BatteryFirstSet { get; private set; }

        /// <summary>
        /// Reads fixed offsets as little-endian values: 32-bit counters at 0–15 and 20–47, and
        /// 16-bit ADC counts at 16–17 and 18–19. For example, bytes 0x10, 0x27, 0x00, 0x00 at
        /// offset 0 give TotalLockActuations = 0x2710 = 10000. Returns true only when all fields
        /// were set. A short reply is logged and leaves every property as it was.
        /// </summary>
        public Boolean SetValues(byte[] commandResult) {
            Boolean retVal = false;
            UInt32 setTime = 0;
            // The length check covers the highest index read, 47, so indexing inside the try
            // cannot run past the array.
            if (commandResult.Length >= 48) {
                _RawData = commandResult;
                try {
                    TotalLockActuations =
                            commandResult[0] +
                            ((UInt32) commandResult[1] << 8) +
                            ((UInt32) commandResult[2] << 16) +
                            ((UInt32) commandResult[3] << 24);
                    // Bytes 44–47 are a count of seconds, turned into BatteryFirstSet below by
                    // adding them to the fixed base time.
                    setTime = commandResult[44] + ((UInt32)commandResult[45] << 8)
                            + ((UInt32)commandResult[46] << 16) + ((UInt32)commandResult[47] << 24);
                    TotalAwakeTime = commandResult[8] + ((UInt32)commandResult[9] << 8)
                            + ((UInt32)commandResult[10] << 16) + ((UInt32)commandResult[11] << 24);
                    TotalMisfires = commandResult[20] + ((UInt32)commandResult[21] << 8)
                            + ((UInt32)commandResult[22] << 16) + ((UInt32)commandResult[23] << 24);
                    CurrentBatteryAwakeTime = commandResult[12] + ((UInt32)commandResult[13] << 8)
                            + ((UInt32)commandResult[14] << 16) + ((UInt32)commandResult[15] << 24);
                    BatteryFirstSet = (new DateTime(2009, 1, 1)).AddSeconds(setTime);
                    FirmwareAveragedBatteryVoltage = new BatteryStatus() { RawADC = commandResult[18] + ((UInt32)commandResult[19] << 8) };
                    ValidAccessWakes = commandResult[32] + ((UInt32)commandResult[33] << 8)
                            + ((UInt32)commandResult[34] << 16) + ((UInt32)commandResult[35] << 24);
                    InvalidAccessWakes = commandResult[36] + ((UInt32)commandResult[37] << 8)
                            + ((UInt32)commandResult[38] << 16) + ((UInt32)commandResult[39] << 24);
                    CurrentBatteryLockActuations = commandResult[4] + ((UInt32)commandResult[5] << 8)
                            + ((UInt32)commandResult[6] << 16) + ((UInt32)commandResult[7] << 24);
                    SampledBatteryVoltage = new BatteryStatus() { RawADC = commandResult[16] + ((UInt32)commandResult[17] << 8) };
                    FirstAttemptMisfires = commandResult[24] + ((UInt32)commandResult[25] << 8)
                            + ((UInt32)commandResult[26] << 16) + ((UInt32)commandResult[27] << 24);
                    ScheduledWakes = commandResult[40] + ((UInt32)commandResult[41] << 8)
                            + ((UInt32)commandResult[42] << 16) + ((UInt32)commandResult[43] << 24);
                    FalseWakeups = commandResult[28] + ((UInt32)commandResult[29] << 8)
                            + ((UInt32)commandResult[30] << 16) + ((UInt32)commandResult[31] << 24);
                    retVal = true;
                } catch(Exception ex) {
                    _logger.Error("Exception occurred when unpacking the Diagnostic Values", ex);
                    // Properties set before the exception keep their new values while the method
                    // still returns false.
                    return retVal;
                }
            } else {
                _logger.WarnFormat("Somehow we got {0} bytes as the result of diagnostic values. Not going to process this", commandResult.Length);
            }
            return retVal;
        }

        public string ToBase64String() {
            // Encodes only the first 48 bytes, so any extra bytes in the stored reply are left
            // out.
            return Convert.ToBase64String(_RawData, 0, 48);
        }
        #endregion

        #region Internal class to handle battery conversions
        /// <summary>
        /// Created with an object initializer that sets RawADC, which fills in the derived values.
        /// </summary>
        public class BatteryStatus {
            UInt32 _RawADC;

            public UInt32 RawADC {
                get { return _RawADC; }
                // Voltage must be computed before Percentage, because the percentage is derived
                // from the new voltage.
                set {
                    _RawADC = value;
                    Voltage = ConvertRawAdcToVoltage(RawADC);
                    Percentage = ConvertVoltageToPercentage(Voltage);
                }
            }

            public double Voltage { get; private set; }

            public double Percentage { get; private set; }

            double ConvertRawAdcToVoltage(UInt32 AdcValue) {
                // The result is the raw count plus 88.27, multiplied by 0.01461. For example, a
                // count of 254 gives about 342.27 * 0.01461, which is about 5.0.
                return (((double)AdcValue) + 88.27) * 0.01461;
            }

            /// <summary>
            /// Maps 4.5 volts to 0 and 5.25 volts to 100, for example 5.0 volts gives 0.5 * 100 /
            /// 0.75, about 66.7. Results are not clamped to that range.
            /// </summary>
            double ConvertVoltageToPercentage(double Voltage) {
                return ((Voltage - 4.5) * 100 / 0.75);
            }

            public override string ToString() {
                // Shows the voltage to four decimal places, then the percentage, then the raw
                // count.
                return string.Format("{0:F4} volts ({1}%) {2}", Voltage, Percentage, RawADC);
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries a parsed EasyproxDiagValues in the public DiagnosticValues field.
    /// </summary>
    public class EasyproxDiagValuesNotification : Net2Notification {
        public EasyproxDiagValues DiagnosticValues;
    }
}
