/*
 * Holds SQL for reading lockdown state and the names of the routines that change it.
 * GetLockdownStatus returns one row per LockdownZoneStatus zone the operator may see, joined to
 * that zone's latest qualifying ActivationHistory row. GetLockdownSummary lists qualifying history
 * rows with no zone or operator filter. Both use the same qualification rule on ActivationTypeID,
 * so editing it in one query without the other makes their results disagree.
 */
namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    /// <summary>
    /// A history row qualifies when its ActivationTypeID is 23 or 24, or when it is 29 or 30 and no
    /// row of the same authority, of type ID / 2 or ID * 2 - 1, began earlier and had not ended by
    /// its activation time. Integer division forms these pairs: for 29 the checked types are 14 and
    /// 57, for 30 they are 15 and 59.
    /// </summary>
    public static class Lockdown
    {
        /// <summary>
        /// IsLockdown is 1 when the status row names an ActivationActivityID. The history join
        /// picks the newest qualifying row by TimeActivation, with a higher ActivationHistoryID
        /// winning ties, and leaves the history columns NULL when none qualifies.
        /// LockdownCountResult compares LockdownCount with the distinct zones that visible areas
        /// use for lockdown activation or deactivation: with 3 such zones, 3 gives 'Normal', 0
        /// gives 'Empty', 2 gives 'Custom'. When that zone count is 0, a LockdownCount of 0 matches
        /// the first branch and reads 'Normal'.
        /// </summary>
        public static readonly string GetLockdownStatus = 
            "SELECT z.ZoneID, " +
            "z.Description, " +
            "CASE WHEN lzs.ActivationActivityID IS NULL " +
            "THEN 0 ELSE 1 END AS IsLockdown, " +
            "ah.ActivationAuthorityID AS " +
            "            ActivationActivityID, " +
            "CASE WHEN ah.ActivationManual = 1 " +
            "     THEN 1 ELSE 0 END AS ActivatedManually, " +
            "ah.ActivateAuthorityName, " +
            "ah.TimeActivated, " +
            "ah.TimeDeactivated, " +
            "CASE WHEN LockdownCount = " +
            "           (SELECT COUNT(DISTINCT u.zoneid) AS Count " +
            "            FROM (SELECT z.zoneid " +
            "            FROM Zones z " +
            "            JOIN Areas a ON a.LockdownActivationZoneID = z.ZoneID " +
            "            WHERE(@IsAdmin = 1) OR z.AreaID IN " +
            "                (SELECT AreaID FROM TVPCurrentOperatorGroupAreas) " +
            "            UNION ALL " +
            "            SELECT z.zoneid " +
            "            FROM Zones z " +
            "            JOIN Areas a ON a.LockdownDeactivationZoneID = z.ZoneID " +
            "            WHERE (@IsAdmin = 1) OR z.AreaID IN " +
            "                (SELECT AreaID FROM TVPCurrentOperatorGroupAreas)) u) " +
            "     THEN 'Normal' " +
            "     WHEN LockdownCount = 0 THEN 'Empty' " +
            "     ELSE 'Custom' " +
            "END AS LockdownCountResult " +
            "FROM LockdownZoneStatus lzs " +
            "JOIN Zones z ON z.ZoneID = lzs.ZoneId " +
            "LEFT OUTER JOIN ActivationHistory ah ON(ah.ActivationAuthorityID = lzs.ActivationActivityID) " +
            "        AND ah.ActivationHistoryID = " +
            "                (SELECT TOP 1 histAct.ActivationHistoryID " +
            "                 FROM ActivationHistory histAct " +
            "                 JOIN ActivationTypes act ON act.ActivationTypeID = histAct.ActivationTypeID " +
            "                 LEFT OUTER JOIN ActivationHistory act2 ON(act2.ActivationTypeID = act.ActivationTypeID / 2) " +
            "                                 AND(act2.TimeActivation < histAct.TimeActivation) " +
            "                                 AND((act2.TimeDeactivation > histAct.TimeActivation) OR (act2.TimeDeactivation IS NULL)) " +
            "                                 AND(act2.ActivationAuthorityID = histAct.ActivationAuthorityID) " +
            "                 LEFT OUTER JOIN ActivationHistory act3 ON(act3.ActivationTypeID = act.ActivationTypeID * 2 - 1) " +
            "                                 AND(act3.TimeActivation < histAct.TimeActivation) " +
            "                                 AND((act3.TimeDeactivation > histAct.TimeActivation) OR (act3.TimeDeactivation IS NULL)) " +
            "                                 AND(act3.ActivationAuthorityID = histAct.ActivationAuthorityID) " +
            "                 WHERE((act.ActivationTypeID IN(23, 24)) OR ((act.ActivationTypeID IN(29, 30)) AND(act2.ActivationHistoryID IS NULL) AND(act3.ActivationHistoryID IS NULL))) " +
            "                                 AND histAct.ActivationAuthorityID = lzs.ActivationActivityID " +
            "                 ORDER BY histAct.TimeActivation DESC, histAct.ActivationHistoryID DESC) " +
            "WHERE((@IsAdmin = 1) OR z.AreaID IN (SELECT AreaID FROM TVPCurrentOperatorGroupAreas))";

        public static readonly string GetLockdownSummary =
            "SELECT act.ActivationAuthorityID AS ZoneID, " +
            "act.ActivateAuthorityName AS [Description], " +
            "1 AS IsLockdown, " +
            "act.ActivationAuthorityID AS " +
            "            ActivationActivityID, " +
            "CASE WHEN act.ActivationManual = 1 " +
            "     THEN 1 ELSE 0 END AS ActivatedManually, " +
            "act.ActivateAuthorityName, " +
            "act.TimeActivated, " +
            "act.TimeDeactivated, " +
            "'multiple' AS LockdownCountResult " +
            "FROM ActivationHistory act " +
            "JOIN ActivationTypes actTyp ON actTyp.ActivationTypeID = act.ActivationTypeID " +
            "LEFT OUTER JOIN ActivationHistory act2 ON(act2.ActivationTypeID = actTyp.ActivationTypeID / 2) " +
            "                AND(act2.TimeActivation < act.TimeActivation) " +
            "                AND((act2.TimeDeactivation > act.TimeActivation) OR (act2.TimeDeactivation IS NULL)) " +
            "                AND(act2.ActivationAuthorityID = act.ActivationAuthorityID) " +
            "LEFT OUTER JOIN ActivationHistory act3 ON(act3.ActivationTypeID = actTyp.ActivationTypeID * 2 - 1) " +
            "                AND(act3.TimeActivation < act.TimeActivation) " +
            "                AND((act3.TimeDeactivation > act.TimeActivation) OR (act3.TimeDeactivation IS NULL)) " +
            "                AND(act3.ActivationAuthorityID = act.ActivationAuthorityID) " +
            "WHERE((actTyp.ActivationTypeID IN(23, 24)) OR ((actTyp.ActivationTypeID IN(29, 30)) AND(act2.ActivationHistoryID IS NULL) AND(act3.ActivationHistoryID IS NULL)))";

        /// <summary>
        /// Routine names, like the two below; any arguments come from the command the caller
        /// builds.
        /// </summary>
        public static readonly string ActivateLockdown = "Op_ActivateLockdown";

        public static readonly string DeactivateLockdown = "Op_DeactivateLockdown";

        public static readonly string RuleApplied = "RuleApplied";
    }
}
