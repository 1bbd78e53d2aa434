/*
 * Authenticates remoting callers and builds the permission level each later call is checked
 * against. An id of -1 is the engine, which must give its singleton's full type name and then gets
 * every public instance method declared on RemotingLayer. Any other id, and any operator Guid, is
 * matched against NET2_Operator rows whose Password column holds the salt and then the hash in
 * equal halves. A match gives a new random ticket Guid and the distinct method names of
 * IOEMServices, and the level is registered with VerifyPermsProperty; every failure gives a
 * refused level with an empty Guid and no methods. The other members read operator lists and
 * groups from OperatorCurrent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using log4net;
using Zalleren.Net2.Utils;
using Zalleren.Remoting.RemotingLayerInterfaces;
using Zalleren.RemotingLayer.Channel;

namespace Zalleren.Remoting.Engine
{
    /// <summary>
    /// The permissions layer EngineSingleton publishes as NCPabPermissions: it authenticates
    /// operators against NET2_Operator (salt followed by hash, as Net2SvrComms' ClientLogin reads
    /// it) and the engine itself as user -1, and hands out the ticket and the methods each may
    /// call, which the VerifyPermissions sinks check every call against.
    /// </summary>
    public class Permissions : MarshalByRefObject, IPermissions
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>The user id EngineSingleton authenticates the engine with.</summary>
        public const int EngineUserId = -1;

        /// <summary>
        /// Deleted operators never match, so they cannot authenticate by id or by Guid.
        /// </summary>
        private const string OperatorByIdSql = "SELECT * FROM NET2_Operator WHERE Deleted = 0 AND OperatorID = @OperatorID";
        /// <summary>
        /// The Guid form matches the UserID column as text, not OperatorID.
        /// </summary>
        private const string OperatorByGuidSql = "SELECT * FROM NET2_Operator WHERE Deleted = 0 AND UserID = @UserID";
        // The columns the OEM client reads: UserID (the id operators log on with), FirstName and Surname
        // (OperatorSet), and OperatorID and DisplayName (the login form's list).
        private const string OperatorsSql = "SELECT oc.OperatorID, oc.OperatorID AS UserID, o.FirstName, o.LastName AS Surname, oc.Name AS DisplayName FROM OperatorCurrent oc JOIN NET2_Operator o ON o.OperatorID = oc.OperatorID WHERE oc.OperatorID > 0 AND o.Deleted = 0";
        private const string OperatorGroupSql = "SELECT OperatorGroupID FROM OperatorCurrent WHERE OperatorID = @OperatorID";
        /// <summary>
        /// Reaches OperatorCurrent through the operator's UserID, because the caller has only the
        /// Guid and not the numeric OperatorID.
        /// </summary>
        private const string OperatorGroupByGuidSql = "SELECT oc.OperatorGroupID FROM OperatorCurrent oc JOIN NET2_Operator o ON o.OperatorID = oc.OperatorID WHERE o.UserID = @UserID";

        /// <summary>
        /// Returning null gives the remoted object an infinite lease, so the published instance is
        /// not released while the host runs.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public IPermissionLevel AuthenticateUser(int userId, string password)
        {
            if (userId == EngineUserId)
            {
                // The engine names itself by its singleton's type; nothing else logs on as -1.
                return password == typeof(EngineSingleton).FullName
                    ? Grant(EngineUserId, "Net2 Engine", typeof(RemotingLayer).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    : Refuse("The engine user can only be authenticated by the engine.");
            }

            // Every id other than -1 goes to the operator table, so 0 or a missing id just finds
            // no row and is refused.
            return AuthenticateOperator(OperatorByIdSql, new SqlParameter("@OperatorID", SqlDbType.Int) { Value = userId }, password);
        }

        public IPermissionLevel AuthenticateUser(Guid operatorGuid, string password)
        {
            // The Guid is passed as its default hyphenated text, so the UserID column must hold it
            // in that form to match.
            return AuthenticateOperator(OperatorByGuidSql, new SqlParameter("@UserID", SqlDbType.NVarChar) { Value = operatorGuid.ToString() }, password);
        }

        public IPermissionLevel ValidateOperator(int userIdent, string password)
        {
            // Has the same result as AuthenticateUser by id, so -1 with the engine's type name
            // also succeeds here.
            return AuthenticateUser(userIdent, password);
        }

        /// <summary>
        /// Returns the rows as DataSet XML under an OperatorSet root with one Operators element per
        /// row; ids of 0 or below and deleted operators are left out.
        /// </summary>
        public string GetListOfOperators()
        {
            using (DataSet ds = DataProvider.GetDataSet(OperatorsSql))
            {
                // The names must be set before GetXml, because they become the XML element names.
                ds.DataSetName = "OperatorSet";
                ds.Tables[0].TableName = "Operators";
                return ds.GetXml();
            }
        }

        public int GetOperatorLevel(int userID)
        {
            return ReadOperatorLevel(OperatorGroupSql, new SqlParameter("@OperatorID", SqlDbType.Int) { Value = userID });
        }

        public int GetOperatorLevel(Guid userGUID)
        {
            return ReadOperatorLevel(OperatorGroupByGuidSql, new SqlParameter("@UserID", SqlDbType.NVarChar) { Value = userGUID.ToString() });
        }

        /// <summary>
        /// The operator's group; 0 (permissions not found) when the operator has none.
        /// </summary>
        private static int ReadOperatorLevel(string sql, SqlParameter param)
        {
            using (DataSet ds = DataProvider.GetDataSet(new[] { param }, sql))
            {
                // If several rows match, only the first row's group is used.
                return ds.Tables[0].Rows.Count == 0 ? 0 : Convert.ToInt32(ds.Tables[0].Rows[0]["OperatorGroupID"]);
            }
        }

        private static IPermissionLevel AuthenticateOperator(string sql, SqlParameter param, string password)
        {
            using (DataSet ds = DataProvider.GetDataSet(new[] { param }, sql))
            {
                // Tries each matching row in turn and returns on the first one whose hash matches.
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // A DBNull column gives empty text, which the length test below refuses.
                    string storedPassword = row["Password"]?.ToString() ?? string.Empty;
                    // For example, a 12-character value splits into a salt of characters 0 to 5
                    // and a hash of 6 to 11; with an odd length the extra character goes to the
                    // hash half.
                    string encodedSalt = storedPassword.Substring(0, storedPassword.Length / 2);
                    string hashStored = storedPassword.Substring(storedPassword.Length / 2);

                    // Refuses an empty stored value before any hash is compared.
                    if (storedPassword.Length > 0 && Net2Encryption.SHA256CreatePasswordHash(encodedSalt, password) == hashStored)
                    {
                        string displayName = row["FirstName"] + " " + row["LastName"];
                        // Type.GetMethods on an interface returns only the methods IOEMServices
                        // itself declares, not those of the interfaces it inherits.
                        return Grant(Convert.ToInt32(row["OperatorID"]), displayName, typeof(IOEMServices).GetMethods());
                    }
                }
            }

            // Reached both when no row exists and when no password matches; the log does not say
            // which.
            _logger.Warn("Operator authentication failed.");
            return Refuse("The operator or password is not valid.");
        }

        private static PaPermissionLevel Grant(int userId, string displayName, IEnumerable<MethodInfo> methods)
        {
            var allowable = new Dictionary<string, int>();
            // Overloads share one entry, because the allowed methods are keyed by name; the value
            // is always 1.
            foreach (string name in methods.Select(m => m.Name).Distinct())
            {
                allowable[name] = 1;
            }

            var level = new PaPermissionLevel
            {
                UserId = userId,
                UserDisplayName = displayName,
                UserTicket = Guid.NewGuid(),
                HasAuthenticatedOk = true,
                AllowableMethods = allowable,
                PermissionErrorMessage = string.Empty
            };
            // The level is registered before it is returned, so its ticket is known to
            // VerifyPermsProperty by the time the caller first uses it.
            VerifyPermsProperty.StoreUserTicket(level);
            return level;
        }

        private static PaPermissionLevel Refuse(string reason)
        {
            return new PaPermissionLevel
            {
                UserTicket = Guid.Empty,
                HasAuthenticatedOk = false,
                AllowableMethods = new Dictionary<string, int>(),
                PermissionErrorMessage = reason
            };
        }
    }
}
