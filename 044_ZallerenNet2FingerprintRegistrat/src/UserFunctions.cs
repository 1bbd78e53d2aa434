using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.FingerprintRegistration
{
    /// <summary>
    /// The user and fingerprint-template lookups of the enrolment dialog, on the Net2 database that
    /// DataProvider.ConnectionString names. A template is identified by its TELBENOR id (the reader
    /// slot), as the reader service stores and deletes it.
    /// </summary>
    internal static class UserFunctions
    {
        /// <summary>
        /// First name and surname of the user, or an empty string when the user is not found.
        /// </summary>
        internal static string GetUserName(int userId)
        {
            var ds = DataProvider.GetDataSet(
                "SELECT FirstName, Surname FROM Users WHERE UserID = @UserID",
                new SqlParameter("@UserID", SqlDbType.Int) { Value = userId });
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return string.Empty;
            }
            var row = ds.Tables[0].Rows[0];
            return string.Join(" ", new[] { Convert.ToString(row["FirstName"]), Convert.ToString(row["Surname"]) }
                .Where(s => !string.IsNullOrEmpty(s)));
        }

        /// <summary>
        /// The TELBENOR ids of the user's stored templates.
        /// </summary>
        internal static IEnumerable<int> GetTemplateSetForUser(int userId)
        {
            var ds = DataProvider.GetDataSet(
                "SELECT TelbenorId FROM TelbenorFingerprintTemplate WHERE UserId = @UserId",
                new SqlParameter("@UserId", SqlDbType.Int) { Value = userId });
            if (ds == null || ds.Tables.Count == 0)
            {
                return new List<int>();
            }
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["TelbenorId"])).ToList();
        }

        internal static bool UserHasExistingFingerprints(int userId)
        {
            return GetTemplateSetForUser(userId).Any();
        }

        /// <summary>
        /// Deletes one of the user's templates by its TELBENOR id, through the procedure the reader
        /// service uses.
        /// </summary>
        internal static void RemoveFingerprint(int userId, int telbenorId)
        {
            DataProvider.ExecuteNonQuery(
                "exec dbo.AccessControl_DTelbenorFingerprintTemplate_ByTelbenorId @TelbenorId = @TelbenorId",
                new SqlParameter("@TelbenorId", SqlDbType.Int) { Value = telbenorId });
        }
    }
}
