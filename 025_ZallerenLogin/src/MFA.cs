/*
 * Shows a modal second-factor dialog after login and reports success through its DialogResult. The
 * constructor takes a code-validation callback, a live server connection and the login server
 * message, and keeps the message's MFA type in the shared field mfaType. On load, a locked-out
 * account ends the process; otherwise the radio for the known method is checked, which runs
 * HandleOptionChange and sends a synchronous GenerateMFA request. Email requests start a
 * ten-second cooldown on the resend link, and a first-time authenticator setup also fetches and
 * shows a QR image. Verify passes the typed code and mfaType to the callback and then closes,
 * exits or asks again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Zalleren.Login.Models;
using Zalleren.Net2.Comms;
using Zalleren.Net2.Comms.Encryption.Shared;
using Zalleren.Net2.Language;


namespace Zalleren.Login
{
    // ReSharper disable once InconsistentNaming
    public class MFA : Form
    {
        /// <summary>
        /// Starts as the server's type, is changed by the radio handler and HandleOptionChange, and
        /// is sent both in GenerateMFA requests and to the validation callback.
        /// </summary>
        public MFAType mfaType;
        private readonly string _challengeToken;
        private ServerConnection _connection;
        private LoginServerMessage _loginServerMessage;

        /// <summary>
        /// True from an email code request until the timer's first tick; while set,
        /// HandleOptionChange sends no new email request.
        /// </summary>
        private bool _emailMfaCooldownEnabled;
        private Timer _resendTimer;
        private readonly Func<string, MFAType,LoginResult> _validateCode;

        private IContainer components;
        private Label lbMFAType;
        private TextBox lbMfaInfo;
        private TextBox txtMFACode;
        private Button btnVerify;
        private LinkLabel llResend;
        private GroupBox gpQR;
        private PictureBox picQR;
        private Label label2;
        private Label lbAuthCode;
        private RadioButton rdEmail;
        private RadioButton rdApp;
        private Label lbIncorrectMFA;

        public MFA(Func<string, MFAType, LoginResult> validateCode, ServerConnection connection, LoginServerMessage loginServerMessage)
        {
            InitializeComponent();
            _connection = connection;
            mfaType = loginServerMessage.MfaType;
            // 1000 * 10 ms gives a ten-second resend cooldown.
            _resendTimer = new Timer { Interval = 1000 * 10 };
            _resendTimer.Tick += _resendTimer_Tick;
            FormClosed += MFA_FormClosed;
            _validateCode = validateCode;
            _challengeToken = loginServerMessage.ChallengeToken.ToString();
            _loginServerMessage = loginServerMessage;
        }


        private void MFA_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Unhooks, stops and disposes the timer so no tick reaches the controls of a closed
            // form.
            _resendTimer.Tick -= _resendTimer_Tick;
            _resendTimer.Stop();
            _resendTimer.Dispose();
        }

        /// <summary>
        /// Stopping the timer on its first tick makes it one-shot: the link comes back ten seconds
        /// after each request.
        /// </summary>
        private void _resendTimer_Tick(object sender, EventArgs e)
        {
            llResend.Enabled = true;
            _resendTimer.Stop();
            _emailMfaCooldownEnabled = false;
        }

        /// <summary>
        /// Lockout is checked before any control setup, and it terminates the whole process rather
        /// than only closing this dialog.
        /// </summary>
        private void MFA_Load(object sender, EventArgs e)
        {
            lbMfaInfo.Text = Lang.LoadString(754);
            if(_loginServerMessage.LockedOut == false)
            {
                DisplayControls();
                Lang.LoadStrings(this);
                txtMFACode.Focus();
            }
            else
            {
                MessageBox.Show(Lang.LoadString(3043), Lang.LoadString(3044), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Environment.Exit(0);
            }
        }

        private void HandleOptionChange()
        {
            lbIncorrectMFA.Visible = false;
            txtMFACode.Text = "";
            btnVerify.Enabled = false;

            // The email branch is tested first, so it is taken whenever rdEmail is checked or
            // mfaType is already Email.
            if ((rdEmail.Checked) || mfaType == MFAType.Email)
            {
                lbMFAType.Text = Lang.LoadString(755);
                txtMFACode.MaxLength = 10;
                llResend.Visible = true;
                // Verify is enabled before the cooldown return, so a code already received can
                // still be submitted.
                btnVerify.Enabled = true;

                if (_emailMfaCooldownEnabled)
                    return;

                // The cooldown flag and timer are set before the blocking request is sent.
                mfaType = MFAType.Email;

                EmailMFARequested();
                // GenerateMFA copies the reply's fields only when a reply arrives with a non-empty
                // response string.
                string StringResult = GenerateMFA().ResponseStringResult;
                lbMfaInfo.Text = Lang.LoadString(756).Replace("{0}", StringResult);

            }
            else if ((rdApp.Checked) || mfaType == MFAType.AuthenticatorApp)
            {
                lbMfaInfo.Text = Lang.LoadString(757);
                // The QR code is fetched only when the server reports a first-time authenticator
                // setup; otherwise the text from string 757 stays.
                if (GenerateMFA().IsFirstTimeAppAuth)
                {
                    mfaType = MFAType.AuthenticatorApp;
                    lbMFAType.Text = Lang.LoadString(758);
                    llResend.Visible = false;
                    lbMfaInfo.Text = Lang.LoadString(759);
                    GetOperatorQR();
                    this.Width = 438;
                }

                // App codes are limited to 6 characters, email codes to 10.
                txtMFACode.MaxLength = 6;
                btnVerify.Enabled = true;
            }
        }
  
        /// <summary>
        /// Called only from DisplayControls once the radios are hidden; it moves the lower controls
        /// up by one resource amount and shrinks the form by the same amount.
        /// </summary>
        private void ShiftControls()
        {
            int yMove = ResourceStore.GetInt(77);
            Height -= yMove;
            txtMFACode.Top -= yMove;
            lbIncorrectMFA.Top -= yMove;
            llResend.Top -= yMove;
            btnVerify.Top -= yMove;
            lbAuthCode.Top -= yMove;
            label2.Top -= yMove;
        }

        /// <summary>
        /// Setting Checked on a known type's radio raises mfaRadio_CheckedChanged, which sends the
        /// first code request before both radios are hidden. Unknown leaves both enabled and
        /// unchecked for the user.
        /// </summary>
        private void DisplayControls()
        {
            switch (mfaType)
            {
                case MFAType.AuthenticatorApp:
                    rdApp.Checked = true;
                    rdApp.Enabled = true;
                    rdEmail.Visible = false;
                    rdApp.Visible = false;
                    ShiftControls();
                    break;

                case MFAType.Unknown:
                    rdApp.Enabled = true;
                    rdEmail.Enabled = true;
                    break;

                case MFAType.Email:
                    rdEmail.Checked = true;
                    rdEmail.Enabled = true;
                    rdEmail.Visible = false;
                    rdApp.Visible = false;
                    ShiftControls();
                    break;
            }

        }
        /// <summary>
        /// Sends GetTOTPSecret with the user id and decodes the base64 QRCode value into picQR. The
        /// form is disabled with a wait cursor during the call, and a null reply leaves the picture
        /// unchanged.
        /// </summary>
        private String GetOperatorQR()
        {
            Cursor = Cursors.WaitCursor;
            Enabled = false;
            Message result = null;
            result = new Message();
            result.SetValue(Tags.Command, ((int)MessageType.GetTOTPSecret).ToString());
            result.SetValue(Tags.UserId, _loginServerMessage.UserId.ToString());

            result = _connection.SendSync(result);

            if (result != null)
            {
                using (MemoryStream qr = new MemoryStream(Convert.FromBase64String(result.GetValue(Tags.QRCode))))
                {
                    picQR.Image = Image.FromStream(qr);
                }
            }
            Enabled = true;
            Cursor = Cursors.Default;

            return "";
        }

        MfaGenResponse GenerateMFA()
        {
            MfaGenResponse response = new MfaGenResponse();

            Message result = null;

            result = new Message();
            result.SetValue(Tags.Command, ((int)MessageType.GenerateMFA).ToString());
            result.SetValue(Tags.UserId, (_loginServerMessage.UserId).ToString());
            result.SetValue(Tags.ChallengeToken, _challengeToken);
            // The type goes out as its integer value.
            result.SetValue(Tags.MFTType, ((int)mfaType).ToString());

            result = _connection.SendSync(result);

            if (result != null && result.GetValue(Tags.ResponseString) != "")
            {
                response.ResponseStringResult = result.GetValue(Tags.ResponseString);
                // Each flag is true only for the exact string "true".
                response.IsFirstTimeAppAuth = result.GetValue(Tags.IsFirstTimeAppAuth) == "true";
                response.IsOperatorLockedOut = result.GetValue(Tags.LockedOut) == "true";
            }

            return response;
        }

        /// <summary>
        /// Verify is disabled while the callback runs to block repeat clicks, and the finally block
        /// re-enables it even if the callback throws.
        /// </summary>
        private void btnVerify_Click(object sender, EventArgs e)
        {
            btnVerify.Enabled = false;
            try
            {
                string code = txtMFACode.Text;
                LoginResult result = default;
                MFAType mfaChosen = mfaType;

                result = _validateCode(code, mfaChosen);

                if (result == LoginResult.LoggedIn)
                {
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                    Close();
                }
                else if (result == LoginResult.LockedOut)
                {
                    MessageBox.Show(Lang.LoadString(3043), Lang.LoadString(3044), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Environment.Exit(0);
                }
                else
                {
                    lbIncorrectMFA.Visible = true;
                    // None keeps the dialog open despite Verify being the AcceptButton.
                    DialogResult = System.Windows.Forms.DialogResult.None;
                    txtMFACode.SelectAll();
                    txtMFACode.Focus();
                }
            }
            finally
            {
                btnVerify.Enabled = true;
            }
        }
        /// <summary>
        /// Both radios share this handler. Unchecking one radio also raises the event, so only the
        /// newly checked one is acted on.
        /// </summary>
        private void mfaRadio_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            if (radioButton.Checked == true)
            {
                if (radioButton == rdEmail)
                    mfaType = MFAType.Email;
                else if (radioButton == rdApp)
                    mfaType = MFAType.AuthenticatorApp;

                HandleOptionChange();
            }
        }

        /// <summary>
        /// Unlike HandleOptionChange, this does not check the cooldown flag and depends on the
        /// disabled link instead.
        /// </summary>
        private void llResend_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EmailMFARequested();
            MfaGenResponse mfaGenResponse = GenerateMFA();
            lbMfaInfo.Text = Lang.LoadString(758).Replace("{0}", mfaGenResponse.ResponseStringResult);
        }

        private void EmailMFARequested()
        {
            _emailMfaCooldownEnabled = true;
            llResend.Enabled = false;
            _resendTimer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Positions, sizes, fonts and names come from ResourceStore and StringResources lookups by
        /// index. The method wires the Verify, resend, radio and Load handlers, and both radios
        /// start disabled.
        /// </summary>
        private void InitializeComponent()
        {
            lbMFAType = new Label();
            lbMfaInfo = new TextBox();
            txtMFACode = new TextBox();
            btnVerify = new Button();
            llResend = new LinkLabel();
            gpQR = new GroupBox();
            picQR = new PictureBox();
            label2 = new Label();
            lbAuthCode = new Label();
            rdEmail = new RadioButton();
            rdApp = new RadioButton();
            lbIncorrectMFA = new Label();
            gpQR.SuspendLayout();
            ((ISupportInitialize)picQR).BeginInit();
            SuspendLayout();
            // 
            // lbMFAType
            // 
            lbMFAType.AutoSize = true;
            lbMFAType.Font = new Font(StringResources.LookupString(5271), ResourceStore.GetFloat(2), FontStyle.Bold, GraphicsUnit.Point, 0);
            lbMFAType.Location = new Point(ResourceStore.GetInt(38), ResourceStore.GetInt(37));
            lbMFAType.Name = StringResources.LookupString(5342);
            lbMFAType.Size = new Size(ResourceStore.GetInt(89), ResourceStore.GetInt(6));
            lbMFAType.TabIndex = 0;
            lbMFAType.Tag = StringResources.LookupString(5667);
            lbMFAType.Text = StringResources.LookupString(5670);
            // 
            // lbMfaInfo
            // 
            lbMfaInfo.BackColor = SystemColors.Control;
            lbMfaInfo.BorderStyle = BorderStyle.None;
            lbMfaInfo.Location = new Point(ResourceStore.GetInt(64), ResourceStore.GetInt(90));
            lbMfaInfo.Multiline = true;
            lbMfaInfo.Name = StringResources.LookupString(5416);
            lbMfaInfo.ReadOnly = true;
            lbMfaInfo.Size = new Size(ResourceStore.GetInt(91), ResourceStore.GetInt(78));
            lbMfaInfo.TabIndex = 1;
            lbMfaInfo.TabStop = false;
            lbMfaInfo.Tag = StringResources.LookupString(5741);
            lbMfaInfo.Text = StringResources.LookupString(5707);
            // 
            // txtMFACode
            // 
            txtMFACode.Font = new Font(StringResources.LookupString(5271), ResourceStore.GetFloat(2), FontStyle.Regular, GraphicsUnit.Point, 0);
            txtMFACode.Location = new Point(ResourceStore.GetInt(92), ResourceStore.GetInt(93));
            txtMFACode.MaxLength = ResourceStore.GetInt(33);
            txtMFACode.Name = StringResources.LookupString(5989);
            txtMFACode.Size = new Size(ResourceStore.GetInt(94), ResourceStore.GetInt(11));
            txtMFACode.TabIndex = 0;
            // 
            // btnVerify
            // 
            btnVerify.Location = new Point(ResourceStore.GetInt(95), ResourceStore.GetInt(65));
            btnVerify.Name = StringResources.LookupString(5998);
            btnVerify.Size = new Size(ResourceStore.GetInt(96), ResourceStore.GetInt(97));
            btnVerify.TabIndex = 1;
            btnVerify.Tag = StringResources.LookupString(5432);
            btnVerify.Text = StringResources.LookupString(5868);
            btnVerify.UseVisualStyleBackColor = true;
            btnVerify.Click += btnVerify_Click;
            // 
            // llResend
            // 
            llResend.AutoSize = true;
            llResend.Location = new Point(ResourceStore.GetInt(98), ResourceStore.GetInt(99));
            llResend.Name = StringResources.LookupString(6008);
            llResend.Size = new Size(ResourceStore.GetInt(32), ResourceStore.GetInt(6));
            llResend.TabIndex = ResourceStore.GetInt(21);
            llResend.TabStop = true;
            llResend.Tag = StringResources.LookupString(5955);
            llResend.Text = StringResources.LookupString(5635);
            llResend.Visible = false;
            llResend.LinkClicked += llResend_LinkClicked;
            // 
            // gpQR
            // 
            gpQR.Controls.Add(picQR);
            gpQR.Location = new Point(ResourceStore.GetInt(100), ResourceStore.GetInt(37));
            gpQR.Name = StringResources.LookupString(5647);
            gpQR.Size = new Size(ResourceStore.GetInt(101), ResourceStore.GetInt(102));
            gpQR.TabIndex = ResourceStore.GetInt(30);
            gpQR.TabStop = false;
            gpQR.Text = StringResources.LookupString(5615);
            // 
            // picQR
            // 
            picQR.Location = new Point(ResourceStore.GetInt(103), ResourceStore.GetInt(64));
            picQR.Name = StringResources.LookupString(5583);
            picQR.Size = new Size(ResourceStore.GetInt(104), ResourceStore.GetInt(105));
            picQR.TabIndex = 0;
            picQR.TabStop = false;
            // 
            // label2
            // 
            label2.BorderStyle = BorderStyle.Fixed3D;
            label2.Location = new Point(ResourceStore.GetInt(98), ResourceStore.GetInt(106));
            label2.Name = StringResources.LookupString(5798);
            label2.Size = new Size(ResourceStore.GetInt(107), ResourceStore.GetInt(21));
            label2.TabIndex = ResourceStore.GetInt(74);
            // 
            // lbAuthCode
            // 
            lbAuthCode.AutoSize = true;
            lbAuthCode.Location = new Point(ResourceStore.GetInt(98), ResourceStore.GetInt(108));
            lbAuthCode.Name = StringResources.LookupString(5590);
            lbAuthCode.Size = new Size(ResourceStore.GetInt(109), ResourceStore.GetInt(6));
            lbAuthCode.TabIndex = ResourceStore.GetInt(76);
            lbAuthCode.Tag = StringResources.LookupString(5432);
            lbAuthCode.Text = StringResources.LookupString(5439);
            // 
            // rdEmail
            // 
            rdEmail.AutoSize = true;
            rdEmail.Enabled = false;
            rdEmail.Location = new Point(ResourceStore.GetInt(64), ResourceStore.GetInt(110));
            rdEmail.Name = StringResources.LookupString(5877);
            rdEmail.Size = new Size(ResourceStore.GetInt(111), ResourceStore.GetInt(64));
            rdEmail.TabIndex = ResourceStore.GetInt(33);
            rdEmail.TabStop = true;
            rdEmail.Tag = StringResources.LookupString(5888);
            rdEmail.Text = StringResources.LookupString(5895);
            rdEmail.UseVisualStyleBackColor = true;
            rdEmail.CheckedChanged += mfaRadio_CheckedChanged;
            // 
            // rdApp
            // 
            rdApp.AutoSize = true;
            rdApp.Enabled = false;
            rdApp.Location = new Point(ResourceStore.GetInt(92), ResourceStore.GetInt(110));
            rdApp.Name = StringResources.LookupString(5426);
            rdApp.Size = new Size(ResourceStore.GetInt(112), ResourceStore.GetInt(64));
            rdApp.TabIndex = ResourceStore.GetInt(37);
            rdApp.TabStop = true;
            rdApp.Tag = StringResources.LookupString(5400);
            rdApp.Text = StringResources.LookupString(5609);
            rdApp.UseVisualStyleBackColor = true;
            rdApp.CheckedChanged += mfaRadio_CheckedChanged;
            // 
            // lbIncorrectMFA
            // 
            lbIncorrectMFA.Font = new Font(StringResources.LookupString(5271), ResourceStore.GetFloat(2), FontStyle.Bold, GraphicsUnit.Point, 0);
            lbIncorrectMFA.ForeColor = Color.Red;
            lbIncorrectMFA.Location = new Point(ResourceStore.GetInt(110), ResourceStore.GetInt(113));
            lbIncorrectMFA.Name = StringResources.LookupString(5717);
            lbIncorrectMFA.Size = new Size(ResourceStore.GetInt(114), ResourceStore.GetInt(45));
            lbIncorrectMFA.TabIndex = ResourceStore.GetInt(42);
            lbIncorrectMFA.Tag = StringResources.LookupString(5901);
            lbIncorrectMFA.Text = StringResources.LookupString(5904);
            lbIncorrectMFA.TextAlign = ContentAlignment.MiddleCenter;
            lbIncorrectMFA.Visible = false;
            // 
            // MFA
            // 
            AcceptButton = btnVerify;
            AutoScaleDimensions = new SizeF(ResourceStore.GetFloat(3), ResourceStore.GetFloat(4));
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(ResourceStore.GetInt(115), ResourceStore.GetInt(116));
            Controls.Add(lbIncorrectMFA);
            Controls.Add(rdApp);
            Controls.Add(rdEmail);
            Controls.Add(lbAuthCode);
            Controls.Add(label2);
            Controls.Add(gpQR);
            Controls.Add(llResend);
            Controls.Add(btnVerify);
            Controls.Add(txtMFACode);
            Controls.Add(lbMfaInfo);
            Controls.Add(lbMFAType);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = StringResources.LookupString(5794);
            StartPosition = FormStartPosition.CenterParent;
            Text = StringResources.LookupString(5670);
            Load += MFA_Load;
            gpQR.ResumeLayout(false);
            ((ISupportInitialize)picQR).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

    }
}
