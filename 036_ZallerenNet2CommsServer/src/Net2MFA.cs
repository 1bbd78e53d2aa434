using log4net;
using OtpNet;
using Zalleren.Net2.Utils;
using QRCoder;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using static QRCoder.QRCodeGenerator;

namespace Zalleren.Net2.CommsServer
{
    public class Net2MFA : INet2MFAProvider
    {
        private string _cryptoSalt;
        /// <summary>
        /// Serialises the one-time salt lookup or creation across all instances, since every
        /// instance encrypts with the same site-wide salt.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly object _concurrentQRCodeLock = new object();
        private static readonly object _concurrentMfaCodeGenLock = new object();
        private static readonly object _concurrentSaltGenLock = new object();
        /// <summary>
        /// Email codes use a 90 second step, and this window also accepts the step before the
        /// current one. A code can therefore be accepted for up to about 180 seconds after it is
        /// sent.
        /// </summary>
        private static VerificationWindow _emailVerificationWindow = new VerificationWindow(1, 0);
        /// <summary>
        /// App codes are accepted only in the current 30 second step, with no step before or after.
        /// </summary>
        private static VerificationWindow _appVerificationWindow = new VerificationWindow(0, 0);
        private readonly string _issuer = "Access_Commander|Net2";
        /// <summary>
        /// The third failed attempt locks the account (see RecordFailedLoginAttemptAsync).
        /// </summary>
        private readonly int _maxChallengeAttempts = 3;
        private EmailHandler _emailHander = new EmailHandler();
        public Net2MFA()
        {
            // The salt must be loaded before any encrypt or decrypt call, because it is the
            // entropy for ProtectedData. A different salt makes every stored secret undecryptable.
            _cryptoSalt = LoadOrCreateCryptoSalt();
        }

        public int MaxChallengeAttempts { get { return _maxChallengeAttempts; } }

        /// <summary>
        /// Email: writes a fresh secret on every call. This replaces the stored one, so any earlier
        /// emailed code stops validating. App: creates the secret only when it is missing or cannot
        /// be decrypted. Returns the obscured address for email, "1" for a newly created app
        /// secret, otherwise "".
        /// </summary>
        public string GenerateMFA(int userId, MfaType mfaType, string email = "")
        {
            string obscuredEmail = "";
            if (mfaType == MfaType.Email)
            {
                string secureCode = GenerateSecretKey();
                // The secret is stored before the code is sent, so VerifyMFA can check the code
                // against the same secret.
                EncryptAndStoreSecret(MfaType.Email, secureCode, userId);
                // 8 digits over a 90 second step. VerifyMFA must use the same 90/8 values or every
                // email code fails.
                string code = GenerateMFA_Code(secureCode, 90, 8);

                string productName = RegistryFunctions.ReadStringFromRegistry("SOFTWARE\\Zalleren\\Net2 Commander", "ProductName");

                if (string.IsNullOrWhiteSpace(email))
                {
                    DataSet ds = DataProvider.GetDataSet($"SELECT emailAddress, userName FROM dbo.tblOperator WHERE operatorID = {userId}");
                    email = ds.Tables[0].Rows[0]["emailAddress"].ToString();
                    string userName = ds.Tables[0].Rows[0]["userName"].ToString();

                    _logger.Info("Email Address for user id:  {email}");

                    // A send failure is only logged. The new secret stays stored and the obscured
                    // address is still returned.
                    try
                    {
                        _emailHander.SendEmailAsync("NET2 Commander Email Authentication",
                                                    new[] { email },
                                                    new System.Collections.Generic.Dictionary<string, string> {
                                                            { "code", code}, { "name", userName }, { "productName", productName}}).GetAwaiter().GetResult();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex.Message);
                    }
                }
                else
                {
                    string name = DataProvider.GetDataSet($"SELECT emailAddress, userName FROM dbo.tblOperator WHERE operatorID = {userId}").Tables[0].Rows[0]["userName"].ToString();

                    _logger.Info("Email provided when generating MFA:  {email}");
                    try
                    {
                        _emailHander.SendEmailAsync("NET2 Commander Email Authentication",
                                                    new[] { email },
                                                    new System.Collections.Generic.Dictionary<string, string> {
                                                                { "code", code}, { "name", name }, { "productName", productName}}).GetAwaiter().GetResult();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex.Message);
                    }
                }
                obscuredEmail = _emailHander.ObscureEmail(email);
            }

