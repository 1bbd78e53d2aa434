/*
 * Maps each operator rights level to a fixed set of local API methods and answers whether a given
 * method is allowed at that level. Each static list is built once and read by IsPermitted, which
 * picks a list with a switch on the rights value and then checks membership. Full rights bypass
 * the lists and allow everything, while any rights value without a case is refused. The lists are
 * not cumulative: a level gets only what its own list names, so a supervisor, for example, is not
 * granted GetEvents here.
 */
using System.Collections.Generic;
using System.Linq;
using Zalleren.APIData.Net2;

namespace Zalleren.Net2.LocalWebApi.Auth
{
    public static class OperatorPermissions
    {
        /// <summary>
        /// Timesheet-only operators may clock in and out and log in or out, nothing else.
        /// </summary>
        private static readonly IEnumerable<Net2LocalApiMethods> TimesheetOnlyMethods = new List<Net2LocalApiMethods>
        {
            Net2LocalApiMethods.PostClockIn,
            Net2LocalApiMethods.PostClockOut,
            Net2LocalApiMethods.GetLogout,
            Net2LocalApiMethods.GetLogin
        };

        /// <summary>
        /// GetEvents is also in the read-only list, so operators at either level can read events.
        /// </summary>
        private static readonly IEnumerable<Net2LocalApiMethods> EventsOnlyMethods = new List<Net2LocalApiMethods>
        {
            Net2LocalApiMethods.GetEvents
        };

        /// <summary>
        /// Read-only access covers events, photos and principal and credential details, all of them
        /// reads.
        /// </summary>
        private static readonly IEnumerable<Net2LocalApiMethods> StandardReadOnlyMethods = new List<Net2LocalApiMethods>
        {
            Net2LocalApiMethods.GetEvents,
            Net2LocalApiMethods.GetPhoto,
            Net2LocalApiMethods.GetPrincipalDetails,
            Net2LocalApiMethods.GetCredentialDetails
        };

        /// <summary>
        /// Token administrators get GetTokenRawData and ConnectingSignan, while the system engineer
        /// list holds PutConnectingSignan instead.
        /// </summary>
        private static readonly IEnumerable<Net2LocalApiMethods> TokenAdministratorMethods = new List<Net2LocalApiMethods>
        {
            Net2LocalApiMethods.GetTokenRawData,
            Net2LocalApiMethods.ConnectingSignan
        };

        /// <summary>
        /// Timesheet administrators manage clock adjustment reasons and dialogues but get no
        /// clock-in, clock-out or timesheet methods from this list.
        /// </summary>
        private static readonly IEnumerable<Net2LocalApiMethods> TimesheetAdministratorMethods = new List<Net2LocalApiMethods>
        {
            Net2LocalApiMethods.GetClockAdjustmentReasons,
            Net2LocalApiMethods.PostClockAdjustmentReason,
            Net2LocalApiMethods.DeleteClockAdjustmentReason,
            Net2LocalApiMethods.PostClockAdjustmentDialogue,
            Net2LocalApiMethods.DeleteClockAdjustmentDialogue,
            Net2LocalApiMethods.GetClockAdjustmentDialogues
        };

        private static readonly IEnumerable<Net2LocalApiMethods> SupervisorMethods = new List<Net2LocalApiMethods>
        {
            Net2LocalApiMethods.GetTimesheet,
            Net2LocalApiMethods.PutTimesheet,
            Net2LocalApiMethods.GetTimesheetStatuses
        };
        /// <summary>
        /// System engineers can read and change principals, credentials, access groups, photos and
        /// points, but get no events, timesheet or token methods.
        /// </summary>
        private static readonly IEnumerable<Net2LocalApiMethods> SystemEngineerMethods = new List<Net2LocalApiMethods>
        {
            Net2LocalApiMethods.GetPrincipalDetails,
            Net2LocalApiMethods.PutPrincipalDetails,
            Net2LocalApiMethods.PostPrincipalDetails,
            Net2LocalApiMethods.DeletePrincipalDetails,
            Net2LocalApiMethods.GetAccessGroup,
            Net2LocalApiMethods.PostAccessGroup,
            Net2LocalApiMethods.DeleteAccessGroup,
            Net2LocalApiMethods.GetCredentialDetails,
            Net2LocalApiMethods.PutCredentialDetails,
            Net2LocalApiMethods.GetCredentialFormats,
            Net2LocalApiMethods.PutOperatePoint,
            Net2LocalApiMethods.PostPhoto,
            Net2LocalApiMethods.DeletePhoto,
            Net2LocalApiMethods.GetCredentialDirectionRestriction,
            Net2LocalApiMethods.PutCredentialDirectionRestriction,
            Net2LocalApiMethods.DeleteCredentialDirectionRestriction,
            Net2LocalApiMethods.GetCredentialRestrictions,
            Net2LocalApiMethods.PostCredentialRestrictions,
            Net2LocalApiMethods.DeleteCredentialRestrictions,
            Net2LocalApiMethods.PutCredentialReset,
            Net2LocalApiMethods.GetCredentialFob,
            Net2LocalApiMethods.PutCredentialFob,
            Net2LocalApiMethods.PutReleaseRequest,
            Net2LocalApiMethods.PutVisitorSignInOut,
            Net2LocalApiMethods.PutVisitorAssign,
            Net2LocalApiMethods.PutConnectingSignan

        };
        /// <summary>
        /// For example, (OperatorRightsSupervisor, PutTimesheet) returns true, while
        /// (OperatorRightsSupervisor, GetEvents) returns false.
        /// </summary>
        public static bool IsPermitted(OperatorRights operatorRights, Net2LocalApiMethods method)
        {
            switch (operatorRights)
            {
                case OperatorRights.OperatorRightsTimesheetsOnly:
                    return TimesheetOnlyMethods.Contains(method);
                case OperatorRights.OperatorRightsEventsOnly:
                    return EventsOnlyMethods.Contains(method);
                case OperatorRights.OperatorRightsReadOnly:
                    return StandardReadOnlyMethods.Contains(method);
                case OperatorRights.OperatorRightsTokenAdministrator:
                    return TokenAdministratorMethods.Contains(method);
                case OperatorRights.OperatorRightsTimesheetAdministrator:
                    return TimesheetAdministratorMethods.Contains(method);
                case OperatorRights.OperatorRightsSupervisor:
                    return SupervisorMethods.Contains(method);
                case OperatorRights.OperatorRightsSystemEngineer:
                    return SystemEngineerMethods.Contains(method);
                // Full rights skip the list lookups, so any method is allowed, including ones that
                // appear in no list.
                case OperatorRights.OperatorRightsFullRights:
                    return true;
                // Any rights value without its own case is denied.
                default:
                    return false;
            }
        }
    }
}
