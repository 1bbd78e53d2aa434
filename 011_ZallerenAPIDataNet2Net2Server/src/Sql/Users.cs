using System;
using System.Linq;

namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class Users
    {
        /// <summary>
        /// A non-admin sees a cardholder whose departmentId is one of the operator's departments or
        /// whose OperatorGroup is one of the operator's groups. The left join to TVPListOfIDs adds
        /// its columns without filtering any row. The trailing marker is where extra AND conditions
        /// are inserted; as an SQL comment, it leaves the text runnable when nothing replaces it.
        /// </summary>
        public static readonly string BaseUserQuery =
            "SELECT * FROM TemporaryUserState " +
            "LEFT OUTER JOIN TVPListOfIDs ON ID = TemporaryUserState.UserID " +
            "WHERE IsCardHolder = 1 AND( " +
            " (@IsAdmin = 1) " +
            " OR " +
            " (departmentId IN(SELECT departmentId FROM TVPCurrentOperatorGroupDepartment) " +
                " OR " +
            "   OperatorGroup IN (SELECT GroupID FROM TVPCurrentOperatorGroups)) " +
            ") " +
            "/*@CONDITION*/";

        /// <summary>
        /// The extra AND is added after the scope test, which still applies, so a user outside the
        /// operator's scope gives an empty result rather than an error.
        /// </summary>
        public static readonly string GetById = BaseUserQuery.Replace("/*@CONDITION*/", "AND ( UserID = @userid ) ");

        public static readonly string GetAll = BaseUserQuery.Replace("/*@CONDITION*/", "");

        public static readonly string GetUsersInDepartment = BaseUserQuery.Replace("/*@CONDITION*/", "AND ( DepartmentID = @departmentId ) ");

        /// <summary>
        /// Uses the fixed DepartmentID 1 as the no-department value.
        /// </summary>
        public static readonly string GetUsersInNoDepartment = BaseUserQuery.Replace("/*@CONDITION*/", "AND ( DepartmentID = 1 ) ");

        public static readonly string GetUserImage = "SELECT Photo FROM Image i WHERE (UserID = @userId)";

        /// <summary>
        /// UPDATE only: when the user has no Image row, nothing is inserted and zero rows are
        /// affected.
        /// </summary>
        public static readonly string SetUserImage = "UPDATE Image SET Photo = @Photo WHERE (UserID = @UserID)";

        public static readonly string DeleteUserImage = "DELETE FROM Image WHERE (UserID = @UserID)";

        public static readonly string UpdateUserDoorAccessPermissions = "UPDATE UsersIndividual " +
                                                    "SET UsersIndividual.DisableAPBChecks = @DisableAPBChecks " +
                                                    "WHERE UserID = @UserID";

        public static string AddUser =
            ("IF( @MasterCard = '' ) BEGIN " +
                "INSERT INTO CardUser(UseCount, CardStatus) " +
                "VALUES(0, 1); " +
                "SET @MasterCard = SCOPE_IDENTITY(); " +
            "END; " +
            "INSERT INTO Card(Available, CreationDate, CardExpiresDateTime, UseCount, " +
                "CardStatus, " +
                "AccessLevel, UserID, UnLockTZ, Card, CardActivationMode) " +
            "VALUES(@Available, @CreationDate, @CardExpiresDateTime, @UseCount, " +
                "@CardStatus, " +
                "@AccessLevel, @UserID, @UnLockTZ, @MasterCard, @CardActivationMode); " +
            "INSERT INTO CardUser(UseCount, CardStatus) " +
            "VALUES(0, 1); " +
            "SET @AlertCardValue1 = SCOPE_IDENTITY( ); " +
            "INSERT INTO Card(Available, CreationDate, CardExpiresDateTime, UseCount, CardStatus, AccessLevel, " +
                "UserID, UnLockTZ, Card, CardActivationMode) " +
            "VALUES(0, GETDATE(), GETDATE(), 0, 59, 0, @UserID, NULL, @AlertCardValue1, 1); " +
            "INSERT INTO CardUser(UseCount, CardStatus) " +
            "VALUES(0, 1); " +
            "SET @AlertCardValue2 = SCOPE_IDENTITY( ); " +
            "INSERT INTO Card(Available, CreationDate, CardExpiresDateTime, UseCount, CardStatus, AccessLevel, " +
                "UserID, UnLockTZ, Card, CardActivationMode) " +
            "VALUES(0, GETDATE(), GETDATE(), 0, 60, 0, @UserID, NULL, @AlertCardValue2, 1); " +
            "INSERT INTO CardUser(UseCount, CardStatus) " +
            "VALUES(0, 1); " +
            "SET @DuressCardValue = SCOPE_IDENTITY( ); " +
            "INSERT INTO Card(Available, CreationDate, CardExpiresDateTime, UseCount, CardStatus, AccessLevel, " +
                "UserID, UnLockTZ, Card, CardActivationMode) " +
            "VALUES(0, GETDATE(), GETDATE(), 0, 58, 0, @UserID, NULL, @DuressCardValue, 1); " +
            "INSERT INTO UsersIndividual(UserID, DepartmentID, UserLocationTypeID, UserLocationTypeData, GroupMask, " +
                "APBExemptVal, APBDestinationVal, APBDestinationLevelVal, IsVisitor, IsCardHolder, " +
                "PrimaryCard, AlertLevelCard1, AlertLevelCard2, DuressCard, OperatorGroup, CanUsePC, " +
                "CanUsePCAttendance, UserAttribute, APBCheckLastLocation, Forename, Surname, Telephone, " +
                "Notes, PersonalDetails, ExpiryDate, ActivationDate, DisableAPBChecks, Remote, " +
                "ExtendedRelockDelay, APBCheckLastLocationExclusive) " +
            "VALUES(@UserID, @DepartmentID, @UserLocationTypeID, @UserLocationTypeData, @GroupMask, " +
                "@APBExemptVal, @APBDestinationVal, @APBDestinationLevelVal, @IsVisitor, 1, " +
                "@MasterCard, @AlertCardValue1, @AlertCardValue2, @DuressCardValue, @OperatorGroup, @CanUsePC, " +
                "@CanUsePCAttendance, @UserAttribute, @APBCheckLastLocationVal, @Forename, @Surname, @Telephone, " +
                "@Notes, @PersonalDetails, @ExpiryDate, @ActivationDate, @DisableAPBChecksVal, @Remote, " +
                "@ExtendedRelockDelay, @APBCheckLastLocationExclusiveVal); " +
            "/*@GETUSER*/").Replace("/*@GETUSER*/", GetById);

        /// <summary>
        /// The second statement gives every Card row of the user the same Available, CreationDate
        /// and CardExpiresDateTime, including the alert and duress cards AddUser created.
        /// </summary>
        public static readonly string UpdateUser = "UPDATE UsersIndividual " +
                    "SET UserID = @UserID, " +
                        "DepartmentID = @DepartmentID, " +
                        "UserLocationTypeData = @UserLocationTypeData, " +
                        "GroupMask = @GroupMask, " +
                        "APBExemptval = @APBExemptVal, " +
                        "APBDestinationVal = @APBDestinationVal, " +
                        "APBDestinationLevelVal = @APBDestinationLevelVal, " +
                        "IsVisitor = @IsVisitor, " +
                        "IsCardHolder = @IsCardHolder, " +
                        "PrimaryCard = @PrimaryCard, " +
                        "AlertLevelCard1 = @AlertLevelCard1, " +
                        "AlertLevelCard2 = @AlertLevelCard2, " +
                        "DuressCard = @DuressCard, " +
                        "OperatorGroup = @OperatorGroup, " +
                        "CanUsePC = @CanUsePC, " +
                        "CanUsePCAttendance = @CanUsePCAttendance, " +
                        "UserAttribute = @UserAttribute, " +
                        "APBCheckLastLocation = @APBCheckLastLocation, " +
                        "Forename = @Forename, " +
                        "Surname = @Surname, " +
                        "Telephone = @Telephone, " +
                        "Notes = @Notes, " +
                        "PersonalDetails = @PersonalDetails, " +
                        "ExpiryDate = @ExpiryDate, " +
                        "ActivationDate = @ActivationDate, " +
                        "DisableAPBChecks = @DisableAPBChecks, " +
                        "Remote = @Remote, " +
                        "ExtendedRelockDelay = @ExtendedRelockDelay, " +
                        "APBCheckLastLocationExclusive = @APBCheckLastLocationExclusive " +
                    "WHERE UserID = @UserID; " +
                    "UPDATE Card " +
                    "SET Available = @Available, " +
                    "   CreationDate = @CreationDate, " +
                    "   CardExpiresDateTime = @CardExpiresDateTime " +
                    "WHERE UserID = @UserID; ";

        /// <summary>
        /// Only users whose IDs are in TVPListOfIDs are returned, so that table has to be filled
        /// first.
        /// </summary>
        public static readonly string UserAccessLevels =
            "SELECT * FROM Cardholderzoneaccess " +
            "INNER JOIN TVPListOfIDs ON ID = UserID ";

        /// <summary>
        /// Matches TVPListOfIDs against OperatorID rather than UserID.
        /// </summary>
        public static readonly string UserIndividualPermissions =
            "SELECT * FROM UserIndividualPermissions UIP " +
            "INNER JOIN TVPListOfIDs ON ID = UIP.OperatorID";

        /// <summary>
        /// Removes rows in one transaction: [Cardholder].[RelatedUser], CardUser through Card.Card,
        /// TimeZoneCard through CardPK, Card, one-time time zones, zone access, UsersIndividual,
        /// then RelatedUser in both directions. CardUser and TimeZoneCard come before Card because
        /// both are found through Card rows. On any error the CATCH rolls back and rethrows, which
        /// ends the batch before COMMIT.
        /// </summary>
        public static string DeleteUser =
            "BEGIN TRANSACTION; " +
            "BEGIN TRY " +
            "    DELETE FROM[Cardholder].[RelatedUser] WHERE [UserID] = @UserID " +
            "    DELETE CardUser FROM CardUser c INNER JOIN Card ON Card.Card = c.CardID WHERE Card.UserID = @UserID " +
            "    DELETE FROM " +
            "        TimeZoneCard " +
            "    WHERE " +
            "        TimeZoneCard.CardPK IN " +
            "        (SELECT " +
            "             CardPK " +
            "         FROM " +
            "             Card " +
            "         WHERE " +
            "             Card.UserID = @UserID " +
            "        ) " +
            "    DELETE FROM Card WHERE UserID = @UserID " +
            "    DELETE FROM " +
            "        UserOneTimeTimeZone  " +
            "    WHERE " +
            "        UserOneTimeTimeZone.UserID = @UserID " +
            "    DELETE FROM " +
            "        CardholderZoneAccess  " +
            "    WHERE " +
            "        CardholderZoneAccess.UserID = @UserID " +
            "    DELETE FROM " +
            "        UsersIndividual  " +
            "    WHERE " +
            "        UsersIndividual.UserID = @UserID " +
            "    DELETE FROM " +
            "        RelatedUser  " +
            "    WHERE " +
            "        (RelatedUser.UserID = @UserID) or (RelatedUser.RelatedUserID = @UserID) " +
            "       END TRY BEGIN CATCH ROLLBACK; THROW; END CATCH; COMMIT TRANSACTION";

        /// <summary>
        /// Follows the same delete chain as DeleteUser but has no [Cardholder].[RelatedUser] step,
        /// and finds CardUser rows with IN over Card.card instead of a join.
        /// </summary>
        public static string PurgeUser =
            "DECLARE @PurgeUserID int " +
            "   SET @PurgeUserID = @UserID " +
            "BEGIN TRANSACTION; " +
            "BEGIN TRY " +
            "    DELETE FROM " +
            "       CardUser " +
            "    WHERE " +
            "        CardUser.CardID IN(SELECT " +
            "                               Card.card " +
            "                           FROM " +
            "                               Card " +
            "                           WHERE " +
            "                               Card.UserID = @UserID " +
            "                          ) " +
            "    DELETE FROM " +
            "        TimeZoneCard " +
            "    WHERE " +
            "        TimeZoneCard.CardPK IN " +
            "           (SELECT " +
            "                CardPK " +
            "            FROM " +
            "                Card " +
            "            WHERE " +
            "                Card.UserID = @UserID " +
            "           ) " +
            "    DELETE FROM " +
            "        Card WHERE Card.UserID = @UserID " +
            "    DELETE FROM " +
            "        UserOneTimeTimeZone " +
            "    WHERE " +
            "        UserOneTimeTimeZone.UserID = @UserID  " +
            "    DELETE FROM " +
            "        CardholderZoneAccess " +
            "    WHERE " +
            "        CardholderZoneAccess.UserID = @UserID " +
            "    DELETE FROM " +
            "        UsersIndividual " +
            "    WHERE " +
            "        UsersIndividual.UserID = @UserID " +
            "    DELETE FROM " +
            "        RelatedUser " +
            "    WHERE " +
            "        (RelatedUser.UserID = @UserID) OR (RelatedUser.RelatedUserID = @UserID) " +
            "END TRY " +
            "BEGIN CATCH " +
            "    ROLLBACK; " +
            "    THROW; " +
            "END CATCH; " +
            "COMMIT TRANSACTION;";

        public static string DepartmentById =
            "SELECT departmentId, name FROM department WHERE departmentId = @DepartmentId " +
            "AND ((@IsAdmin = 1) OR departmentId IN (SELECT departmentId FROM TVPCurrentOperatorGroupDepartment)) " +
            "AND ((@IsAdmin = 1) OR departmentId IN (SELECT DepartmentID FROM UsersIndividual WHERE UserID = @UserID))";

        public static string UpdateUserDepartment =
            "DECLARE @IsAdmin int = 0 " +
            "DECLARE @CurOpDeptListForDeptName TABLE (departmentId int, name nvarchar(255)) " +

            "INSERT INTO @CurOpDeptListForDeptName SELECT * from TVPCurrentOperatorGroupDepartment tvp " +
            "INNER JOIN Department dn ON dn.DepartmentID = tvp.DepartmentID " +
            "WHERE dn.DepartmentID = @DepartmentID  " +

            "DECLARE @DepartmentIDToChange int, @DepartmentName nvarchar(50), @DepartmentNameTarget nvarchar(50) " +
            "SELECT @DepartmentIDToChange = departmentId, @DepartmentName = name FROM @CurOpDeptListForDeptName WHERE departmentId = @DepartmentID " +

            "DELETE FROM TVPListOfIDs " +
            "INSERT INTO TVPListOfIDs ( ID ) VALUES " +
            "( @UserID ) " +

            "SELECT @IsAdmin = min(GroupID) FROM TVPCurrentOperatorGroups " +

            "UPDATE UsersIndividual SET DepartmentID = @DepartmentID " +
            "FROM UsersIndividual ui " +
            "INNER JOIN TVPListOfIDs tvp ON tvp.ID = ui.UserID " +
            "WHERE(@IsAdmin = 1 OR ui.DepartmentID IN(SELECT departmentId FROM @CurOpDeptListForDeptName)) AND " +
            "((@DepartmentID = 0 AND ui.DepartmentID > 1) OR( @DepartmentIDToChange > 0 AND @DepartmentID = 0 )) " +
            "OR(@DepartmentIDToChange = 0 AND @DepartmentID != 0) " +

            "SELECT @DepartmentNameTarget = name FROM Department WHERE DepartmentID = @DepartmentID " +

            "SELECT  t1.* FROM( " +
            "SELECT NULL status, @DepartmentIDToChange DepartmentIDFrom, @DepartmentID DepartmentIDTo, ui.UserID, c.Forename, c.Surname, c.AutoID, @DepartmentName DepartmentNameFrom, @DepartmentNameTarget DepartmentNameTarget " +
            "FROM UsersIndividual ui " +
            "INNER JOIN TemporaryUserState c ON c.UserID = ui.UserID " +
            "INNER JOIN TVPListOfIDs tvp ON tvp.ID = ui.UserID " +
            "WHERE(@IsAdmin = 1 OR ui.DepartmentID IN(SELECT departmentId FROM @CurOpDeptListForDeptName)) AND " +
            "((@DepartmentID = 0 AND ui.DepartmentID > 1) OR( @DepartmentIDToChange > 0 AND @DepartmentID = 0 )) " +
            "OR(@DepartmentIDToChange = 0 AND @DepartmentID != 0) " +

            ") as t1 WHERE t1.DepartmentIDFrom != t1.DepartmentIDTo";

        /// <summary>
        /// Lists every token with no user or scope filter; the tkns alias lets the queries below
        /// append WHERE clauses on it.
        /// </summary>
        public static string UserTokens = "SELECT TokenID, UserID, SerialNumber FROM Tokens tkns";

        public static string UserTokenById = "SELECT TokenID, UserID, SerialNumber FROM Tokens tkns WHERE TokenID = @TokenID";

        public static readonly string DeleteUsersArray =
            "DECLARE @UserID int, @UserCount int, @Count int; SET @UserCount = (SELECT COUNT(*) FROM TVPListOfIDs); SET @Count = 0; " +
            "WHILE (@Count < @UserCount) BEGIN SET @Count = @Count + 1; SET @UserID = (SELECT ID FROM TVPListOfIDs WHERE RowNum = @Count) " +
            "EXECUTE NetTwo.Users_DeleteUser @UserID; " +
            "END";

        // Queries the user service's token, department, full-user and soft-delete members take
        // (added: not in the first commit). All values are parameters.
        public static readonly string GetUsersByUserId = "SELECT * FROM TemporaryUserState WHERE IsCardHolder = 1 AND UserID = @UserID";

        /// <summary>
        /// Same text as GetUsersByUserId, so it has no operator scope test, unlike GetById.
        /// </summary>
        public static readonly string GetUsersWithAccessPermissions = GetUsersByUserId;

        /// <summary>
        /// Appends WHERE directly because UserTokens has none of its own.
        /// </summary>
        public static readonly string UserTokensOfUser = UserTokens + " WHERE tkns.UserID = @UserID";

        public static readonly string UserTokenOfUserById = UserTokens + " WHERE tkns.UserID = @UserID AND tkns.TokenID = @TokenID";

        public static readonly string AddUserToken =
            "INSERT INTO Tokens (UserID, SerialNumber, TokenType) VALUES (@UserID, @TokenValue, @TokenType); " +
            UserTokens + " WHERE tkns.TokenID = SCOPE_IDENTITY()";

        public static readonly string AddUserBiometricPinCard =
            "INSERT INTO Tokens (UserID, SerialNumber, TokenType, BiometricID, WiegandFacility, WiegandCardNumber) " +
            "VALUES (@UserID, @TokenValue, 17, @TokenID, @WiegandFacility, @WiegandCardNumber); " +
            UserTokens + " WHERE tkns.TokenID = SCOPE_IDENTITY()";

        public static readonly string UpdateUserToken =
            "UPDATE Tokens SET IsLost = @IsLost, TokenType = @TokenType WHERE TokenID = @TokenID AND UserID = @UserID";

        public static readonly string DeleteUserToken = "DELETE FROM Tokens WHERE TokenID = @TokenID AND UserID = @UserID";

        /// <summary>
        /// Has no department or operator scope test, unlike UpdateUserDepartment.
        /// </summary>
        public static readonly string SetUserDepartment = "UPDATE UsersIndividual SET DepartmentID = @DepartmentID WHERE UserID = @UserID";

        /// <summary>
        /// Only sets the Deleted flag on Users; all rows stay, unlike DeleteUser and PurgeUser.
        /// </summary>
        public static readonly string SoftDeleteUser = "UPDATE Users SET Deleted = @Deleted WHERE UserID = @UserID";
    }
}
