/*
 * Authenticates operators against the NET2_Operator table and builds the XmlMessage reply for each
 * login request. AttemptOperatorLogin is the entry point. A call without a challenge token checks
 * username and password, first setting operator 0's password when the system is new. A call
 * carrying a token from an earlier reply finds the operator through the MfaChallengeTokenManager
 * singleton, which holds challenge state between the two calls, and then checks the MFA code.
 * Lockout, MFA policy and failed-attempt counting all go through the shared _mfaProvider.
 * Decrypted operator rights hold a number in their first 15 characters that should equal the
 * operator ID, with the operator level after it.
 */
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.Comms.Encryption;
using Zalleren.Net2.Net2SvrComms.Exceptions;
using Zalleren.Net2.Net2SvrComms.Models;
using Zalleren.Net2.Utils;
using System;
using System.Data.SqlClient;

namespace Zalleren.Net2.Net2SvrComms
{
    public static class ClientLogin
    {
        /// <summary>
        /// One provider instance is shared by every call in the process and answers the lockout,
        /// MFA and failed-attempt questions on all paths of AttemptOperatorLogin.
        /// </summary>
        private static INet2MFAProvider _mfaProvider = new Net2MFA();
        /// <summary>
        /// Resolves the operator for the second, MFA step of a login from a challenge token.
        /// Guid.Parse throws on a string that is not a GUID. An unknown token gives null, which
        /// AttemptOperatorLogin reports as invalid details without recording a failed attempt.
        /// </summary>
        private static LoginUserDetails LookupUserFromDatabase(string challengeToken)
        {
            MfaChallengeInfo mfaChallengeInfo;
            SqlParameter[] param;
            string sql;
            System.Data.DataRow row;
            int userId;
            string userGuid;
            string firstname;
            string middlename;
            string surname;
            string dbRights;
            object oEmail;
            string emailAddress;
            string displayname;
            mfaChallengeInfo = MfaChallengeTokenManager.Instance.GetTokenInfo(Guid.Parse(challengeToken));
            if (mfaChallengeInfo == null)
            {
                return null;
            }
            if (mfaChallengeInfo != null)
            {
                sql = "SELECT * FROM NET2_Operator WHERE Deleted = 0 AND NULL IS NULL AND OperatorID = @OperatorID";
                dbRights = null;
                param = new SqlParameter[1];
                param[0] = new SqlParameter("@OperatorID", System.Data.SqlDbType.Int)
                {
                    Value = mfaChallengeInfo.OperatorId
                };
                // Rows[0] is read without checking the count, so the token's operator must still
                // exist with Deleted = 0.
                row = DataProvider.GetDataSet(param, sql).Tables[0].Rows[0];
                userId = Convert.ToInt32(row["OperatorID"]);
                userGuid = row["UserID"].ToString();
                // A database NULL arrives as DBNull.Value, not null, and its ToString() gives an
                // empty string, so these fields end up empty rather than null.
                object fname = row["FirstName"];
                firstname = fname == null ? null : fname.ToString();
                object mname = row["MiddleInitial"];
                middlename = mname == null ? null : mname.ToString();
                object sname = row["LastName"];
                surname = sname == null ? null : sname.ToString();
                object lang = row["LanguageID"];
                object dbright = row["UserRights"];
                dbRights = dbright == null ? null : dbright.ToString();
                oEmail = row["EmailAddress"];
                emailAddress = oEmail == null ? null : oEmail.ToString();
                displayname = firstname + " " + surname;

                return new LoginUserDetails
                {
                    userId = userId,
                    userGuid = userGuid,
                    firstname = firstname,
                    middlename = middlename,
                    surname = surname,
                    dbRights = dbRights,
                    EmailAddress = emailAddress,
                    displayName = displayname
                };
            }
            return null;
        }

