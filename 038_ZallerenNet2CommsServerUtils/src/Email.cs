using Microsoft.Win32;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;
using log4net;
using System;
using System.Net.Mail;
using System.Reflection;

namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// <para>Summary description for Email.</para>
    /// </summary>
    public class Email
    {
        #region Private Fields
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// <para>Constructor.</para>
        /// </summary>
        public Email()
        {
            // Settings are read before the footer is built; a failed read only logs, so the
            // properties may stay null or zero.
            this.ReadEmailSettings();
            // The footer is localised text framed by two rules of 35 underscores.
            this.EmailFooter = "\n\n" + new string('_', 35) + "\n" + Lang.LoadString(64) + "\n" + new string('_', 35) + "\n";
        }
        #endregion Constructors
    
        #region Public Methods

        /// <summary>
        /// Load & decrypt the email settings from the registry
        /// </summary>
        public void ReadEmailSettings()
        {
            _logger.Info("Reading email settings");
            try
            {
                // Read from the registry
                string[] eSettings = (string[])Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey("Comms Server")).GetValue("Email");
                // At least five entries are needed: server, username, password, from address and
                // auth mode. A sixth, optional entry holds the port.
                if (eSettings != null && eSettings.Length >= 5)
                {
                    Server = Net2Encryption.RijndaelDecrypt(eSettings[0]);
                    Username = Net2Encryption.RijndaelDecrypt(eSettings[1]);
                    Password = Net2Encryption.RijndaelDecrypt(eSettings[2]);
                    FromAddr = Net2Encryption.RijndaelDecrypt(eSettings[3]);
                    if (string.IsNullOrEmpty(FromAddr))
                    {
                        FromAddr = "noreply@mail.example";
                    }

                    // EmailAuthMode
                    AuthMode = (Zalleren.Net2.CommsServerUtils.Email.EmailAuthModeEnum)int.Parse(eSettings[4]);

                    // Default Port is 25
                    Port = eSettings.Length >= 6 ? int.Parse(eSettings[5]) : 25;

                    // Debug Info
                    _logger.InfoFormat("Email Settings Read From Registry\n\rN2ES Server: {0}\n\rEmail AuthMode: {1}\n\rEmail port: {2}",
                        Server, AuthMode, Port);
                }
                else
                {
                    _logger.Error("Email Server settings not found in registry");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Problem reading email settings from the registry", ex);
            }
        }

        /// <summary>
        /// Upgrade method to move email settings out of the registry and saves them in the REGISTRY_KEY location
        /// </summary>
        public static void UpgradeEmailSettings()
        {
            
            const string EMAIL_SERVER_ADDR = "SMTPserver";
            const string EMAIL_FROM = "EmailFromAddr";
            const string EMAIL_USERNAME = "Username";
            const string EMAIL_PASSWORD = "Password";
            const string EMAIL_AUTH_MODE = "AuthMode";

            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey(RegistryFunctions.UPGRADE_ROOT_KEY), true);

                string strEmailServerName = key.GetValue(EMAIL_SERVER_ADDR, "").ToString();
                // With no server set there is nothing to move, and the key is left as it is.
                if (string.IsNullOrEmpty(strEmailServerName))
                {
                    return;
                }

                string strEmailFromAddr = key.GetValue(EMAIL_FROM, "").ToString();
                string strEmailUsername = key.GetValue(EMAIL_USERNAME, "").ToString();
                string strEmailPassword = key.GetValue(EMAIL_PASSWORD, "").ToString();
                // A missing auth mode defaults to 0 (None). A value that is not a number throws
                // and stops the upgrade before anything is written.
                int intEmailAuthMode = int.Parse(key.GetValue(EMAIL_AUTH_MODE, 0).ToString());
                // Save Encrypted to the registry
                key.SetValue("Email", new[]{
                        Net2Encryption.RijndaelEncrypt(strEmailServerName),
                        Net2Encryption.RijndaelEncrypt(strEmailUsername),
                        Net2Encryption.RijndaelEncrypt(strEmailPassword),
                        Net2Encryption.RijndaelEncrypt(strEmailFromAddr),
                        intEmailAuthMode.ToString()
                    }, RegistryValueKind.MultiString);

                // Remove the old unencrypted values
                key.DeleteValue(EMAIL_SERVER_ADDR, false);
                // Old values are deleted only after the encrypted value has been saved, so a
                // failure in between leaves the plain settings in place. The false argument stops
                // a missing value from throwing.
                key.DeleteValue(EMAIL_FROM, false);
                key.DeleteValue(EMAIL_USERNAME, false);
                key.DeleteValue(EMAIL_PASSWORD, false);
                key.DeleteValue(EMAIL_AUTH_MODE, false);
            }
            catch (Exception ex)
            {
                _logger.Error("Email upgrade failed", ex);
            }
        }

        #endregion Public Methods
        #region Properties

        /// <summary>
        /// The IP or the web address of the email server
        /// </summary>
        public string Server
        {
            get;
            private set;
        }

        /// <summary>
        /// Email user name if required
        /// </summary>
        public string Username
        {
            get;
            private set;
        }

        /// <summary>
        /// Email password if required
        /// </summary>
        public string Password
        {
            get;
            private set;
        }

        /// <summary>
        /// The email sending mode
        /// </summary>
        public EmailAuthModeEnum AuthMode
        {
            get;
            private set;
        }

        /// <summary>
        /// <para>Email address to be used as the sender.</para>
        /// </summary>
        public string FromAddr
        {
            get;
            private set;
        }

        /// <summary>
        /// Port to send email from
        /// </summary>
        public int Port
        {
            get;
            private set;
        }

        public string EmailFooter
        {
            get;
            private set;
        }

        /// <summary>
        /// The modes by name, for callers that compare AuthMode against them
        /// </summary>
        public EmailAuthModeEnum AnonymousAuthentication => EmailAuthModeEnum.None;

        public EmailAuthModeEnum BasicAuthentication => EmailAuthModeEnum.Basic;

        public EmailAuthModeEnum WindowsAuthentication => EmailAuthModeEnum.NTLM;

        #endregion Properties

        #region Enums

        /// <summary>
        /// Available email Modes
        /// </summary>
        public enum EmailAuthModeEnum
        {
            None = 0,
            Basic = 1,
            NTLM = 2,
            SSL = 3,
        }

        #endregion Enums
    }
}
