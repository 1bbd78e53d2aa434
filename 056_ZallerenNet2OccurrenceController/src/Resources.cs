namespace Zalleren.Net2.OccurrenceController
{
    /// <summary>
    /// Resource strings of the part (its .resx is not in the source): each returns its own name.
    /// </summary>
    public static class Resources
    {
        public static string COCE_ERROR_PROCESS_BANK_HOLS => "COCE_ERROR_PROCESS_BANK_HOLS";
        public static string COCE_ERROR_UNABLE_TO_PUSH_BANK_HOLS_REQ_LOCK_FAILED => "COCE_ERROR_UNABLE_TO_PUSH_BANK_HOLS_REQ_LOCK_FAILED";
        public static string COCE_ERROR_UPDATE_TIME => "COCE_ERROR_UPDATE_TIME";
    }
}