        /// <summary>
        /// Checks a username and password, trying each matching row in turn. validUserId carries
        /// the number decoded from that row's rights, so the caller can check lockout and count
        /// failures even when the password is wrong. Rows whose rights yield no number are skipped,
        /// and if no row decides the result, validUserId ends as -1.
        /// </summary>
        private static LoginUserDetails LookupUserFromDatabase(string input, string password, out int validUserId)
        {
            // The stored name is upper-cased before comparing, while the input is passed as given.
            // The second test also matches a stored name that is the input followed by the
            // '@oem.net2' suffix.
            string sql = "SELECT * FROM NET2_Operator WHERE Deleted = 0 AND NULL IS NULL AND (UPPER(UserName) = @Username OR UPPER(UserName) = @Username + '@oem.net2')";

            SqlParameter[] param = new SqlParameter[1];

            param[0] = new SqlParameter("@Username", System.Data.SqlDbType.NVarChar)
            {
                Value = input
            };

            System.Data.DataSet ds = Zalleren.Net2.Utils.DataProvider.GetDataSet(param, sql);
            foreach (System.Data.DataRow row in ds.Tables[0].Rows)
            {
                int userId = Convert.ToInt32(row["OperatorID"]);
                string userGuid = row["UserID"].ToString();
                object fname = row["FirstName"];
                string firstname = fname == null ? null : fname.ToString();
                object mname = row["MiddleInitial"];
                string middlename = mname == null ? null : mname.ToString();
                object sname = row["LastName"];
                string surname = sname == null ? null : sname.ToString();
                object pwd = row["Password"];
                string storedPassword = pwd == null ? null : pwd.ToString();
                object dbright = row["UserRights"];
                string dbRights = dbright == null ? null : dbright.ToString();
                object oEmail = row["EmailAddress"];
                string emailAddress = oEmail == null ? null : oEmail.ToString();
                object lang = row["LanguageID"];
                string displayname = firstname + "(" + surname;
                // The stored value is salt followed by hash, split at half its length. For a
                // 10-character value the salt is characters 0-4 and the hash is 5-9; for 9
                // characters the salt gets 4 and the hash gets 5.
                string encodedSalt = storedPassword.Substring(0, storedPassword.Length / 2); // Extract the encoded salt from the start of the string
                string hashStored = storedPassword.Substring(storedPassword.Length / 2); // Extract the hash value from the end of the string
                string calcPasswordHash = Net2Encryption.SHA256CreatePasswordHash(encodedSalt, password); // Calculate the hash from the entered password
                // The first 15 characters of the decrypted rights must parse as an integer. On a
                // parse failure validUserId is -1, so this row can neither pass nor fail the login
                // and the loop moves on to the next row.
                if (!int.TryParse(Net2Encryption.RijndaelDecrypt(dbRights).Substring(0, 15), out validUserId))
                {
                    validUserId = -1;
                }
                if (validUserId >= 0 && calcPasswordHash == hashStored)
                {
                    return new LoginUserDetails()
                    {
                        userId = userId,
                        userGuid = userGuid,
                        firstname = firstname,
                        middlename = middlename,
                        surname = surname,
                        dbRights = dbRights,
                        EmailAddress = emailAddress,
                        displayName = displayname
                    };
                }
                // are the passwords bad? If they are, populate valid userId
                else if (validUserId >= 0)
                {
                    // A wrong password on a row with readable rights ends the search at once, and
                    // validUserId stays set for the caller's failed-attempt recording.
                    return null;
                }
            }
           // Reached when no row matched or none had readable rights; -1 tells the caller there is
           // no operator to count a failure against.
           validUserId = -1; 
           return null;
        }

