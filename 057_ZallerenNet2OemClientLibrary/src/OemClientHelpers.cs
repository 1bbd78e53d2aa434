using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// Codes a caller passes in place of a real id.
    /// </summary>
    public static class ExceptionCodes
    {
        /// <summary>
        /// Passed as the user id to ViewAccessLevels by the timesheet client; it is sent as user 0.
        /// </summary>
        public const int TimesheetExceptionCode = -1;
    }

    /// <summary>
    /// The actions ActivateIoBoardRelays sends for a relay, as values of its RelaySetting: Off
    /// (closed, nothing sent), Toggle (open) and TimeBased (open for RelayOpenDuration).
    /// </summary>
    public static class IoBoardRelaySettingOptions
    {
        public const IoBoardRelaySetting.IoBoardSettingStates Off = IoBoardRelaySetting.IoBoardSettingStates.IoBoardRelayClosed;
        public const IoBoardRelaySetting.IoBoardSettingStates Toggle = IoBoardRelaySetting.IoBoardSettingStates.IoBoardRelayOpen;
        public const IoBoardRelaySetting.IoBoardSettingStates TimeBased = (IoBoardRelaySetting.IoBoardSettingStates)2;
    }

    public partial class OemClient
    {
        // Sort directions ViewEvents accepts (compared in lower case).
        private const string SortDirectionAscending = "asc";
        private const string SortDirectionDescending = "desc";

        // Texts of the library's resources; the resource table is not in the source.
        private static readonly string AppsApplicationNameIsRequired = ResourceString.GetCultureString("AppsApplicationNameIsRequired");
        private static readonly string AppsApplicationNameCannotbeBlank = ResourceString.GetCultureString("AppsApplicationNameCannotbeBlank");
        private static readonly string AppsApplicationNameCannotBeMoreThanFiftyCharacters = ResourceString.GetCultureString("AppsApplicationNameCannotBeMoreThanFiftyCharacters");

        /// <summary>
        /// Rejects a caller's where clause that could end the statement or hide the rest of it
        /// (a ';', a "--" or "/*" comment); null and empty clauses pass.
        /// </summary>
        private bool ValidateSqlInjection(string sqlClause)
        {
            if (string.IsNullOrEmpty(sqlClause))
            {
                return true;
            }

            if (sqlClause.IndexOf(';') >= 0 || sqlClause.Contains("--") || sqlClause.Contains("/*"))
            {
                LastErrorMessage = string.Format(CultureInfo.InvariantCulture, "Warning: the where clause '{0}' is not allowed", sqlClause);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the values given for a temporary access request: each id must be positive, a list
        /// of users must hold at least one, the access level may not be negative, an expiry must lie
        /// in the future and a duration must be positive. On failure LastErrorMessage says why.
        /// </summary>
        private bool ValidateTemporaryAccessParams(int? userId = null, List<int> userIds = null, int? departmentId = null, int? accessLevelId = null, DateTime? expiryDateTime = null, TimeSpan? duration = null)
        {
            if (userId.HasValue && userId.Value <= 0)
            {
                LastErrorMessage = string.Format(CultureInfo.InvariantCulture, "Invalid user id {0}", userId.Value);
                return false;
            }

            if (userIds != null && (userIds.Count == 0 || userIds.Exists(id => id <= 0)))
            {
                LastErrorMessage = "The list of users is empty or holds an invalid user id";
                return false;
            }

            if (departmentId.HasValue && departmentId.Value <= 0)
            {
                LastErrorMessage = string.Format(CultureInfo.InvariantCulture, "Invalid department id {0}", departmentId.Value);
                return false;
            }

            if (accessLevelId.HasValue && accessLevelId.Value < 0)
            {
                LastErrorMessage = string.Format(CultureInfo.InvariantCulture, "Invalid access level id {0}", accessLevelId.Value);
                return false;
            }

            if (expiryDateTime.HasValue && expiryDateTime.Value <= DateTime.Now)
            {
                LastErrorMessage = "The expiry time must be in the future";
                return false;
            }

            if (duration.HasValue && duration.Value <= TimeSpan.Zero)
            {
                LastErrorMessage = "The duration must be positive";
                return false;
            }

            return true;
        }
    }
}
