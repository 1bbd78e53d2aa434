// The Air reinstate messages' text is not in the source (the .resx is missing): each member
// returns its resource name.
namespace Zalleren.Net2.Utils.Resources
{
    public static class ARStrings
    {
        public static string AbortAccessLevelSetFromDifferentThreadMessage => "AbortAccessLevelSetFromDifferentThreadMessage";
        public static string AccessLevelIdDebugMessage => "AccessLevelIdDebugMessage";
        public static string AccessLevelReinstateError => "AccessLevelReinstateError";
        public static string AccessLevelsReadFail => "AccessLevelsReadFail";
        public static string AnError => "AnError";
        public static string AttemtedReinstateOfMissingNanoMessage => "AttemtedReinstateOfMissingNanoMessage";
        public static string AttemtedReinstateOfOfflineNanoMessage => "AttemtedReinstateOfOfflineNanoMessage";
        public static string DataResetReinstateDiagMessage => "DataResetReinstateDiagMessage";
        public static string DataResetReinstateError => "DataResetReinstateError";
        public static string DataResetReinstateSuccessMessage => "DataResetReinstateSuccessMessage";
        public static string ErrorDecrementingTtlCounter_Items => "ErrorDecrementingTtlCounter_Items";
        public static string ErrorListingAccessLevels => "ErrorListingAccessLevels";
        public static string ErrorListingTimeSlots => "ErrorListingTimeSlots";
        public static string ErrorRequestingReinstateNanos_Items => "ErrorRequestingReinstateNanos_Items";
        public static string FailedToClearProcessingLockReinstate => "FailedToClearProcessingLockReinstate";
        public static string FirmwareImageCheck => "FirmwareImageCheck";
        public static string FirmwareImageFail => "FirmwareImageFail";
        public static string FirmwareImageLoadFail => "FirmwareImageLoadFail";
        public static string FirmwareImageSuccess => "FirmwareImageSuccess";
        public static string FirmwareVersionMismatch => "FirmwareVersionMismatch";
        public static string KeepEasyProxNanoAwakeAt => "KeepEasyProxNanoAwakeAt";
        public static string NanoUserDeleteFail => "NanoUserDeleteFail";
        public static string NanoUserListReadFail => "NanoUserListReadFail";
        public static string NanoUserListReadFailRetry => "NanoUserListReadFailRetry";
        public static string NanoUserPopulateFail => "NanoUserPopulateFail";
        public static string PublicHolidayReinstateError => "PublicHolidayReinstateError";
        public static string ReadingNanoAccessLevels => "ReadingNanoAccessLevels";
        public static string TimeSlotReinstateError => "TimeSlotReinstateError";
        public static string UserReinstateError => "UserReinstateError";
    }
}
