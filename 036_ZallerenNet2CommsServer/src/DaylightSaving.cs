using System;
using log4net;
using System.Reflection;
using System.Text;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Class to handle keeping the NET2 server up to date with changes to the daylight saving
    /// </summary>
    public class DaylightSaving
    {
        /// <summary>
        /// log4net logger
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The 2000 datetime used as a base to calculate seconds since
        /// </summary>
        private readonly DateTime _baseDate;
        /// <summary>
        /// Indicates if the instance has changed
        /// </summary>
        public bool HasChanged { get; private set; }
        /// <summary>
        /// object to manage the duet times
        /// </summary>
        private class DaylightTimes
        {
            /// <summary>
            /// Time object
            /// </summary>
            internal DateTime Time;
            /// <summary>
            /// seconds since 2000
            /// </summary>
            internal long Seconds;
            /// <summary>
            /// Previous value (used to store this across restarts)
            /// </summary>
            internal long PreviousValue;
            /// <summary>
            /// Array of bytes 
            /// </summary>
            internal byte[] ByteArray = new byte[7];
        }
        /// <summary>
        /// Daylight intervals value
        /// </summary>
        public readonly byte[] DaylightSavingIntervals;


        /// <summary>
        /// Object to manage the forward times
        /// </summary>
        private readonly DaylightTimes _forwardDate = new DaylightTimes();
        /// <summary>
        /// Object to manage the backward times
        /// </summary>
        private readonly DaylightTimes _backwardDate = new DaylightTimes();
        /// <summary>
        /// constructor
        /// </summary>
        public DaylightSaving()
        {
            // Local change times are subtracted from this date, so all second counts are measured
            // in local wall-clock time from midnight on 1 January 2000.
            _baseDate = new DateTime(2000, 1, 1, 0, 0, 0);

            _logger.Info("Loading daylight saving settings");
            // The stored value is "forwardSeconds;backwardSeconds", as written by UpdateRegistry.
            // A value without a ';' or with non-numeric parts throws here, and the constructor
            // does not catch it.
            string regValue = ReadFromRegistry();
            if (regValue != null)
            {
                var readings = regValue.Split(Convert.ToChar(";"));
                _forwardDate.PreviousValue = long.Parse(readings[0]);
                _backwardDate.PreviousValue = long.Parse(readings[1]);
            }

            // This may be null if calculating the change times threw. If both computed times equal
            // the stored ones, it is 14 zero bytes, because the byte arrays are only filled in
            // when a value differs.
            DaylightSavingIntervals = GetDaylightSavingDetails();
        }

        /// <summary>
        /// Loop through the DaylightSavingIntervals array converting it into a string for logging
        /// </summary>
        public string DaylightSavingString()
        {
            // The byte values are appended as decimal with no separator. For example, bytes 0, 1
            // and 226 give "01226".
            if (DaylightSavingIntervals.Length <= 0)
                return string.Empty;

            try
            {
                var sb = new StringBuilder();

                for (var i = 0; i < DaylightSavingIntervals.Length; i += 1)
                {
                    var intervalByte = DaylightSavingIntervals[i];
                    sb.Append(intervalByte.ToString("0"));
                }

                return sb.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public DaylightSaving(out long forwardTime, out long backwardTime)
        {
            // create new DaylightTimes objects
            _forwardDate = new DaylightTimes();
            // These are also created by the field initialisers. They are created again here before
            // anything reads them.
            _backwardDate = new DaylightTimes();

            _baseDate = new DateTime(2000, 1, 1, 0, 0, 0);

            _logger.Info("Loading daylight saving settings");
            var regValue = ReadFromRegistry();

            if (regValue != null)
            {
                var readings = regValue.Split(Convert.ToChar(";"));
                _forwardDate.PreviousValue = long.Parse(readings[0]);
                _backwardDate.PreviousValue = long.Parse(readings[1]);
            }
            DaylightSavingIntervals = GetDaylightSavingDetails();

            // The out values are the freshly calculated seconds, not the values read from the
            // registry. This holds even when HasChanged stays false.
            backwardTime = _backwardDate.Seconds;
            forwardTime = _forwardDate.Seconds;
        }
        /// <summary>
        /// Communicate daylight savings date times to the n2 sender, so that the n2 client can update accordingly 
        /// </summary>
        /// <returns>dates offset values</returns>
        private byte[] GetDaylightSavingDetails()
        {
            // The message is the forward block followed by the backward block. Each block is 7
            // bytes, for 14 bytes in total.
            byte[] returnValue;
            _logger.Info("Getting daylight saving changes");

            try
            {
                // get next two dates and times for daylight saving 
                GetNextDaylightSavingTimes();

                // create array the correct size
                var message = new byte[_forwardDate.ByteArray.Length + _backwardDate.ByteArray.Length];

                // copy forward date array to start of message array
                Buffer.BlockCopy(_forwardDate.ByteArray, 0, message, 0, _forwardDate.ByteArray.Length);

                // copy backward date array to end of message array
                Buffer.BlockCopy(_backwardDate.ByteArray, 0, message, _forwardDate.ByteArray.Length, _backwardDate.ByteArray.Length);

                // return complete message array
                returnValue = message;
            }
            catch (Exception e)
            {
                _logger.ErrorFormat("Exception caught:  {0}", e.Message);
                returnValue = null;
            }

            return returnValue;
        }

        /// <summary>
        /// Get the next two daylight saving changeovers.
        /// </summary>
        private void GetNextDaylightSavingTimes()
        {
            // This picks the next forward change and the next backward change, each from this year
            // or next year. It compares each seconds value with the stored one to decide whether
            // the hardware needs an update.
            _logger.Info("Calculating next daylight savings changes");

            // get current date
            var now = DateTime.Now;

            // Get Daylight Changeover times for this year.
            var daylightChangesThis = TimeZone.CurrentTimeZone.GetDaylightChanges(DateTime.Today.Year);
            // Get Daylight Changeover times for the year after this one.
            var daylightChangesNext = TimeZone.CurrentTimeZone.GetDaylightChanges(DateTime.Today.Year + 1);

            // check if we are now past this year's next change time
            if (daylightChangesThis.Start > now) // no we aren't
            {
                // Before this year's forward change, both changes come from this year.
                _forwardDate.Time = daylightChangesThis.Start;
                _backwardDate.Time = daylightChangesThis.End;
            }
            else //yes, we are past this year's change
            {
                // we are past this year's backwards change
                if (daylightChangesThis.End <= now)
                {
                    // get next year details
                    _forwardDate.Time = daylightChangesNext.Start;
                    // After this year's backward change, both changes come from next year.
                    _backwardDate.Time = daylightChangesNext.End;
                }
                else  // we are between this year's forward and backwards change
                {
                    // get the forward time from next year and the back time from this year
                    _forwardDate.Time = daylightChangesNext.Start;
                    // During daylight saving, the backward change is still this year, but this
                    // year's forward change has passed.
                    _backwardDate.Time = daylightChangesThis.End;
                }
            }

            // convert into seconds
            var durationFirst = _forwardDate.Time - _baseDate;
            // The cast truncates any fractional second.
            var seconds = (long)durationFirst.TotalSeconds;
            var duration = _backwardDate.Time - _baseDate;
            // convert into seconds
            var spanSecondsSinceBaseFirst = (long)duration.TotalSeconds;
            // store the results
            _backwardDate.Seconds = spanSecondsSinceBaseFirst;
            _forwardDate.Seconds = seconds;

            // If the forward time changes, both arrays are rebuilt, and the backward time is not
            // compared. Only when the forward time matches is the backward time checked.
            if (_forwardDate.Seconds != _forwardDate.PreviousValue)
            {
                _forwardDate.PreviousValue = _forwardDate.Seconds;
                _backwardDate.ByteArray = GetByteArray(_backwardDate.Seconds);
                _forwardDate.ByteArray = GetByteArray(_forwardDate.Seconds);

                HasChanged = true;
            }
            else if (_backwardDate.Seconds != _backwardDate.PreviousValue)
            {
                _backwardDate.PreviousValue = _backwardDate.Seconds;
                _backwardDate.ByteArray = GetByteArray(_backwardDate.Seconds);
                _forwardDate.ByteArray = GetByteArray(_forwardDate.Seconds);

                HasChanged = true;
            }
        }

        /// <summary>
        /// Read from the registry and return the forward values
        /// </summary>
        /// <returns></returns>
        private string ReadFromRegistry()
        {
            // This returns null when the key or the value is absent. The constructor then keeps
            // both previous values at 0, so any real change time counts as changed.
            _logger.Info("Reading Daylight Saving from registry");
            var regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey("SOFTWARE\\Zalleren\\Net2\\Comms"));
            if (regKey == null)
                return null;

            if (regKey.GetValue("ForwardTime") == null)
                return null;

            return (string)regKey.GetValue("ForwardTime");
        }

        /// <summary>
        /// Write the forward daylight saving times to the registry, in case the board goes into comms fail.
        /// </summary>
        public void UpdateRegistry()
        {

            _logger.Info("Updating the registry with new net2 daylight changeover times");
            // The same "forward;backward" format is parsed back by the constructors.
            var valueString = _forwardDate.Seconds + ";" + _backwardDate.Seconds;

            RegistryFunctions.WriteStringToRegistry(Microsoft.Win32.Registry.LocalMachine, RegistryFunctions.GetRegistryKey("SOFTWARE\\Zalleren\\Net2\\Comms"), "ForwardTime", valueString);
        }

        /// <summary>
        /// Turn seconds since epoch into a byte array 
        /// </summary>
        /// <param name="seconds">seconds since 2000 to 2100</param>
        /// <returns>seconds in byte array format</returns>
        private static byte[] GetByteArray(long seconds)
        {
            // Only the first 5 of the 7 bytes are set, as a big-endian 40-bit count, and the last
            // 2 bytes stay zero. For example, 2001-01-01 00:00 is 31,622,400 seconds, which is
            // 0x01E28500, giving 00 01 E2 85 00 0 0.
            var returnValue = new byte[7];

            // shift 32 bits, get the last 8 bits 
            returnValue[0] = (byte)((seconds / (long)Math.Pow(2, 32)) % (long)Math.Pow(2, 8));
            // shift 24 bits, get the last 8 bits 
            returnValue[1] = (byte)((seconds / (long)Math.Pow(2, 24)) % (long)Math.Pow(2, 8));
            // shift 16 bits, get the last 8 bits 
            returnValue[2] = (byte)((seconds / (long)Math.Pow(2, 16)) % (long)Math.Pow(2, 8));
            // shift 8 bits, get the last 8 bits 
            returnValue[3] = (byte)((seconds / (long)Math.Pow(2, 8)) % (long)Math.Pow(2, 8));
            // get the last 8 bits  
            returnValue[4] = (byte)(seconds % (long)Math.Pow(2, 8));

            // Values of 2^40 seconds or more lose their high bits to the % 256 on byte 0.
            return returnValue;
        }
    }
}