        /// <summary>
        /// Returns the operator level held after the first 15 characters of the decrypted rights,
        /// but only when those first 15 characters equal userId. Example: decrypted text of
        /// fourteen zeros, then 5, then 3 gives level 3 for userId 5 and -1 for any other userId.
        /// Text shorter than 16 characters, a parse failure or any exception during decryption all
        /// give -1.
        /// </summary>
        internal static int GetOperatorLevel(int userId, string rights)
        {
            int result = -1;
            try
            {
                string decryptedRights = Encryption.DecryptFromText2(rights);
                if (decryptedRights.Length >= 16 && userId == int.Parse(decryptedRights.Substring(0, 15)))
                {
                    result = int.Parse(decryptedRights.Substring(15));
                }
            }
            catch
            {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Checks an MFA code and updates the challenge's state. VerifyMFA runs first, and then the
        /// token's info is fetched and used without a null check, so the manager must still hold
        /// the token. Each call adds one attempt. When a failed attempt brings the count to
        /// MaxChallengeAttempts (with a maximum of 3, the third failure), the operator is locked
        /// out and the token is removed, unless suppressLockout is set.
        /// </summary>
        private static bool ValidateMFA(int userID, MfaType mfaType, string code, string challengeToken, bool suppressLockout)
        {
            bool result = _mfaProvider.VerifyMFA(userID, mfaType, code, suppressLockout);

            MfaChallengeInfo challengeInfo = MfaChallengeTokenManager.Instance.GetTokenInfo(Guid.Parse(challengeToken));

            challengeInfo.IsCompleted = result;

            challengeInfo.ChallengeAttempts += 1;

            if (!challengeInfo.IsCompleted && challengeInfo.ChallengeAttempts >= _mfaProvider.MaxChallengeAttempts && !suppressLockout)
            {
                _mfaProvider.LockoutUser(challengeInfo.OperatorId);
                MfaChallengeTokenManager.Instance.RemoveToken(Guid.Parse(challengeToken));
            }

            return result;
        }

        /// <summary>
        /// Runs on every OK result, so the operator's failed-login count restarts from zero.
        /// </summary>
        private static void ResetFailedLoginAttempts(int userID)
        {
            string sql = "UPDATE NET2_Operator SET NumberOfFailedUserLogins=0 WHERE OperatorID=@OperatorID";
            SqlParameter[] param = new SqlParameter[1];
            param[0] = new SqlParameter("@OperatorID", System.Data.SqlDbType.Int)
            {
                Value = userID
            };
            DataProvider.ExecuteNonQuery(param, sql);
        }

        /// <summary>
        /// Stores a combined salt-and-hash password and the rights for an operator. For an ID above
        /// 0 it also sets ControlType, LogonRequestsMobile and the mobile profile and permission
        /// columns. It picks the IsTemp permission when the level in the rights (characters from 15
        /// on) is 0, and the IsSample one otherwise. Operator 0, written by SetupNewDatabase, skips
        /// that lookup and those columns.
        /// </summary>
        private static void SetOperatorPassword(int userID, string password, string rights)
        {
            int mobilePermissionID = 0;
            if (userID > 0)
            {
                if (int.Parse(Encryption.DecryptFromText2(rights).Substring(15)) == 0)
                {
                    mobilePermissionID = DataProvider.ExecuteScalar("SELECT TOP 1 MobilePermissionID FROM NET2_MobilePermissions WHERE IsTemp = 1", -1); 
                }
                else
                {
                    mobilePermissionID = DataProvider.ExecuteScalar("SELECT TOP 1 MobilePermissionID FROM NET2_MobilePermissions WHERE IsSample = 1", -1);
                }
            }

            // The first batch marks the operator to change password on logon only while
            // NET2_RevisionLog is empty. It also fills a null UserName with the operator ID as
            // text, so operator 0 can then be found under the name 0.
            string sql = string.Format("UPDATE NET2_Operator SET ShouldUserChangePasswordOnLogon = CASE WHEN (SELECT COUNT(*) FROM NET2_RevisionLog) = 0 THEN 1 ELSE ShouldUserChangePasswordOnLogon END WHERE OperatorID={0}", userID) +
                "; " + string.Format("UPDATE NET2_Operator SET UserName=CASE WHEN UserName IS NULL THEN CONVERT(NVARCHAR(256), OperatorID) ELSE UserName END WHERE OperatorID={0}", userID) + ";";
            DataProvider.ExecuteNonQuery(sql);

            // Password and rights go in as parameters, and a null for either is written as a
            // database NULL.
            sql = "UPDATE NET2_Operator SET Password=@Password" +
                                             ",UserRights=@UserRights" +
                                             ",UserCanChangePassword=1";
            if (userID > 0)
            {
                sql += string.Format(",ControlType = 2, LogonRequestsMobile = 1, PreferredMobileProfileID = NULL, MobilePermissionID = " + mobilePermissionID);
            }
            sql += string.Format(" WHERE OperatorID={0}", userID);

            SqlParameter[] param = new SqlParameter[2];
            param[0] = new SqlParameter("@Password", System.Data.SqlDbType.NVarChar)
            {
                Value = (object)password ?? DBNull.Value
            };
            param[1] = new SqlParameter("@UserRights", System.Data.SqlDbType.NVarChar)
            {
                Value = (object)rights ?? DBNull.Value
            };
            DataProvider.ExecuteNonQuery(param, sql);
        }

        /// <summary>
        /// Sets up operator 0 on a new system. A fresh salt and the hash of password are stored
        /// together in the salt-then-hash layout that the password lookup splits at half length.
        /// emailAddress must not be null, because SetOperatorEmailAddress trims it.
        /// </summary>
        public static void SetupNewDatabase(string password, string rights, string emailAddress)
        {
            string passwordHash;
            string salt = Net2Encryption.SHA256CreateSalt();
            passwordHash = Net2Encryption.SHA256CreatePasswordHash(salt, password);
            SetOperatorPassword(0, salt + passwordHash, rights);
            SetOperatorEmailAddress(emailAddress);
            return;
        }

        private static void SetOperatorEmailAddress(string emailAddress)
        {
            string sql = "UPDATE NET2_Operator SET EmailAddress = @EmailAddress WHERE OperatorID = 0";
            SqlParameter[] param = new SqlParameter[1];
            param[0] = new SqlParameter("@EmailAddress", System.Data.SqlDbType.NVarChar)
            {
                Value = emailAddress.Trim()
            };
            DataProvider.ExecuteNonQuery(param, sql);
        }

        /// <summary>
        /// Returns the encrypted rights text for userID; the row must exist, because Rows[0] is
        /// read directly.
        /// </summary>
        private static string GetRights(int userID)
        {
            string sql = string.Format("SELECT * FROM NET2_Operator WHERE OperatorID = {0}", userID);
            System.Data.DataSet ds = DataProvider.GetDataSet(sql);
            return ds.Tables[0].Rows[0]["UserRights"].ToString();
        }

        /// <summary>
        /// A system counts as new only when operator 0 exists, has no password (empty or NULL) and
        /// has decrypted rights at least 16 characters long holding level 0 after the first 15
        /// characters. A missing operator 0, a password that is set or rights that are shorter all
        /// give false.
        /// </summary>
        public static bool IsNewSystem()
        {
            object operatorPassword;
            object operatorRights;
            bool isNewSystem = false;
            string sql = String.Format("SELECT * FROM NET2_Operator WHERE OperatorID = {0}", 0);
            System.Data.DataSet ds = DataProvider.GetDataSet(sql);

            if (ds.Tables[0].Rows.Count == 0)
            {
                return false;
            }
            operatorPassword = ds.Tables[0].Rows[0]["Password"];
            operatorRights = ds.Tables[0].Rows[0]["UserRights"];

            // DBNull.Value.ToString() is empty, so the first test already covers a NULL password.
            if (string.IsNullOrEmpty(operatorPassword.ToString()) || operatorPassword == DBNull.Value)
            {
                string decryptedRights = Encryption.DecryptFromText2((string)operatorRights);
                if (decryptedRights.Length >= 16)
                {
                    return int.Parse(decryptedRights.Substring(15)) == 0;
                }
            }
            return isNewSystem;
        }

        /// <summary>
        /// Handles one login request and returns both the result code and the XmlMessage sent back
        /// to the client. Without a challenge token it checks username and password. With a token
        /// it resolves the operator from the token alone, and username and password are not
        /// checked.
        /// </summary>
        internal static ClientLoginResult AttemptOperatorLogin(string username, string password, string challengeToken, string mfaCode, string mfaType, string emailAddress, bool isServerClient)
        {
            XmlMessage clientInfo = new XmlMessage();
            LoginUserDetails loginUserDetails = null;
            string modifiedAppID;
            int validOperatorFoundUserID = -1;

            if (!string.IsNullOrEmpty(challengeToken))
            {
                loginUserDetails = LookupUserFromDatabase(challengeToken);
            }
            else
            {
                // Setup runs before the lookup, so on a new system the password just supplied is
                // the one that operator 0's login is checked against.
                if (IsNewSystem())
                {
                    // Operator 0's existing rights are written back unchanged along with the new
                    // password.
                    modifiedAppID = GetRights(0);
                    SetupNewDatabase(password, modifiedAppID, emailAddress);
                }
                
                loginUserDetails = LookupUserFromDatabase(username, password, out validOperatorFoundUserID);
            }

            // Lockout is checked before the credentials, so a locked operator gets USER_DISABLED
            // whether or not the password matched.
            int lockoutUserId = loginUserDetails != null ? loginUserDetails.userId : validOperatorFoundUserID;
            if (lockoutUserId >= 0 && _mfaProvider.IsOperatorLockedOut(lockoutUserId))
            {
                clientInfo.SetValue("LoginResult", ((int)LoginResult.LOGIN_RESULT_USER_DISABLED).ToString());

                var clientLoginResultB = new ClientLoginResult
                {
                    XmlMessage = clientInfo,
                    LoginResult = LoginResult.LOGIN_RESULT_USER_DISABLED
                };
                return clientLoginResultB;
            }

            if (loginUserDetails == null)
            {
                clientInfo.SetValue("LoginResult", ((int)LoginResult.LOGIN_RESULT_INVALID_USERNAME_PASSWORD_DETAILS).ToString());
                // In the token path validOperatorFoundUserID stays -1, so a failed token lookup
                // records no attempt. The async recording is waited on synchronously, so it has
                // finished before the reply is returned.
                if (validOperatorFoundUserID >= 0)
                {
                    _mfaProvider.RecordFailedLoginAttemptAsync(validOperatorFoundUserID).GetAwaiter().GetResult();
                }
                
                var clientLoginResultA = new ClientLoginResult
                {
                    XmlMessage = clientInfo,
                    LoginResult = LoginResult.LOGIN_RESULT_INVALID_USERNAME_PASSWORD_DETAILS
                };
                return clientLoginResultA;
            }

            // When MFA is not required, the password check alone is enough. The reply carries the
            // profile fields and the level from GetOperatorLevel, which is -1 if the rights don't
            // belong to this operator. USERNAME echoes the name as supplied, not the stored one.
            if (!_mfaProvider.IsMFARequired(loginUserDetails.userId))
            {
                int operatorLevel = GetOperatorLevel(loginUserDetails.userId, loginUserDetails.dbRights);

                clientInfo.SetValue("UserId", loginUserDetails.userId.ToString());
                clientInfo.SetValue("USER_GUID", loginUserDetails.userGuid);
                clientInfo.SetValue("USERNAME", username);
                clientInfo.SetValue("FIRST_NAME", loginUserDetails.firstname);
                clientInfo.SetValue("MIDDLE_NAME", loginUserDetails.middlename);
                clientInfo.SetValue("SURNAME", loginUserDetails.surname);
                clientInfo.SetValue("EMAIL_ADDRESS", loginUserDetails.EmailAddress);
                clientInfo.SetValue("OperatorLevel", operatorLevel.ToString());
                clientInfo.SetValue("LoginResult", ((int)LoginResult.LOGIN_RESULT_OK).ToString());

                ResetFailedLoginAttempts(loginUserDetails.userId);

                var clientLoginResultC = new ClientLoginResult
                {
                    XmlMessage = clientInfo,
                    LoginResult = LoginResult.LOGIN_RESULT_OK
                };
                return clientLoginResultC;
            }
            else
            {
                if (!string.IsNullOrEmpty(challengeToken))
                {
                    // Both checks run before either result is tested, so a code is verified and
                    // counted against the challenge even when the token is not valid for this
                    // operator. mfaType must be an integer string, or int.Parse throws.
                    var isValid = MfaChallengeTokenManager.Instance.ValidateToken(Guid.Parse(challengeToken), loginUserDetails.userId);

                    bool isMFAverified = ValidateMFA(loginUserDetails.userId, (MfaType)int.Parse(mfaType), mfaCode, challengeToken, false);

                    if (isValid && isMFAverified)
                    {
                        // New-system setup is repeated here with the password sent in this second
                        // request, and the reply then carries the supplied email address.
                        bool isNewSystem = IsNewSystem();

                        string newRights = loginUserDetails.dbRights;
                        if (isNewSystem)
                        {
                            newRights = GetRights(0);
                            SetupNewDatabase(password, newRights, emailAddress);
                        }

                        int operatorLevel = GetOperatorLevel(loginUserDetails.userId, newRights);

                        clientInfo.SetValue("UserId", loginUserDetails.userId.ToString());
                        clientInfo.SetValue("USER_GUID", loginUserDetails.userGuid);
                        clientInfo.SetValue("USERNAME", username);
                        clientInfo.SetValue("FIRST_NAME", loginUserDetails.firstname);
                        clientInfo.SetValue("MIDDLE_NAME", loginUserDetails.middlename);
                        clientInfo.SetValue("SURNAME", loginUserDetails.surname);
                        clientInfo.SetValue("EMAIL_ADDRESS", isNewSystem ? emailAddress : loginUserDetails.EmailAddress);
                        clientInfo.SetValue("OperatorLevel", operatorLevel.ToString());
                        clientInfo.SetValue("LoginResult", ((int)LoginResult.LOGIN_RESULT_OK).ToString());

                        ResetFailedLoginAttempts(loginUserDetails.userId);

                        var clientLoginResultD = new ClientLoginResult
                        {
                            XmlMessage = clientInfo,
                            LoginResult = LoginResult.LOGIN_RESULT_OK
                        };
                        return clientLoginResultD;
                    }
                    else
                    {
                        // Read after ValidateMFA, so the flag reflects a lockout that ValidateMFA
                        // may have just applied.
                        bool isLocked = _mfaProvider.IsOperatorLockedOut(loginUserDetails.userId);

                        clientInfo.SetValue("LOCKEDOUT", isLocked ? "Y" : "N");
                        clientInfo.SetValue("LoginResult", ((int)LoginResult.LOGIN_RESULT_MFA_INVALID).ToString());

                        var clientLoginResultE = new ClientLoginResult
                        {
                            XmlMessage = clientInfo,
                            LoginResult = LoginResult.LOGIN_RESULT_MFA_INVALID
                        };
                        return clientLoginResultE;
                    }
                }

                // First step of an MFA login. A new challenge token is issued for this operator
                // and returned with the enabled MFA methods and whether the operator has an email
                // set up. A later call that passes the token back, with mfaCode and mfaType, takes
                // the token branch above.
                bool accountLocked = _mfaProvider.IsOperatorLockedOut(loginUserDetails.userId);
                bool isFirstTimeAppAuth = _mfaProvider.IsFirstTimeAppAuth(loginUserDetails.userId);

                Guid newChallengeToken = MfaChallengeTokenManager.Instance.GenerateToken(loginUserDetails.userId);
                MfaSettings mfaSettings = _mfaProvider.GetMFASettings();

                clientInfo.SetValue("LOCKEDOUT", accountLocked ? "Y" : "N");
                clientInfo.SetValue("FIRST_TIME_APP_AUTH", isFirstTimeAppAuth ? "Y" : "N");
                clientInfo.SetValue("UserId", loginUserDetails.userId.ToString());
                clientInfo.SetValue("USERNAME", username);
                clientInfo.SetValue("MFA_EMAIL_ENABLED", mfaSettings.EmailMFA_Enabled ? "Y" : "N");
                clientInfo.SetValue("MFA_APP_ENABLED", mfaSettings.AppMFA_Enabled ? "Y" : "N");
                clientInfo.SetValue("CHALLENGE_TOKEN", newChallengeToken.ToString());
                bool doesOperatorHaveMfaEmail = _mfaProvider.OperatorHasEmail(loginUserDetails.userId);
                clientInfo.SetValue("EMAIL_SET_UP", doesOperatorHaveMfaEmail ? "Y" : "N");
                clientInfo.SetValue("LoginResult", ((int)LoginResult.LOGIN_RESULT_MFA_REQUIRED_BY_OPERATOR).ToString());

                var mFARequired = new ClientLoginResult
                {
                    XmlMessage = clientInfo,
                    LoginResult = LoginResult.LOGIN_RESULT_MFA_REQUIRED_BY_OPERATOR
                };
                return mFARequired;
            }
        }
    }
}