            if (mfaType == MfaType.ThirdPartyApp)
            {
                //if the secret isn't there we need to generate it for this operator
                if (string.IsNullOrEmpty(DataProvider.GetDataSet($"SELECT appMFACodeSecretEncrypted FROM dbo.tblOperator WHERE operatorID = {userId}").Tables[0].Rows[0]["appMFACodeSecretEncrypted"].ToString()))
                {
                    _logger.InfoFormat("AppMFA is enabled, and the operator with id {0} has no appMFACodeSecret, so we need to generate it", Array.Empty<object>());

                    //we generate the secret code and store it
                    string secureCode = GenerateSecretKey();

                    _logger.InfoFormat("AppMFACode secret Stored for operator with id:  {0}", Array.Empty<object>());

                    EncryptAndStoreSecret(MfaType.ThirdPartyApp, secureCode, userId);

                    //also because the new login challenge will contain a timestamp code for appAuth, we need to make sure we don't reject it, if they
                    //had previously used that code because before they had appMFAOnly, so would have not been able to use that specific code.
                    DataProvider.ExecuteNonQuery($"UPDATE dbo.tblOperator SET dateLastPassedMFAauth = NULL WHERE operatorID = {userId}");
                    _logger.InfoFormat("MFA timestamp reset for the new appMFACodeSecret", Array.Empty<object>());
                    obscuredEmail = "1";
                }
                else
                {
                    //we need to check it is valid, and if it errors with an encryption exception, we reset it
                    try
                    {
                        // The decrypted value is discarded. This call only proves that the stored
                        // secret can be decrypted on this machine with the current salt.
                        DecryptSecret(mfaType, userId);
                    }
                    catch (Exception)
                    {
                        // ProtectedData with LocalMachine scope fails on another machine or with
                        // another salt. The old secret cannot be recovered, so the operator has to
                        // enrol the app again with a new QR code.
                        _logger.Info("Reset app secret as problem decrypting");
                        //we need to reset it as it must have been encrypted for a different machine so cannot be used
                        string secureCode = GenerateSecretKey();

                        _logger.InfoFormat("AppMFACode secret Stored for operator with id:  {0}", Array.Empty<object>());

                        EncryptAndStoreSecret(MfaType.ThirdPartyApp, secureCode, userId);

                        //also because the new login challenge will contain a timestamp code for appAuth, we need to make sure we don't reject it, if they
                        //had previously used that code because before they had appMFAOnly, so would have not been able to use that specific code.
                        ResetMFA_Timestamp(userId, true);
                    }
                }
            }

