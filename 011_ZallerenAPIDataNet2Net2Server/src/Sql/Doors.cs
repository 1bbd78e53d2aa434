/*
 * Holds the SQL text for door queries as static readonly strings, in two nested classes that
 * differ only in how they decide which doors may be returned. Every door query first groups
 * RealTimeEvents with EventUID between @StartUID and @EndUID into one row per door, counting
 * distinct cards. It then joins that result to Doors and Areas. The derived table is inner-joined,
 * so a door with no event in the range returns no row. WithStatus variants add a nullable
 * DoorStatusFlagsID column, and the group variants filter through AssociatedDoors.
 */
using System.Linq;

namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class Doors
    {
        public static readonly string GetDoorStatusFlag = 
            "SELECT * FROM DoorStatusFlags where DoorStatusFlagsID = @DoorStatusFlagsID";

        /// <summary>
        /// A bare routine name rather than a statement; no arguments are written into it, so any
        /// come from the command the caller builds.
        /// </summary>
        public static readonly string ReinstateDoor = 
            "Op_Reinstate_Doors";

        public static class UnrestrictedAccess
        {
            /// <summary>
            /// The derived table i yields one row per door seen in the event range, with the number
            /// of distinct cards used there as CardCount.
            /// </summary>
            public static readonly string GetById = 
                "Select i.DoorID, d.Description, d.AreaID, a.Description AreaDescription, i.CardCount from ( " +
                    "SELECT DoorID, COUNT(DISTINCT CardNumber) CardCount FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID GROUP BY DoorID ) i " +
                "JOIN Doors d ON d.DoorID = i.DoorID " +
                "LEFT JOIN Areas a ON d.AreaID = a.AreaID " +
                "WHERE d.TypeID != 3 AND (@IsAdmin = 1 OR d.AreaID IN (SELECT AreaID FROM TVPCurrentOperatorGroupAreas)) " +
                "AND i.DoorID = @DoorID " +
                "ORDER BY d.Description asc";

            public static readonly string GetAll =
                "SELECT i.DoorID, d.Description, d.AreaID, a.Description AreaDescription, i.CardCount from ( " +
                    "SELECT DoorID, COUNT(DISTINCT CardNumber) CardCount FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID GROUP BY DoorID ) i " +
                "JOIN Doors d ON d.DoorID = i.DoorID " +
                "LEFT JOIN Areas a ON d.AreaID = a.AreaID " +
                "WHERE d.TypeID != 3 AND (@IsAdmin = 1 OR d.AreaID IN (SELECT AreaID FROM TVPCurrentOperatorGroupAreas)) " +
                "ORDER BY d.Description asc";

            /// <summary>
            /// The LEFT JOIN keeps a door with no DoorStatus row and gives it a NULL
            /// DoorStatusFlagsID; a door with two DoorStatus rows would be returned twice.
            /// </summary>
            public static readonly string GetAllWithStatus =
                "SELECT i.DoorID, d.Description, d.AreaID, a.Description AreaDescription, i.CardCount, ds.DoorStatusFlagsID from ( " +
                    "SELECT DoorID, COUNT(DISTINCT CardNumber) CardCount FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID GROUP BY DoorID ) i " +
                "JOIN Doors d ON d.DoorID = i.DoorID " +
                "LEFT JOIN Areas a ON d.AreaID = a.AreaID " +
                "LEFT JOIN DoorStatus ds ON d.DoorID = ds.DoorID " +
                "WHERE d.TypeID != 3 AND (@IsAdmin = 1 OR d.AreaID IN (SELECT AreaID FROM TVPCurrentOperatorGroupAreas)) " +
                "ORDER BY d.Description asc";

            public static readonly string GetDoorsInDoorGroup =
                "SELECT i.DoorID, d.Description, d.AreaID, a.Description AreaDescription, i.CardCount from ( " +
                    "SELECT DoorID, COUNT(DISTINCT CardNumber) CardCount FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID GROUP BY DoorID ) i " +
                "JOIN Doors d ON d.DoorID = i.DoorID " +
                "LEFT JOIN Areas a ON d.AreaID = a.AreaID " +
                "LEFT JOIN AssociatedDoors ad ON d.DoorID = ad.SecondaryDoorID " +
                "WHERE d.TypeID != 3 AND (@IsAdmin = 1 OR d.AreaID IN (SELECT AreaID FROM TVPCurrentOperatorGroupAreas)) AND ad.MasterDoorID = @MasterDoorID " +
                "ORDER BY d.Description asc";

            public static readonly string GetDoorsInDoorGroupWithStatus =
                "SELECT i.DoorID, d.Description, d.AreaID, a.Description AreaDescription, i.CardCount, ds.DoorStatusFlagsID from ( " +
                    "SELECT DoorID, COUNT(DISTINCT CardNumber) CardCount FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID GROUP BY DoorID ) i " +
                "JOIN Doors d ON d.DoorID = i.DoorID " +
                "LEFT JOIN Areas a ON d.AreaID = a.AreaID " +
                "LEFT JOIN AssociatedDoors ad ON d.DoorID = ad.SecondaryDoorID " +
                "LEFT JOIN DoorStatus ds ON d.DoorID = ds.DoorID " +
                "WHERE d.TypeID != 3 AND (@IsAdmin = 1 OR d.AreaID IN (SELECT AreaID FROM TVPCurrentOperatorGroupAreas)) AND ad.MasterDoorID = @MasterDoorID " +
                "ORDER BY d.Description asc";

            /// <summary>
            /// Anti-join: every door survives the LEFT JOIN, and assD.SecondaryDoorID IS NULL then
            /// keeps only doors never listed as a secondary, so a master that is not itself a
            /// secondary counts as in no group.
            /// </summary>
            public static readonly string GetDoorsInNoDoorGroup =
                "SELECT i.DoorID, d.Description, d.AreaID, a.Description AreaDescription, i.CardCount from ( " +
                    "SELECT DoorID, COUNT(DISTINCT CardNumber) CardCount FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID GROUP BY DoorID ) i " +
                "JOIN Doors d ON d.DoorID = i.DoorID " +
                "LEFT JOIN Areas a ON d.AreaID = a.AreaID " +
                "LEFT JOIN AssociatedDoors assD ON assD.SecondaryDoorID = d.DoorID " +
                "WHERE d.TypeID != 3 AND (@IsAdmin = 1 OR d.AreaID IN (SELECT AreaID FROM TVPCurrentOperatorGroupAreas)) AND assD.SecondaryDoorID IS NULL " +
                "ORDER BY d.Description asc";

            /// <summary>
            /// Same anti-join as GetDoorsInNoDoorGroup; the DoorStatus join is keyed on DoorID
            /// alone and does not interact with it.
            /// </summary>
            public static readonly string GetDoorsInNoDoorGroupWithStatus =
                "SELECT i.DoorID, d.Description, d.AreaID, a.Description AreaDescription, i.CardCount, ds.DoorStatusFlagsID from ( " +
                    "SELECT DoorID, COUNT(DISTINCT CardNumber) CardCount FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID GROUP BY DoorID ) i " +
                "JOIN Doors d ON d.DoorID = i.DoorID " +
                "LEFT JOIN Areas a ON d.AreaID = a.AreaID " +
                "LEFT JOIN AssociatedDoors assD ON assD.SecondaryDoorID = d.DoorID " +
                "LEFT JOIN DoorStatus ds ON d.DoorID = ds.DoorID " +
                "WHERE d.TypeID != 3 AND (@IsAdmin = 1 OR d.AreaID IN (SELECT AreaID FROM TVPCurrentOperatorGroupAreas)) AND assD.SecondaryDoorID IS NULL " +
                "ORDER BY d.Description asc";
        }

        public static class OpenDoorPermittedAccess
        {
            /// <summary>
            /// A fragment, not a statement: it supplies one JOIN and the opening WHERE, so it has
            /// to be spliced after the last join and before any AND. It is declared first because
            /// static fields initialise in textual order; declared below its users, it would still
            /// be null there and interpolate as nothing.
            /// </summary>
            public static readonly string PermittedDoorQueryFilter =
                "JOIN AccessLevelDefinition ald ON ald.AccessLevelTypeID = d.TypeID " +
                "WHERE ald.AccessLevelDefinitionID = @AccessLevelDefinitionID";

            public static readonly string GetById =
                "Select i.DoorID, d.Description, d.AreaID, a.Description AreaDescription, i.CardCount from ( " +
                    "SELECT DoorID, COUNT(DISTINCT CardNumber) CardCount FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID GROUP BY DoorID ) i " +
                "JOIN Doors d ON d.DoorID = i.DoorID " +
                "LEFT JOIN Areas a ON d.AreaID = a.AreaID " +
                $"{PermittedDoorQueryFilter} " +
                "AND d.DoorID = @DoorID " +
                "ORDER BY d.Description asc";

            public static readonly string GetAll =
                "SELECT i.DoorID, d.Description, d.AreaID, a.Description AreaDescription, i.CardCount from ( " +
                    "SELECT DoorID, COUNT(DISTINCT CardNumber) CardCount FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID GROUP BY DoorID ) i " +
                "JOIN Doors d ON d.DoorID = i.DoorID " +
                "LEFT JOIN Areas a ON d.AreaID = a.AreaID " +
                $"{PermittedDoorQueryFilter} " +
                "ORDER BY d.Description asc";

            public static readonly string GetAllWithStatus =
                "SELECT i.DoorID, d.Description, d.AreaID, a.Description AreaDescription, i.CardCount, ds.DoorStatusFlagsID from ( " +
                    "SELECT DoorID, COUNT(DISTINCT CardNumber) CardCount FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID GROUP BY DoorID ) i " +
                "JOIN Doors d ON d.DoorID = i.DoorID " +
                "LEFT JOIN Areas a ON d.AreaID = a.AreaID " +
                "LEFT JOIN DoorStatus ds ON d.DoorID = ds.DoorID " +
                $"{PermittedDoorQueryFilter} " +
                "ORDER BY d.Description asc";

            /// <summary>
            /// The AND after the fragment depends on the fragment ending in its WHERE clause; the
            /// extra condition cannot come before it.
            /// </summary>
            public static readonly string GetDoorsInDoorGroup =
                "SELECT i.DoorID, d.Description, d.AreaID, a.Description AreaDescription, i.CardCount from ( " +
                    "SELECT DoorID, COUNT(DISTINCT CardNumber) CardCount FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID GROUP BY DoorID ) i " +
                "JOIN Doors d ON d.DoorID = i.DoorID " +
                "LEFT JOIN Areas a ON d.AreaID = a.AreaID " +
                "LEFT JOIN AssociatedDoors ad ON d.DoorID = ad.SecondaryDoorID " +
                $"{PermittedDoorQueryFilter} " +
                "AND ad.MasterDoorID = @MasterDoorID " +
                "ORDER BY d.Description asc";

            public static readonly string GetDoorsInDoorGroupWithStatus =
                "SELECT i.DoorID, d.Description, d.AreaID, a.Description AreaDescription, i.CardCount, ds.DoorStatusFlagsID from ( " +
                    "SELECT DoorID, COUNT(DISTINCT CardNumber) CardCount FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID GROUP BY DoorID ) i " +
                "JOIN Doors d ON d.DoorID = i.DoorID " +
                "LEFT JOIN Areas a ON d.AreaID = a.AreaID " +
                "LEFT JOIN AssociatedDoors ad ON d.DoorID = ad.SecondaryDoorID " +
                "LEFT JOIN DoorStatus ds ON d.DoorID = ds.DoorID " +
                $"{PermittedDoorQueryFilter} " +
                "AND ad.MasterDoorID = @MasterDoorID " +
                "ORDER BY d.Description asc";

            /// <summary>
            /// The IS NULL test follows the fragment's WHERE, giving the same anti-join as the
            /// unrestricted version under the access level rule.
            /// </summary>
            public static readonly string GetDoorsInNoDoorGroup =
                "SELECT i.DoorID, d.Description, d.AreaID, a.Description AreaDescription, i.CardCount from ( " +
                    "SELECT DoorID, COUNT(DISTINCT CardNumber) CardCount FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID GROUP BY DoorID ) i " +
                "JOIN Doors d ON d.DoorID = i.DoorID " +
                "LEFT JOIN Areas a ON d.AreaID = a.AreaID " +
                "LEFT JOIN AssociatedDoors assD ON assD.SecondaryDoorID = d.DoorID " +
                $"{PermittedDoorQueryFilter} " +
                "AND assD.SecondaryDoorID IS NULL " +
                "ORDER BY d.Description asc";

            public static readonly string GetDoorsInNoDoorGroupWithStatus =
                "SELECT i.DoorID, d.Description, d.AreaID, a.Description AreaDescription, i.CardCount, ds.DoorStatusFlagsID from ( " +
                    "SELECT DoorID, COUNT(DISTINCT CardNumber) CardCount FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID GROUP BY DoorID ) i " +
                "JOIN Doors d ON d.DoorID = i.DoorID " +
                "LEFT JOIN Areas a ON d.AreaID = a.AreaID " +
                "LEFT JOIN AssociatedDoors assD ON assD.SecondaryDoorID = d.DoorID " +
                "LEFT JOIN DoorStatus ds ON d.DoorID = ds.DoorID " +
                $"{PermittedDoorQueryFilter} " +
                "AND assD.SecondaryDoorID IS NULL " +
                "ORDER BY d.Description asc";
        }
    }
}
