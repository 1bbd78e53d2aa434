using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Core
{
    /// <summary>
    /// The two validation steps of the user import (ImportValidateUserData, ImportGetBatchResults),
    /// not in the source. Like the other import steps they run a stored procedure on the batch; the
    /// procedures' names are not in the source and follow the usp_OEM_Import_ names of the others.
    /// </summary>
    public static partial class UserManager
    {
        /// <summary>
        /// False when users of the batch hold tokens (badges) possibly associated with a different
        /// user: the procedure returns how many such users there are.
        /// </summary>
        private static bool ImportValidateNumberOfTokens()
        {
            return DataProvider.ExecuteScalar("usp_OEM_Import_ValidateNumberOfTokens", 0) == 0;
        }

        /// <summary>
        /// Marks the batch's users whose details are invalid (the flags ImportGetBatchResults reads);
        /// a failure surfaces as an exception.
        /// </summary>
        private static bool ImportValidateUserDetails()
        {
            DataProvider.ExecuteNonQuery("usp_OEM_Import_ValidateUserDetails");
            return true;
        }
    }
}
