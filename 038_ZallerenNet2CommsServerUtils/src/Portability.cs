namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// Limits shared by the controller event model.
    /// </summary>
    public static class Portability
    {
        /// <summary>
        /// Card numbers have at most eight decimal digits.
        /// </summary>
        public const uint MAX_CARD_NUMBER = 99999999;

        /// <summary>
        /// Weight of the first of the five event time bytes (256 to the fourth power).
        /// </summary>
        public const long EVENT_TIME_HIGH_BYTE_MULTIPLIER = 4294967296L;
    }
}
