/*
 * Logs an operator on to a server through a ServerConnection, either silently with an existing
 * session token or through username and password entry with an optional second factor.
 * AttemptLogin is the entry point: it tries SessionLogin when a token is given, and otherwise
 * shows this dialog, whose OK handler sends the credentials and branches on the returned
 * LoginResult. When the server asks for MFA, the MFA dialog is shown and calls back into
 * ContinueMfaLogin, which reuses the challenge token stored in LoginServerMessage. The fields
 * _userID, _username, _level and _success carry the outcome from the handlers back to AttemptLogin
 * after ShowDialog returns.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Comms.Encryption;
using Zalleren.Login.Models;
using Zalleren.Login.Http;

namespace Zalleren.Login
{
    public class Logon : System.Windows.Forms.Form
	{
		private int _userID;
		private string _username;
		private int _level;
		private string _email;
		/// <summary>
		/// Set by SessionLogin and the button handlers and returned by AttemptLogin; it stays false
		/// unless a success path sets it.
		/// </summary>
		private bool _success;
		private ServerConnection _connection;
		private MFA mfaForm;
		/// <summary>
		/// Parsed reply of the last credential request. It supplies the challenge token and MFA
		/// settings to later steps and the user details returned by AttemptLogin, and it is null
		/// until a reply has arrived.
		/// </summary>
		private Zalleren.Login.Models.LoginServerMessage LoginServerMessage;
		/// <summary>
		/// Counts failed password attempts for this form instance; the third failure ends the
		/// process.
		/// </summary>
		private int LoginAttemptNumber = 0;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label labServer;
		private System.Windows.Forms.Label labPassword;
		private System.Windows.Forms.Label labUsername;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.TextBox txtUsername;

		/// <summary>
		/// The connection is kept for every request this form sends, and the window icon is taken
		/// from the entry assembly's file.
		/// </summary>
		public Logon(ServerConnection connection, bool oem = false)
		{
			InitializeComponent();
			Icon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
			_connection = connection;
		}

		/// <summary>
		/// Replaces the captions with localized text, warns when Caps Lock is on, and prefills the
		/// last operator name so focus can go straight to the password box.
		/// </summary>
		private void Logon_Load(object sender, EventArgs e)
		{
			Text = Lang.LoadString(ResourceStore.GetInt(50));
			btnOK.Text = Lang.LoadString(ResourceStore.GetInt(1));
			labUsername.Text = Lang.LoadString(ResourceStore.GetInt(3));
			labServer.Text = Lang.LoadStringParam(ResourceStore.GetInt(51), new object[] { Net2Settings.HostName });
			if (IsKeyLocked(Keys.CapsLock))
			{
				MessageBox.Show(Lang.LoadString(ResourceStore.GetInt(52)), Lang.LoadString(ResourceStore.GetInt(53)), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
            labPassword.Text = Lang.LoadString(ResourceStore.GetInt(4));
            btnCancel.Text = Lang.LoadString(ResourceStore.GetInt(2));
            txtUsername.Text = Net2Settings.LastOperator;
			txtPassword.Focus();
			txtPassword.Select();
		}

		/// <summary>
		/// A rejected session throws out of this method instead of falling back to the dialog, so
		/// the dialog only follows when no session reply arrives. On the dialog path the out values
		/// are read from LoginServerMessage, and they are zero or null when no reply was received,
		/// for example after Cancel.
		/// </summary>
		public bool AttemptLogin(out int userID, out string username, out int level, string applicationName, string clientSessionToken = null)
		{
			if (!String.IsNullOrEmpty(clientSessionToken)) {
				SessionLogin(clientSessionToken, applicationName);

                userID = _userID;
				username = _username;
				level = _level;

				if (!_success)
				{
					ShowDialog();

					userID = _userID;
					username = _username;
					level = _level;
				}
				return _success;
			}
			else
			{
				ShowDialog();
				if (LoginServerMessage == null)
				{
					userID = 0;
					username = null;
					level = 0;
					return _success;
				}
				userID = LoginServerMessage.UserId;
				username = LoginServerMessage.Username;
				level = LoginServerMessage.OperatorLevel;
                return _success;
			}
        }


        /// <summary>
        /// On a success status, the user ID, level and operator name are taken from the reply. A
        /// null reply leaves the fields unchanged, any other status throws
        /// UnauthorizedAccessException, and int.Parse throws if userid or level is not numeric.
        /// </summary>
        private void SessionLogin(string sessionID, string applicationName)
        {
            Message message = new Message();
            message.SetValue("messageType", StringResources.LookupString(7370));
            message.SetValue("usersession", sessionID);
            message = _connection.SendSync(message);
            if (message != null)
            {
                message.SetValue("applicationName", applicationName);
                if (message.GetValue("status") == StringResources.LookupString(7531))
                {
                    _userID = int.Parse(message.GetValue("userid"));
                    _level = int.Parse(message.GetValue("level"));
                    _success = true;
                    _username = message.GetValue("operatorname");
                }
                else
                {
                    throw new UnauthorizedAccessException();
                }
            }
        }

		/// <summary>
		/// Without a reply the result stays MessageNotCorrect and LoginServerMessage keeps its
		/// earlier value. With a reply, the numeric result field is cast to LoginResult and the
		/// whole reply is parsed into a new LoginServerMessage.
		/// </summary>
		private LoginResult StartLoginProcess()
        {
            Message message = default;
			LoginResult result = LoginResult.MessageNotCorrect;

			message = new Message();
			message.SetValue("messageType", "loginRequest_V2");
			message.SetValue("username", txtUsername.Text);
			message.SetValue("password", txtPassword.Text);
			message = _connection.SendSync(message);
            if (message != null)
            {
                result = (LoginResult)int.Parse(message.GetValue("result").ToString());
				LoginServerMessage = new LoginServerMessage();
				LoginServerMessage = LoginServerMessage.Processor(LoginServerMessage, message);
            }
			return result;
		}

        /// <summary>
        /// Second-factor request: sends the stored username, the MFA type as its integer value, the
        /// challenge token and the code. The result is read from the key "Result" here, and
        /// Processor receives the reply even when it is null.
        /// </summary>
        private LoginResult StartLoginProcess(string challangeToken, string mfaCode, MFAType mFAType)
        {
            Message message = default;
            LoginResult result = LoginResult.MessageNotCorrect;

            message = new Message();
            message.SetValue("username", this._username);
            message.SetValue("messageType", "LoginWithAdditionalSecurity");
            message.SetValue("mfaType", ((int)mFAType).ToString());
            message.SetValue("challengeToken", challangeToken);
            message.SetValue("mfaCode", mfaCode);
            message = _connection.SendSync(message);
            if (message != null)
            {
                result = (LoginResult)int.Parse(message.GetValue("Result").ToString());
            }

            LoginServerMessage = LoginServerMessage.Processor(LoginServerMessage, message);

            return result;
        }

        private void btnOK_Click(object sender, System.EventArgs e)
		{
            // Saved before sending, so the name is remembered even when the login fails.
            Net2Settings.LastOperator = txtUsername.Text;

            LoginResult result = StartLoginProcess();

			switch (result)
			{
				case LoginResult.Failed:
                    // Attempts one and two show the failure message; the third exits with code 0
                    // before any message appears.
                    LoginAttemptNumber++;
                    if (LoginAttemptNumber == 3)
                    {
                        Environment.Exit(0);
                    }
                    _success = false;
                    MessageBox.Show(Lang.LoadString(ResourceStore.GetInt(55)));
                    break;
                case LoginResult.LockedOut:
                    _success = false;
                    MessageBox.Show(Lang.LoadString(ResourceStore.GetInt(56)), Lang.LoadString(ResourceStore.GetInt(57)), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Environment.Exit(0);
                    break;
				case LoginResult.Success:
					_success = true;
					Close();
					break;
                case LoginResult.MfaRequired:
                    _username = txtUsername.Text;

                    // With no email set up and an email or undetermined method, the user is told,
                    // and the form stays open for another try.
                    if (!LoginServerMessage.EmailSetUp)
                    {
                        if (LoginServerMessage.MfaType == MFAType.Email || LoginServerMessage.MfaType == MFAType.Unknown)
                        {
                            MessageBox.Show(Lang.LoadString(ResourceStore.GetInt(59)));
                            _success = false;
                            break;
                        }
                        
                    }

                    // This form is hidden while the MFA dialog runs. That dialog checks codes
                    // through ContinueMfaLogin, and its OK result decides _success.
                    Hide();
                    using (MFA mfa = new MFA(ContinueMfaLogin, _connection, LoginServerMessage))
                    {
                        if (mfa.ShowDialog(this) == DialogResult.OK)
                        {
                            _success = true;
                        }
                        else
                        {
                            _success = false;
                        }
                    }
                    break;
				// An MFA failure reported here changes nothing and leaves the form open.
				case LoginResult.MfaFailed:
					break;
			}
		}

        /// <summary>
        /// Callback for the MFA dialog: it sends the code with the first reply's challenge token,
        /// then exits the process if the updated reply reports a lockout.
        /// </summary>
        private LoginResult ContinueMfaLogin(string code, MFAType type)
        {
            var LoginResult = StartLoginProcess(LoginServerMessage.ChallengeToken.ToString(), code, type);

            if(LoginServerMessage.LockedOut == true)
            {
                MessageBox.Show(Lang.LoadString(ResourceStore.GetInt(56)), Lang.LoadString(ResourceStore.GetInt(57)), MessageBoxButtons.OK, MessageBoxIcon.Error);
                Environment.Exit(0);
            }

            return LoginResult;
        }
        private void btnCancel_Click(object sender, EventArgs e)
		{
			// Cleared so AttemptLogin returns false after Close.
			_success = false;
			Close();
		}

		/// <summary>
		/// Only exactly 1 maps to true; 0 and every other byte give false.
		/// </summary>
		private static bool ByteToBool(byte value)
		{
			return value == 1;
		}

        /// <summary>
        /// Each setting defaults to "False", and the result is true when either one is true.
        /// Convert.ToBoolean throws on text other than true or false.
        /// </summary>
        private bool IsMfaTurnedOn()
        {
            var mfaTurnedOn = Convert.ToBoolean(DataProvider.GetApplicationSetting("Login", "MfaTurnedOn", "False"));
            var passwordRestTurnedOn = Convert.ToBoolean(DataProvider.GetApplicationSetting("Login", "MfaResetPassword", "False"));

            if (!mfaTurnedOn && !passwordRestTurnedOn)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Email alone gives Email and app alone gives AppMfa; both or neither give Unknown.
        /// </summary>
        private MFAType GetMfaType(bool emailMFA, bool AppMfa)
        {
            if (emailMFA && AppMfa)
            {
                return MFAType.Unknown;
            }

            if (emailMFA)
            {
                return MFAType.Email;
            }

            if (AppMfa)
            {
                return MFAType.AppMfa;
            }

            return MFAType.Unknown;
        }

        /// <summary>
        /// Designer components are disposed only on explicit disposal, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes, positions, names and captions come from ResourceStore and StringResources
        /// lookups, and Logon_Load later overwrites the captions. OK is the AcceptButton and Cancel
        /// the CancelButton, so Enter and Escape trigger them.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Logon));
            pictureBox1 = new System.Windows.Forms.PictureBox();
            labServer = new System.Windows.Forms.Label();
            labPassword = new System.Windows.Forms.Label();
            labUsername = new System.Windows.Forms.Label();
            txtPassword = new System.Windows.Forms.TextBox();
            btnCancel = new System.Windows.Forms.Button();
            btnOK = new System.Windows.Forms.Button();
            txtUsername = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // pictureBox1
            // 
            pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            pictureBox1.Image = (System.Drawing.Image)resources.GetObject(StringResources.LookupString(4123));
            pictureBox1.Location = new System.Drawing.Point(0, 0);
            pictureBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            pictureBox1.Name = StringResources.LookupString(4111);
            pictureBox1.Size = new System.Drawing.Size(ResourceStore.GetInt(60), ResourceStore.GetInt(61));
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            // 
            // labServer
            // 
            labServer.AutoSize = true;
            labServer.Font = new System.Drawing.Font(StringResources.LookupString(4142), ResourceStore.GetFloat(2), System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labServer.Location = new System.Drawing.Point(ResourceStore.GetInt(58), ResourceStore.GetInt(62));
            labServer.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            labServer.Name = StringResources.LookupString(4101);
            labServer.Size = new System.Drawing.Size(ResourceStore.GetInt(63), ResourceStore.GetInt(64));
            labServer.TabIndex = 0;
            labServer.Tag = StringResources.LookupString(4164);
            labServer.Text = StringResources.LookupString(4332);
            // 
            // labPassword
            // 
            labPassword.AutoSize = true;
            labPassword.Location = new System.Drawing.Point(ResourceStore.GetInt(58), ResourceStore.GetInt(65));
            labPassword.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            labPassword.Name = StringResources.LookupString(6716);
            labPassword.Size = new System.Drawing.Size(ResourceStore.GetInt(66), ResourceStore.GetInt(58));
            labPassword.TabIndex = 3;
            labPassword.Tag = StringResources.LookupString(6664);
            labPassword.Text = StringResources.LookupString(6694);
            // 
            // labUsername
            // 
            labUsername.AutoSize = true;
            labUsername.Location = new System.Drawing.Point(ResourceStore.GetInt(58), ResourceStore.GetInt(67));
            labUsername.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            labUsername.Name = StringResources.LookupString(6704);
            labUsername.Size = new System.Drawing.Size(ResourceStore.GetInt(68), ResourceStore.GetInt(58));
            labUsername.TabIndex = 1;
            labUsername.Tag = StringResources.LookupString(4295);
            labUsername.Text = StringResources.LookupString(4393);
            // 
            // txtPassword
            // 
            txtPassword.Location = new System.Drawing.Point(ResourceStore.GetInt(69), ResourceStore.GetInt(70));
            txtPassword.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            txtPassword.Name = StringResources.LookupString(6612);
            txtPassword.PasswordChar = (char)ResourceStore.GetInt(71);
            txtPassword.Size = new System.Drawing.Size(ResourceStore.GetInt(15), ResourceStore.GetInt(16));
            txtPassword.TabIndex = 4;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(ResourceStore.GetInt(72), ResourceStore.GetInt(73));
            btnCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            btnCancel.Name = StringResources.LookupString(4213);
            btnCancel.Size = new System.Drawing.Size(ResourceStore.GetInt(27), ResourceStore.GetInt(28));
            btnCancel.TabIndex = ResourceStore.GetInt(74);
            btnCancel.Tag = StringResources.LookupString(6683);
            btnCancel.Text = StringResources.LookupString(6752);
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new System.EventHandler(btnCancel_Click);
            // 
            // btnOK
            // 
            btnOK.Location = new System.Drawing.Point(ResourceStore.GetInt(75), ResourceStore.GetInt(73));
            btnOK.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            btnOK.Name = StringResources.LookupString(6688);
            btnOK.Size = new System.Drawing.Size(ResourceStore.GetInt(27), ResourceStore.GetInt(28));
            btnOK.TabIndex = ResourceStore.GetInt(30);
            btnOK.Tag = StringResources.LookupString(5317);
            btnOK.Text = StringResources.LookupString(5958);
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new System.EventHandler(btnOK_Click);
            // 
            // txtUsername
            // 
            txtUsername.Location = new System.Drawing.Point(ResourceStore.GetInt(69), ResourceStore.GetInt(69));
            txtUsername.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            txtUsername.Name = StringResources.LookupString(6040);
            txtUsername.Size = new System.Drawing.Size(ResourceStore.GetInt(15), ResourceStore.GetInt(16));
            txtUsername.TabIndex = ResourceStore.GetInt(76);
            // 
            // Logon
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(ResourceStore.GetFloat(0), ResourceStore.GetFloat(1));
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(ResourceStore.GetInt(60), ResourceStore.GetInt(15));
            Controls.Add(txtUsername);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(txtPassword);
            Controls.Add(labUsername);
            Controls.Add(labPassword);
            Controls.Add(labServer);
            Controls.Add(pictureBox1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Icon = (System.Drawing.Icon)resources.GetObject(StringResources.LookupString(6031));
            Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = StringResources.LookupString(6671);
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = StringResources.LookupString(6671);
            Load += new System.EventHandler(Logon_Load);
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
