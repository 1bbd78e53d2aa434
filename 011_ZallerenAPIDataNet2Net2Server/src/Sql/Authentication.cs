/*
 * SQL text and parameter names for operator login and refresh tokens. Operators are found by login
 * or HIS username, by id, or through a refresh token row. Token rows are added, read, renewed by
 * rewriting their issued and expiry times, and deleted singly, per operator or once past expiry.
 * Callers should bind parameters using the name constants rather than typed literals.
 */
namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class Authentication
    {
        // Parameter names of the queries below.
        public const string Username = "@Username";
        /// <summary>
        /// Both RefreshToken and OldRefreshToken hold the same name, so either binds the token id
        /// in the queries below.
        /// </summary>
        public const string Operator = "@OperatorID";
        public const string RefreshToken = "@RefreshToken";
        public const string OldRefreshToken = "@RefreshToken";
        public const string NewRefreshToken = "@NewRefreshToken";
        /// <summary>
        /// LastUsed binds the new issued time and Expires the new expiry time in the insert and
        /// update.
        /// </summary>
        public const string LastUsed = "@NewIssuedUtcValue";
        public const string Expires = "@NewExpiresUtcValue";

        /// <summary>
        /// A match on either LoginName or HISUsername counts, so more than one operator can come
        /// back when one's login equals another's HIS name.
        /// </summary>
        public static readonly string GetOperatorByUsername = @"SELECT OpID, LoginName, Password, IsSuperUser, Timestamp, IsActivated, IsAccountClosed, IsSetOperators, IsSetModes FROM Operator WHERE (LoginName = @Username OR HISUsername = @Username)";
        /// <summary>
        /// Returns the operator only if a token row with this id exists; revocation and expiry are
        /// not checked here.
        /// </summary>
        public static readonly string GetOperatorByRefreshToken = @"SELECT Operator.OpID, Operator.LoginName, Operator.Password, Operator.IsSuperUser, Operator.Timestamp, Operator.IsActivated, Operator.IsAccountClosed, Operator.IsSetOperators, Operator.IsSetModes FROM Operator INNER JOIN OperatorRefreshToken ON Operator.OpID = OperatorRefreshToken.OperatorId WHERE (OperatorRefreshToken.OperatorRefreshTokenID = @RefreshToken)";
        public static readonly string GetOperatorByUserId = @"SELECT OpID, LoginName, Password, IsSuperUser, Timestamp, IsActivated, IsAccountClosed, IsSetOperators, IsSetModes FROM Operator WHERE OpID=@OperatorID";

        public static readonly string AddNewRefreshToken = @"INSERT INTO [OperatorRefreshToken]
                                                           ([IssuedTimeUtc], [ExpiryTimeUtc], [IsRevoked],[OperatorId])
                                                            VALUES
                                                                  (@NewIssuedUtcValue, @NewExpiresUtcValue, 0,@OperatorID);
                                                                  SELECT @StdSp = SCOPE_IDENTITY();";

        public static readonly string GetRefreshToken = @"SELECT OperatorRefreshTokenID, IssuedTimeUtc, ExpiryTimeUtc, IsRevoked, OperatorId FROM [OperatorRefreshToken]
                                                                  WHERE OperatorRefreshTokenID = @RefreshToken";

        public static readonly string DeleteUserRefreshTokens = @"DELETE FROM [OperatorRefreshToken]
                                                                        WHERE OperatorId = @OperatorID;";
        public static readonly string DeleteRefreshToken = @"DELETE FROM [OperatorRefreshToken]
                                                             WHERE OperatorRefreshTokenID = @RefreshToken";

        /// <summary>
        /// Renews a token in place by rewriting its issued and expiry times, keeping its id.
        /// </summary>
        public static readonly string UpdateRefreshToken = @"UPDATE [OperatorRefreshToken]
                                                            Set IssuedTimeUtc = @NewIssuedUtcValue
                                                            , ExpiryTimeUtc = @NewExpiresUtcValue
                                                            WHERE OperatorRefreshTokenID = @RefreshToken";

        /// <summary>
        /// Compares against the server's current UTC time, so tokens expire by the database clock.
        /// </summary>
        public static readonly string DeleteExpiredTokens = @"DELETE FROM [OperatorRefreshToken] WHERE ExpiryTimeUtc < getutcdate();";
    }
}