            return obscuredEmail;
        }

        public bool VerifyMFA(int userId, MfaType mfaType, string code, bool suppressLockout = false)
        {
            _logger.InfoFormat("VerifyMFA called through old API", Array.Empty<object>());
            // Throws if no secret of this type was stored, because an empty string cannot be
            // decoded as base64 or decrypted.
            string otpSecret = DecryptSecret(mfaType, userId);

            bool codeVerified = false;
            // An MfaType other than Email or ThirdPartyApp leaves codeVerified false.
            if (mfaType == MfaType.Email)
            {
                _logger.InfoFormat("Validating email code", Array.Empty<object>());
                codeVerified = ValidateCode(otpSecret, code, _emailVerificationWindow, 90, 8);
            }
            else if (mfaType == MfaType.ThirdPartyApp)
            {
                _logger.InfoFormat("Validating app code", Array.Empty<object>());
                codeVerified = ValidateCode(otpSecret, code, _appVerificationWindow, 30, 6);
            }

            _logger.InfoFormat("Code verified: {0}", codeVerified);
            if (codeVerified)
            {
                //since the code was verified, it's a good login, so we'll reset the failed login attempts counter
                if (mfaType == MfaType.ThirdPartyApp)
                {
                    //we know this is the first login from the app, so the user doesn't see an error
                    DataProvider.ExecuteNonQuery($"UPDATE dbo.tblOperator SET appFirstTimeAuthCompleted = 0 WHERE operatorID = {userId}");
                }

                // The timestamp is written in UTC, and IsMFARequired and IsOperatorLockedOut
                // compare it against the time since the last pass. A pass also resets the
                // failed-attempt count used by RecordFailedLoginAttemptAsync.
                DataProvider.ExecuteNonQuery(String.Format("UPDATE dbo.tblOperator SET dateLastPassedMFAauth = '{0}', numFailedMFALogins = 0 WHERE operatorID = {1}", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"), userId));
            }

            return codeVerified;
        }

        /// <summary>
        /// Creates the MFA "URI" to generate the MFA QR code.
        /// otpauth://{TYPE}/{LABEL}?{PARAMETERS}
        /// Used to generate MFA code for 3rd party apps. Never MFA email code.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public string CreateQR_Code(int userId)
        {
            return Create_MFA_URI(userId);
        }

        /// <summary>
        /// Can be called from management station when a users email address is updated so the last login does not succeed.
        /// Or called after MFA to prevent same last challenge code being used twice if another challenge is sent too soon.
        /// </summary>
        /// <param name="userId"></param>
        public void ResetMFA_Timestamp(int userId, bool resetFirstUseFlag)
        {
            _logger.InfoFormat("Stamp reset called", Array.Empty<object>());
            _logger.InfoFormat("resetFirstUseFlag = {0}", resetFirstUseFlag);
            if (resetFirstUseFlag == true)
            {
                // The bool is written as text ('True'), which SQL Server converts to 1 for a bit
                // column. IsFirstTimeAppAuth then reports true.
                DataProvider.ExecuteNonQuery(String.Format("UPDATE dbo.tblOperator SET appFirstTimeAuthCompleted = '{0}' WHERE operatorID = {1}", resetFirstUseFlag, userId));
            }

            // With no last-pass time, IsMFARequired treats the operator as needing MFA on the next
            // check.
            DataProvider.ExecuteNonQuery($"UPDATE dbo.tblOperator SET dateLastPassedMFAauth = NULL WHERE operatorID = {userId}");
        }

        public bool OperatorHasEmail(int userId)
        {
            var hasEmailObj = DataProvider.GetDataSet($"select case when (emailAddress is not null) and (emailAddress <> '') THEN 1 ELSE 0 END AS hasEmail from tblOperator where (operatorId = {userId})").Tables[0].Rows[0]["hasEmail"];

            // The query always yields 0 or 1 for an existing operator. If the operator does not
            // exist, Rows[0] throws.
            if (hasEmailObj != DBNull.Value && Convert.ToInt32(hasEmailObj) > 0)
            {
                return true;
            }
            return false;
        }

        private string Create_MFA_URI(int userId, OtpNet.OtpType otpType = OtpNet.OtpType.Totp)
        {
            DataSet ds = DataProvider.GetDataSet($"SELECT b.appMFACodeSecretEncrypted, b.emailAddress, b.userName FROM dbo.tblSite a, dbo.tblOperator b WHERE b.operatorID = {userId}");

            string appMFACodeSecretEncrypted = ds.Tables[0].Rows[0]["appMFACodeSecretEncrypted"].ToString();
            string name = ds.Tables[0].Rows[0]["userName"].ToString();

            // No app secret means there is nothing to enrol, so an empty string is returned and no
            // QR image is made.
            if (string.IsNullOrEmpty(appMFACodeSecretEncrypted))
            {
                return "";
            }
            else
            {
                appMFACodeSecretEncrypted = DecryptSecret(MfaType.ThirdPartyApp, userId);
                // SHA1, 6 digits and a 30 second period must match the app branch of ValidateCode.
                // Otherwise the codes the authenticator shows will never verify.
                OtpUri otpUri = new OtpUri(otpType, appMFACodeSecretEncrypted, name, _issuer,
                    OtpHashMode.Sha1, 6, 30, 0);

                return Create_QR_From_URI(otpUri);
            }
        }

        /// <summary>
        /// Creates the MFA QR code bitmap image as a base64 encoded string.
        /// </summary>
        /// <param name="otpUri"></param>
        /// <returns></returns>
        private string Create_QR_From_URI(OtpUri otpUri, int pixelSize = 2)
        {
            // All QR rendering goes through one lock, so only one bitmap is built at a time.
            lock (_concurrentQRCodeLock)
            {
                QRCodeGenerator qrGenerator = new QRCodeGenerator();
                // ECC level Q lets the code tolerate about a quarter of the image being damaged
                // when scanned.
                QRCodeData qrCodeData = qrGenerator.CreateQrCode(otpUri.ToString(), ECCLevel.Q);
                QRCode qrCode = new QRCode(qrCodeData);
                using (Bitmap imgQr = qrCode.GetGraphic(pixelSize))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // BMP is uncompressed, so the base64 text is larger than PNG would be.
                        // Callers must decode it as a bitmap.
                        imgQr.Save(ms, ImageFormat.Bmp);
                        return Convert.ToBase64String(ms.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Decrypts the MFA secret stored in the database which is encrypted per machine, by retrieving encrypted email or app secret from the database.
        /// </summary>
        /// <param name="mfaType"></param>
        /// <param name="UserId"></param>
        /// <returns>The secret used to generate the MFA code.</returns>
        private string DecryptSecret(MfaType mfaType, int UserId)
        {
            string encryptedSecretText = "";
            if (mfaType == MfaType.Email)
                encryptedSecretText = DataProvider.GetDataSet($"SELECT emailMFACodeSecretEncrypted from [dbo].[tblOperator] WHERE operatorID = {UserId}").Tables[0].Rows[0]["emailMFACodeSecretEncrypted"].ToString();
            else if (mfaType == MfaType.ThirdPartyApp)
                encryptedSecretText = DataProvider.GetDataSet($"SELECT appMFACodeSecretEncrypted from [dbo].[tblOperator] WHERE operatorID = {UserId}").Tables[0].Rows[0]["appMFACodeSecretEncrypted"].ToString();

            byte[] encryptedSecretBytes = Convert.FromBase64String(encryptedSecretText);
            byte[] entropyBytes = Encoding.UTF8.GetBytes(_cryptoSalt);
            // LocalMachine scope ties decryption to this machine. Together with the salt entropy,
            // this means a database copied to another server cannot decrypt its secrets.
            byte[] secretBytes = ProtectedData.Unprotect(encryptedSecretBytes, entropyBytes, DataProtectionScope.LocalMachine);
            return Encoding.UTF8.GetString(secretBytes);
        }

        /// <summary>
        /// Encrypts the MFA secret stored in the database which is encrypted per machine, storing encrypted email or app code secret in the database.
        /// </summary>
        /// <param name="mfaType"></param>
        /// <param name="secretValue"></param>
        /// <param name="UserId"></param>
        private void EncryptAndStoreSecret(MfaType mfaType, string secretValue, int UserId)
        {
            byte[] secretBytes = Encoding.UTF8.GetBytes(secretValue);
            byte[] entropyBytes = Encoding.UTF8.GetBytes(_cryptoSalt);
            // Encrypt and decrypt must share the scope and the UTF-8 salt bytes, or Unprotect
            // throws.
            byte[] encryptedSecretBytes = ProtectedData.Protect(secretBytes, entropyBytes, DataProtectionScope.LocalMachine);
            string encryptedSecretText = Convert.ToBase64String(encryptedSecretBytes);
            if (mfaType == MfaType.Email)
            {
                DataProvider.ExecuteNonQuery($"UPDATE dbo.tblOperator SET [emailMFACodeSecretEncrypted] = '{encryptedSecretText}' WHERE operatorID = {UserId}");
            }
            else if (mfaType == MfaType.ThirdPartyApp)
            {
                DataProvider.ExecuteNonQuery($"UPDATE dbo.tblOperator SET [appMFACodeSecretEncrypted] = '{encryptedSecretText}' WHERE operatorID = {UserId}");
            }
        }

        /// <summary>
        /// Generate a base32 secret key (20 bytes used for each client, set in database) for generating the TOTP MFA codes (google authenticator)
        /// </summary>
        /// <returns>The base32 string representation of the secret key used to generate the MFA code.</returns>
        private string GenerateSecretKey(int length = 20)
        {
            // 20 random bytes encode to 32 base32 characters. That text is what gets encrypted and
            // what the authenticator receives in the URI.
            return Base32Encoding.ToString(KeyGeneration.GenerateRandomKey(length));
        }

        /// <summary>
        /// Generates the MFA code (common algorthmn between TOTP email, and TOTP MFA code).
        /// </summary>
        /// <param name="base32Secret"></param>
        /// <param name="step"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        private string GenerateMFA_Code(string base32Secret, int step = 30, int digits = 6)
        {
            lock (_concurrentMfaCodeGenLock)
            {
                // Builds the generator from the stored base32 text, so the same secret and step
                // produce the same code inside one step.
                var otp = new OtpNet.Totp(OtpNet.Base32Encoding.ToBytes(base32Secret), step: step, mode: OtpNet.OtpHashMode.Sha1, totpSize: digits);

                string totp = otp.ComputeTotp(); ;

                return totp;
            }
        }

        /// <summary>
        /// Used to verify challenge coming back from MFA for email MFA code, or 3rd party app MFA code.
        /// </summary>
        /// <param name="base32Secret">Stored secret value used to generate MFA code.</param>
        /// <param name="code">Code returned from login challenge.</param>
        /// <param name="verificationWindow">Window where the code challenge is valid.</param>
        /// <param name="step">Code has been generated over 30 second intervals. Email uses 1.5 mins, and the app uses the default 30 secs.</param>
        /// <param name="digits">Digits used when generating the challenge.</param>
        /// <returns></returns>
        private bool ValidateCode(string base32Secret, string code, VerificationWindow verificationWindow, int step = 30, int digits = 6)
        {
            var otp = new Totp(OtpNet.Base32Encoding.ToBytes(base32Secret), step: step, mode: OtpNet.OtpHashMode.Sha1, totpSize: digits);
            long timeStepMatched = 0;
            // The matched step is not used. Only the true/false result matters to callers.
            return otp.VerifyTotp(code, out timeStepMatched, verificationWindow);
        }

        /// <summary>
        /// Gets the settings from tblsite and returns them in a custom struct
        /// </summary>
        /// <returns></returns>
        public MfaSettings GetMFASettings()
        {
            MfaSettings mfaSettings = new MfaSettings();
            string strSQL = "SELECT [settingData], [settingName], [sortOrder], [groupName] FROM dbo.tblSite WHERE [settingType] = 'MFA' order by sortOrder asc";
            DataSet ds = DataProvider.GetDataSet(strSQL);
            // Rows are read in sortOrder, so if a setting name appears twice the later row wins.
            // Names that are not listed are ignored.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string settingName = row["settingName"].ToString();
                switch (settingName)
                {
                    case "EmailMFA_Enabled":
                        mfaSettings.EmailMFA_Enabled = ConvertBytes(row["settingData"]) > 0;
                        break;
                    case "AppMFA_Enabled":
                        mfaSettings.AppMFA_Enabled = ConvertBytes(row["settingData"]) > 0;
                        break;
                    case "MFAtimePeriod":
                        mfaSettings.MfaTimePeriod = ConvertBytes(row["settingData"]);
                        break;
                }
            }
            return mfaSettings;
        }

        public bool IsMFARequired(int operatorId)
        {
            //since most commands need to check, we will allow no operator ids
            //the database will not be involved so no issue
            if (operatorId < 0)
                return false;
            string strSQL = "SELECT dbo.tblOperator.operatorID, dbo.tblOperator.emailMFA_Enabled AS emailMFAUser, dbo.tblOperator.appMFA_Enabled AS appMFAUser, dbo.tblSite.emailMFA_Enabled AS emailMFASite, dbo.tblSite.appMFA_Enabled AS appMFASite, dbo.tblSite.MFAtimePeriod AS MFA_Lifetime, dbo.tblOperator.dateLastPassedMFAauth FROM dbo.tblOperator , dbo.tblSite WHERE (dbo.tblSite.settingType = 'MFA') AND (dbo.tblOperator.operatorID = " + operatorId + ")";
            DataSet ds = DataProvider.GetDataSet(strSQL);
            DataRow row = ds.Tables[0].Rows.Cast<DataRow>().FirstOrDefault();
            if (row != null)
            {
                // If either site flag is null, MFA is not required at all.
                if (row["emailMFASite"] == DBNull.Value || row["appMFASite"] == DBNull.Value)
                    return false;

                //if the site is set for global MFA, the user MFA settings are irrelevant and just return set for site mfa options
                bool siteEmailMfaOn = ConvertBytes(row["emailMFASite"]) > 0;
                bool siteAppMfaOn = ConvertBytes(row["appMFASite"]) > 0;

                // A null lifetime becomes 0, and with a site flag on that makes MFA always
                // required.
                long siteMfaTimePeriod = row["MFA_Lifetime"] == DBNull.Value ? 0 : ConvertBytes(row["MFA_Lifetime"]);
                // A null last-pass time counts as 3600. With a lifetime of 1800, 3600 < 1800 is
                // false, so MFA is required.
                int lastPassedMFAauthTime = row["dateLastPassedMFAauth"] == DBNull.Value ? 3600 : (int)(DateTime.UtcNow - Convert.ToDateTime(row["dateLastPassedMFAauth"])).TotalSeconds;
                if (siteEmailMfaOn || siteAppMfaOn)
                {
                    // MFA is required when the last-pass value is at or above the lifetime. For
                    // example, 1800 with a lifetime of 1800 requires MFA, while 1799 does not.
                    return !(lastPassedMFAauthTime < siteMfaTimePeriod); // if the elapased time has passed, msf is required
                }

                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Turns a binary setting into an int. A 1-byte value returns that byte. A value of 4 or
        /// more bytes is read big-endian from its last four bytes. Null, non-binary values and
        /// lengths 2–3 give 0.
        /// </summary>
        private int ConvertBytes(object columnValue)
        {
            if (columnValue != DBNull.Value)
            {
                Byte[] tmpByteArr = columnValue as Byte[];
                if (tmpByteArr != null)
                {
                    if (tmpByteArr.Length == 1)
                    {
                        return tmpByteArr[0];
                    }
                    else if (tmpByteArr.Length >= 4)
                    {
                        // Reverses the array held by the row in place, so a second call on the
                        // same row value reads the bytes in the other order. Example:
                        // {00,00,0E,10} becomes {10,0E,00,00}, which is read as 3600 on
                        // little-endian hardware.
                        Array.Reverse(tmpByteArr);
                        return BitConverter.ToInt32(tmpByteArr, 0);
                    }
                }
            }
            return 0;
        }

        public bool IsOperatorLockedOut(int operatorId)
        {
            // Any count above zero means locked out.
            var lockedOutObj = DataProvider.GetDataSet($"SELECT count(*) as lockout from tblOperator where (operatorId = {operatorId}) and (([AccountLockedOut] = 1) or (DATEDIFF(hour, tblOperator.dateLastPassedMFAauth, GETUTCDATE()) > 2))").Tables[0].Rows[0]["lockout"];
            if (lockedOutObj != DBNull.Value && Convert.ToInt32(lockedOutObj) > 0)
            {
                return true;
            }
            return false;
        }

        public bool IsFirstTimeAppAuth(int operatorId)
        {
            var dataSet = DataProvider.GetDataSet($"SELECT appFirstTimeAuthCompleted FROM dbo.tblOperator WHERE operatorID = {operatorId}");

            //if it returns no rows, its a first time attempt since the table was created, so return true
            if (dataSet.Tables[0].Rows.Count == 0)
                return true;

            var appFirstTimeAuthCompletedObj = dataSet.Tables[0].Rows[0]["appFirstTimeAuthCompleted"];
            if (appFirstTimeAuthCompletedObj != DBNull.Value)
            {
                return Convert.ToInt32(appFirstTimeAuthCompletedObj) == 1;
            }
            return true;
        }

        public void LockoutUser(int operatorId)
        {
            // The lockout time is stored in UTC with milliseconds. This matches the format written
            // in RecordFailedLoginAttemptAsync.
            DataProvider.ExecuteNonQuery($"UPDATE dbo.tblOperator SET AccountLockedOut = 1, dateLockedOutUTC = '{DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff")}' WHERE operatorID = {operatorId}");
        }
        /// <summary>
        /// Async copy of GenerateMFA with the same storage order and rules. The only difference is
        /// that it returns "TPA" instead of "1" for a newly created app secret.
        /// </summary>
        public async Task<string> GenerateMFAAsync(int userId, MfaType mfaType, string email = "")
        {
            string obscuredEmail = "";
            if (mfaType == MfaType.Email)
            {
                string secureCode = GenerateSecretKey();
                // The secret must be stored before the code is computed and sent, as in the sync
                // path.
                await Task.Run(() => EncryptAndStoreSecret(MfaType.Email, secureCode, userId));

                string code = GenerateMFA_Code(secureCode, 90, 8);

                string productName = RegistryFunctions.ReadStringFromRegistry("SOFTWARE\\Zalleren\\Net2 Commander", "ProductName");
                if (string.IsNullOrWhiteSpace(email))
                {
                    DataSet ds = await Task.Run(() => DataProvider.GetDataSet($"SELECT emailAddress, userName FROM dbo.tblOperator WHERE operatorID = {userId}"));
                    email = ds.Tables[0].Rows[0]["emailAddress"].ToString();
                    string userName = ds.Tables[0].Rows[0]["userName"].ToString();

                    _logger.Info("Email Address for user id:  {email}");

                    try
                    {
                        await _emailHander.SendEmailAsync("NET2 Commander Email Authentication",
                                                           new[] { email },
                                                           new System.Collections.Generic.Dictionary<string, string> {
                                                        { "code", code}, { "name", userName }, { "productName", productName}});
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex.Message);
                    }
                    
                }
                else
                {
                    DataSet ds = await Task.Run(() => DataProvider.GetDataSet($"SELECT userName FROM dbo.tblOperator WHERE operatorID = {userId}"));
                    string name = ds.Tables[0].Rows[0]["userName"].ToString();
                    _logger.Info("Email provided when generating MFA:  {email}");

                    try
                    {
                        await _emailHander.SendEmailAsync("NET2 Commander Email Authentication",
                                         new[] { email },
                                         new System.Collections.Generic.Dictionary<string, string> {
                                                                { "code", code}, { "name", name }, { "productName", productName}});
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex.Message);
                    }
                }
                obscuredEmail = _emailHander.ObscureEmail(email);
            }

            if (mfaType == MfaType.ThirdPartyApp)
            {
                DataSet ds = await Task.Run(() => DataProvider.GetDataSet($"SELECT appMFACodeSecretEncrypted FROM dbo.tblOperator WHERE operatorID = {userId}"));
                if (string.IsNullOrEmpty(ds.Tables[0].Rows[0]["appMFACodeSecretEncrypted"].ToString()))
                {
                    _logger.InfoFormat("AppMFA is enabled, and the operator with id 1 has no appMFACodeSecret, so we need to generate it", Array.Empty<object>());

                    //we generate the secret code and store it
                    string appMFACodeSecret = GenerateSecretKey();

                    _logger.InfoFormat("AppMFACode secret Stored for operator with id:  {0}", Array.Empty<object>());
                    
                    await Task.Run(() => EncryptAndStoreSecret(MfaType.ThirdPartyApp, appMFACodeSecret, userId));

                    //also because the new login challenge will contain a timestamp code for appAuth, we need to make sure we don't reject it, if they
                    //had previously used that code because before they had appMFAOnly, so would have not been able to use that specific code.
                    await Task.Run(() => DataProvider.ExecuteNonQuery($"UPDATE dbo.tblOperator SET dateLastPassedMFAauth = NULL WHERE operatorID = {userId}"));
                    _logger.InfoFormat("MFA timestamp reset for the new appMFACodeSecret", Array.Empty<object>());
                    // Callers see "TPA" from this path, where the sync path returns "1" for the
                    // same case.
                    obscuredEmail = "TPA"; // ThirdPartyApp
                }
                else
                {
                    //we need to check it is valid, and if it errors with an encryption exception, we reset it
                    try
                    {
                        await Task.Run(() => DecryptSecret(mfaType, userId));
                    }
                    catch (Exception)
                    {
                        _logger.Info("Reset app secret as problem decrypting");
                        //we need to reset it as it must have been encrypted for a different machine so cannot be used
                        string appMFACodeSecret = GenerateSecretKey();

                        _logger.InfoFormat("AppMFACode secret Stored for operator with id:  {0}", Array.Empty<object>());

                        await Task.Run(() => EncryptAndStoreSecret(MfaType.ThirdPartyApp, appMFACodeSecret, userId));

                        //also because the new login challenge will contain a timestamp code for appAuth, we need to make sure we don't reject it, if they
                        //had previously used that code because before they had appMFAOnly, so would have not been able to use that specific code.
                        await Task.Run(() => ResetMFA_Timestamp(userId, true));
                    }
                }
            }

            return obscuredEmail;
        }

        public async Task<bool> VerifyMFAAsync(int userId, MfaType mfaType, string code)
        {
            _logger.InfoFormat("VerifyMFA called through new async API", Array.Empty<object>());
            // Throws if no secret of this type has been stored.
            string otpSecret = await Task.Run(() => DecryptSecret(mfaType, userId));

            bool codeVerified = false;
            if (mfaType == MfaType.Email)
            {
                _logger.InfoFormat("Validating email code", Array.Empty<object>());
                // The 90/8 values must match the generation in GenerateMFAAsync.
                codeVerified = await Task.Run(() => ValidateCode(otpSecret, code, _emailVerificationWindow, 90, 8));
            }
            else if (mfaType == MfaType.ThirdPartyApp)
            {
                _logger.InfoFormat("Validating app code", Array.Empty<object>());
                codeVerified = await Task.Run(() => ValidateCode(otpSecret, code, _appVerificationWindow, 30, 6));
            }

            _logger.InfoFormat("Code verified async: {0}", codeVerified);
            if (codeVerified)
            {
                //since the code was verified, it's a good login, so we'll reset the failed login attempts counter
                if (mfaType == MfaType.ThirdPartyApp)
                {
                    //we know this is the first login from the app, so the user doesn't see an error
                    await Task.Run(() => DataProvider.ExecuteNonQuery($"UPDATE dbo.tblOperator SET appFirstTimeAuthCompleted = 0 WHERE operatorID = {userId}"));
                }

                await Task.Run(() => DataProvider.ExecuteNonQuery($"UPDATE dbo.tblOperator SET dateLastPassedMFAauth = '{DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")}', numFailedMFALogins = 0 WHERE operatorID = {userId}"));
            }

            return codeVerified;
        }

        /// <summary>
        /// Returns the site-wide salt stored in tblSite, creating one when it is absent or blank. A
        /// GUID in "N" format gives 32 hex characters with no dashes.
        /// </summary>
        private string LoadOrCreateCryptoSalt()
        {
            string dummyCmd = "INSERT INTO[dbo].[tblSite] (settingData, settingType, settingName, cleared, sortOrder, groupName) VALUES({0}, 'System', 'CryptoSalt', 0, 1, '')";
            lock (_concurrentSaltGenLock)
            {
                // Set only on instances that already loaded it. The constructor always reaches the
                // database lookup.
                if (!string.IsNullOrEmpty(_cryptoSalt))
                {
                    return _cryptoSalt;
                }

                string selectSql = "SELECT settingData from [dbo].[tblSite] WHERE settingType = 'System' and settingName = 'CryptoSalt'";
                DataSet ds = DataProvider.GetDataSet(selectSql);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    string salt = ds.Tables[0].Rows[0]["settingData"].ToString();
                    // A blank stored salt is treated as missing, so a new row is inserted next to
                    // it. Secrets encrypted under an earlier salt then fail to decrypt.
                    if (!string.IsNullOrWhiteSpace(salt))
                        return salt;
                }

                Guid saltGuid = Guid.NewGuid();
                string saltStr = saltGuid.ToString("N");

                var commandText = dummyCmd.Replace("{0}", "'" + saltStr + "'");

                // The insert happens inside the lock, so concurrent first calls in this process
                // create only one salt row.
                DataProvider.ExecuteNonQuery(commandText);

                return saltStr;
            }
        }
        /// <summary>
        /// Counts one failed attempt. The attempt that brings the count to _maxChallengeAttempts
        /// also locks the account. For example, with 2 previous failures, 2 + 1 = 3 triggers the
        /// lockout. An unknown operator id changes nothing.
        /// </summary>
        public async Task RecordFailedLoginAttemptAsync(int operatorID)
        {
            var selectSql = $"SELECT numFailedMFALogins FROM dbo.tblOperator WHERE operatorID = {operatorID}";
            var lockoutSql = $"UPDATE dbo.tblOperator SET numFailedMFALogins = numFailedMFALogins + 1, AccountLockedOut = 1, dateLockedOutUTC = '{DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff")}' WHERE operatorID = {operatorID}";
            var updateSql = $"UPDATE dbo.tblOperator SET numFailedMFALogins = numFailedMFALogins + 1 WHERE operatorID = {operatorID}";
            var ds = await Task.Run(() => DataProvider.GetDataSet(selectSql));

            if (ds.Tables[0].Rows.Count > 0)
            {
                // The count is read and then updated in two separate steps, so the check uses the
                // value as it was before this increment.
                if ((Convert.ToInt32(ds.Tables[0].Rows[0]["numFailedMFALogins"]) + 1) >= _maxChallengeAttempts)
                {
                    await Task.Run(() => DataProvider.ExecuteNonQuery(lockoutSql));
                }
                else
                {
                    await Task.Run(() => DataProvider.ExecuteNonQuery(updateSql));
                }
            }
        }
    }
}
