/*
 * Gives names to integer device result codes, with zero for success and a distinct negative value
 * for each failure.
 */
namespace Zalleren.Net2.TelbenorReaderInterfaces
{
    public enum TelbenorDeviceErrorCode
    {
        Success = 0,
        Fail = -1,
        NotPressed = -2,
        CapTimeout = -3,
        Identify = -4,
        Verify = -5,
        Index = -6,
        NthErr = -7,
        BadFinger = -8,
        Merge = -9,
        Doubled = -10,
        EnrolledPos = -11,
        NotEnrolledPos = -12,
        DevErr = -13,
        /// <summary>
        /// Spoof leaves a gap after -13, so the codes are not contiguous.
        /// </summary>
        Spoof = -20
    }
}
