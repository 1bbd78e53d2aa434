/*
 * Runs a login dialog that lists operators fetched from a server, checks the chosen operator's
 * password against a salted hash in the database, and then authenticates through the client
 * library. The constructor and the server chooser both build a client for the current host and
 * bind the combo box to operators whose OperatorCategory is 0. On OK, GetServerConfig runs a
 * framed TCP exchange (greeting with challenge, AUTH reply, CONFIG request) to obtain the database
 * connection string. That string goes into Net2Settings.ConnectionString, which CheckPassword then
 * uses to query the Operators table. The form closes with DialogResult.OK only when both the local
 * hash check and AuthenticateUser succeed.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.Data;
using System.Text;
using System.Windows.Forms;

using Zalleren.Net2.OemClientLibrary;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Language;//Language support

namespace Zalleren.Login
{
    public class OemClientLogin : System.Windows.Forms.Form
    {
        /// <summary>
        /// Replaced whenever a server is chosen, so after the dialog it is the client for the last
        /// host picked.
        /// </summary>
        public OemClient OemClient;

        /// <summary>
        /// Operator list returned by the server; its first table feeds the combo box.
        /// </summary>
        OperatorSet operators;
        /// <summary>
        /// Set from the selected combo value on each OK click and left for the caller to read after
        /// the dialog closes.
        /// </summary>
        public int userID;
        private bool isLicenced;

        /// <summary>
        /// Starts as the default host and is overwritten by svrBrws_Click; both the client and
        /// GetServerConfig connect to it.
        /// </summary>
        public string host = "localhost";

        /// <summary>
        /// Contacts the server during construction, so an unreachable host fails before the form is
        /// shown.
        /// </summary>
        public OemClientLogin()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Get a list of the operators
            OemClient = new OemClient(host, 8025);
            operators = OemClient.GetListOfOperators().OperatorsDataSource;
            // The row filter keeps only rows with OperatorCategory 0, and ValueMember makes
            // SelectedValue the OperatorID that btnOK_Click casts to int.
            cboUsername.DataSource = new DataView(operators.Tables[0], "OperatorCategory = 0", "", DataViewRowState.CurrentRows);
            cboUsername.DisplayMember = "DisplayName";
            cboUsername.ValueMember = "OperatorID";            
        }

        private void OemClientLogin_Load(object sender, System.EventArgs e)
        {
            this.Text         = Lang.LoadString("OemClientLogin_OemClientLogin");
            labUsername.Text  = Lang.LoadString("OemClientLogin_Username");
            btnOK.Text        = Lang.LoadString("OemClientLogin_Connect");
            // The caption uses Net2Settings.HostName, not the host field.
            labServer.Text    = Lang.LoadStringParam("OemClientLogin_LoginTo", Net2Settings.HostName);
            btnCancel.Text    = Lang.LoadString("OemClientLogin_Cancel");
            labPassword.Text  = Lang.LoadString("OemClientLogin_Password");

            // Only a notice; the user can still log in with Caps Lock on.
            if (Control.IsKeyLocked(Keys.CapsLock))
            {
                MessageBox.Show(Lang.LoadString("OemClientLogin_CapsLockMessage"),Lang.LoadString("OemClientLogin_CapsLockHeading"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// The connection string must be fetched first, because CheckPassword reads
        /// Net2Settings.ConnectionString for its query.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            //Get the Connection String for the server
            Net2Settings.ConnectionString = GetServerConfig(host, "api", out isLicenced);
            userID = (int)cboUsername.SelectedValue;

            // On a failed local check the form stays open and AuthenticateUser is never called.
            if (CheckPassword(userID, txtPassword.Text) == false) // false = error!
            {
                MessageBox.Show("Password not correct");
                return;
            }
            
            // A non-null result means success; otherwise the library's LastErrorMessage is shown
            // and the form stays open.
            if (OemClient.AuthenticateUser((int)cboUsername.SelectedValue, txtPassword.Text) != null)
            {
                Close();
                this.DialogResult = DialogResult.OK;
                return;
            }
            MessageBox.Show(OemClient.LastErrorMessage);
        }

        private void svrBrws_Click(object sender, System.EventArgs e)
        {
            // After the chooser closes, its ServerName updates the label and host, and the client
            // and operator list are rebuilt the same way as in the constructor.
            Zalleren.Login.ServerChooser svrChoose = new ServerChooser();
            svrChoose.ShowDialog();
            labServer.Text = Lang.LoadStringParam("OemClientLogin_LoginTo", svrChoose.ServerName);
            host = svrChoose.ServerName;
            
            OemClient = new OemClient(host, 8025);
            operators = OemClient.GetListOfOperators().OperatorsDataSource;
            cboUsername.DataSource = new DataView(operators.Tables[0], "OperatorCategory = 0", "", DataViewRowState.CurrentRows);
            cboUsername.ValueMember = "OperatorID";
            cboUsername.DisplayMember = "DisplayName";
        }

        /// <summary>
        /// Returns false when no row matches the operator. Otherwise it passes only if the stored
        /// PinnumberHash equals salt plus a freshly computed hash and the decrypted CheckCode
        /// agrees with CheckValue. Success also records the operator in
        /// Net2Settings.LastOperatorID.
        /// </summary>
        private static bool CheckPassword(int userID, string Password)
        {
            bool retVal = false;

            String sqlPasswordEntriesForUser = "Select * From Operators Where OperatorID = " + userID;
            DataSet dsPasswordEntries;
            DataRow drPasswordEntries;
            string passwordHash = null, combinedPassword;

            dsPasswordEntries = DataProvider.GetDataSet(sqlPasswordEntriesForUser, Net2Settings.ConnectionString);
            if (dsPasswordEntries.Tables[0].Rows.Count > 0)
            {
                drPasswordEntries = dsPasswordEntries.Tables[0].Rows[0];

                passwordHash = (string)drPasswordEntries["PinnumberHash"];

                // Stored hashes of 26 characters or fewer are not checked, so the result stays
                // false.
                if (passwordHash.Length > 26)
                {
                    string salt = Net2Encryption.SHA256ExtractSalt(passwordHash);
                    // The stored value is the salt followed by its hash, so prefixing the salt
                    // lets the whole strings be compared directly.
                    combinedPassword = salt + Net2Encryption.SHA256CreatePasswordHash(salt, Password);

                    if (passwordHash.Equals(combinedPassword))
                    {
                        int checkValue;
                        // The first six decrypted characters must parse as an int equal to the
                        // CheckValue column; a parse failure leaves the result false.
                        if (int.TryParse(Net2Encryption.RijndaelDecrypt((string)drPasswordEntries["CheckCode"]).Substring(0, 6), out checkValue)
                            && checkValue == (int)drPasswordEntries["CheckValue"])
                        {
                            retVal = true;

                            Net2Settings.LastOperatorID = userID;
                        }
                    }
                }
            }
            dsPasswordEntries = null;
            return retVal;
        }

        /// <summary>
        /// Every message is framed as a 10-digit decimal total length that counts the 14-byte
        /// header, then four spaces, then a base64 payload. Returns the decrypted connection string
        /// and sets isLicenced.
        /// </summary>
        private static string GetServerConfig(string host, string appName, out bool isLicenced)
        {
            TcpClient client = new System.Net.Sockets.TcpClient();
            client.Client.ReceiveBufferSize = 42;
            client.ExclusiveAddressUse = false;
            client.Connect(host, Net2Settings.ClientMasterPort);
            System.Net.Sockets.NetworkStream stream = client.GetStream();
            byte[] bytes = new Byte[42];

            int count = 0;

            while (count == 0)
            {
                count = ReadFromServer(stream, bytes, 0, bytes.Length);
            }

            // The first 14 bytes must be present before the length field can be parsed.
            while (count < 14)
            {
                count += ReadFromServer(stream, bytes, count, bytes.Length - count);
            }
            // The first ten characters give the total greeting length; the 42-byte buffer grows if
            // the greeting is longer.
            int greetingLength = int.Parse(System.Text.Encoding.ASCII.GetString(bytes, 0, 10));
            if (greetingLength > bytes.Length)
            {
                Array.Resize(ref bytes, greetingLength);
            }
            while (count < greetingLength)
            {
                count += ReadFromServer(stream, bytes, count, greetingLength - count);
            }

            string xml = System.Text.Encoding.ASCII.GetString(bytes, 0 , count);
            // The header is kept as text, the rest is base64-decoded, and the XML is parsed from
            // offset 14.
            xml = xml.Substring(0, 14) + System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(xml.Substring(14)));

            XmlDocument xSettings = new XmlDocument();

            xSettings.LoadXml(xml.Substring(14));

            // Answer the server's challenge
            string challenge = xSettings.SelectSingleNode(@"settings/challenge/value").InnerText;
            // The key is the configured password concatenated with the server's challenge, encoded
            // and then base64-encoded into the AUTH line.
            string encoded = ServerConnection.Net2Encode(Net2Settings.AuthenticationPassword + challenge);
            byte[] encodedBytes = System.Text.Encoding.ASCII.GetBytes(encoded);

            string request = "AUTH";
            // Version.Substring(0, 4) requires the version string to have at least four
            // characters.
            request = request + " HOST=" + Dns.GetHostName() + " VERSION=" + Net2Settings.Version.Substring(0, 4) + " KEY=";
            request += Convert.ToBase64String(encodedBytes);

            request = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(request));
            // Example: a 100-character base64 request gives a length of 114 and the header
            // "0000000114" followed by four spaces.
            int messageLength = request.Length + 14;
            request = messageLength.ToString("D10") + "    " + request;
            stream.Write(System.Text.Encoding.ASCII.GetBytes(request), 0, request.Length);
            stream.Flush();

            bytes = new Byte[42];
            count = 0;
            while (count == 0)
            {
                count = ReadFromServer(stream, bytes, 0, bytes.Length);
            }

            xml = System.Text.Encoding.ASCII.GetString(bytes, 0, count);
            xml = xml.Substring(0, 14) + System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(xml.Substring(14)));

            // Ask for the settings
            request = "CONFIG SERVER=" + host + ";";
            // The APP clause is added only for callers other than "api".
            if (appName != "api")
            {
                request = request + " APP=" + appName + ";";
            }
            request += " END";

            request = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(request));
            messageLength = request.Length + 14;
            request = messageLength.ToString("D10") + "    " + request;
            stream.Write(System.Text.Encoding.ASCII.GetBytes(request), 0, request.Length);
            stream.Flush();

            byte[] header = new byte[14];
            count = 0;
            while (count == 0)
            {
                count = ReadFromServer(stream, header, 0, header.Length);
            }

            // The header holds only the length; the payload is read separately below.
            int responseLength = int.Parse(System.Text.Encoding.ASCII.GetString(header).Substring(0, 10));
            if (responseLength < 14)
            {
                throw new InvalidDataException("Invalid response length received from the server.");
            }

            using (MemoryStream response = new MemoryStream())
            {
                byte[] chunk = new byte[4096];
                // Reads the payload in chunks of up to 4096 bytes until all of it has arrived; for
                // example, a length of 5014 leaves 5000 bytes, read as at least two chunks.
                int remaining = responseLength - 14;
                while (remaining > 0)
                {
                    int read = ReadFromServer(stream, chunk, 0, Math.Min(chunk.Length, remaining));
                    response.Write(chunk, 0, read);
                    remaining -= read;
                }
                bytes = response.ToArray();
            }
            count = bytes.Length;

            xml = System.Text.Encoding.ASCII.GetString(bytes, 0, count);
            // Unlike the earlier messages, this buffer has no header, so all of it is
            // base64-decoded.
            xml = System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(xml));
            xSettings.LoadXml(xml);

            string encrypted, ed;
            encrypted = Zalleren.Net2.Utils.Net2Encryption.RijndaelDecrypt(xSettings.SelectSingleNode(@"settings/data_encryption/value").InnerText);

            // A local server drops the "DATA SOURCE=.;" clause. A remote one first points
            // localhost at the host, then swaps that clause for the decrypted enterprise data
            // source.
            if (Net2Settings.IsLocalServer())
            {
                client.Close();
                encrypted = encrypted.Replace("DATA SOURCE=.;","");
            }
            else
            {
                encrypted = encrypted.Replace("localhost", host);

                ed = Zalleren.Net2.Utils.Net2Encryption.RijndaelDecrypt(xSettings.SelectSingleNode(@"settings/enterprisedata_encryption/value").InnerText);
                encrypted = encrypted.Replace("DATA SOURCE=.;", "DATA SOURCE=" + ed);
            }


            // The "api" caller is always treated as licensed; other apps read the licenced value
            // from the settings.
            if (appName == "api")
            {
                isLicenced = true;
            }
            else
            {
                isLicenced = XmlConvert.ToBoolean(xSettings.SelectSingleNode(@"settings/licenced/value").InnerText);
                
            }
            client.Close();

            return encrypted;
        }

        /// <summary>
        /// Turns a zero-byte read, which means the peer closed the connection, into an IOException.
        /// The read loops above therefore cannot spin on a closed stream. It may return fewer bytes
        /// than requested.
        /// </summary>
        private static int ReadFromServer(NetworkStream stream, byte[] buffer, int offset, int size)
        {
            int read = stream.Read(buffer, offset, size);
            if (read == 0)
            {
                throw new IOException("The server closed the connection.");
            }
            return read;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposes designer components only when called from Dispose, not from a finalizer.
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
		#region Designer Generated
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label labServer;
		private System.Windows.Forms.Label labPassword;
		private System.Windows.Forms.Label labUsername;
		private System.Windows.Forms.ComboBox cboUsername;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button svrBrws;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion

        /// <summary>
        /// Wires the Load handler and both click handlers. AcceptButton makes Enter trigger btnOK,
        /// and btnCancel's DialogResult closes the form with Cancel without any handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OemClientLogin));
            pictureBox1 = new System.Windows.Forms.PictureBox();
            labServer = new System.Windows.Forms.Label();
            labPassword = new System.Windows.Forms.Label();
            labUsername = new System.Windows.Forms.Label();
            cboUsername = new System.Windows.Forms.ComboBox();
            txtPassword = new System.Windows.Forms.TextBox();
            btnCancel = new System.Windows.Forms.Button();
            btnOK = new System.Windows.Forms.Button();
            svrBrws = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            SuspendLayout();
            // 
            // pictureBox1
            // 
            pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            pictureBox1.Image = (System.Drawing.Image)resources.GetObject("pictureBox1.Image");
            pictureBox1.Location = new System.Drawing.Point(0, 0);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(284, 56);
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            // 
            // labServer
            // 
            labServer.AutoSize = true;
            labServer.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labServer.Location = new System.Drawing.Point(28, 65);
            labServer.Name = "labServer";
            labServer.Size = new System.Drawing.Size(72, 13);
            labServer.TabIndex = 0;
            labServer.Tag = "";
            labServer.Text = "Login to %1";
            // 
            // labPassword
            // 
            labPassword.AutoSize = true;
            labPassword.Location = new System.Drawing.Point(28, 152);
            labPassword.Name = "labPassword";
            labPassword.Size = new System.Drawing.Size(53, 13);
            labPassword.TabIndex = 3;
            labPassword.Tag = "Password";
            labPassword.Text = "Password";
            // 
            // labUsername
            // 
            labUsername.AutoSize = true;
            labUsername.Location = new System.Drawing.Point(28, 106);
            labUsername.Name = "labUsername";
            labUsername.Size = new System.Drawing.Size(55, 13);
            labUsername.TabIndex = 1;
            labUsername.Tag = "Username";
            labUsername.Text = "Username";
            // 
            // cboUsername
            // 
            cboUsername.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cboUsername.FormattingEnabled = true;
            cboUsername.Location = new System.Drawing.Point(36, 125);
            cboUsername.Name = "cboUsername";
            cboUsername.Size = new System.Drawing.Size(198, 21);
            cboUsername.TabIndex = 2;
            // 
            // txtPassword
            // 
            txtPassword.Location = new System.Drawing.Point(36, 174);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new System.Drawing.Size(198, 20);
            txtPassword.TabIndex = 4;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(119, 228);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(60, 23);
            btnCancel.TabIndex = 6;
            btnCancel.Tag = "Cancel";
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            btnOK.Location = new System.Drawing.Point(47, 228);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(60, 23);
            btnOK.TabIndex = 5;
            btnOK.Tag = "login";
            btnOK.Text = "Login";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new System.EventHandler(btnOK_Click);
            // 
            // svrBrws
            // 
            svrBrws.Location = new System.Drawing.Point(191, 218);
            svrBrws.Name = "svrBrws";
            svrBrws.Size = new System.Drawing.Size(75, 23);
            svrBrws.TabIndex = 26;
            svrBrws.Text = "Server";
            svrBrws.UseVisualStyleBackColor = true;
            svrBrws.Click += new System.EventHandler(svrBrws_Click);
            // 
            // OemClientLogin
            // 
            this.AcceptButton = btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 271);
            this.Controls.Add(svrBrws);
            this.Controls.Add(btnCancel);
            this.Controls.Add(btnOK);
            this.Controls.Add(txtPassword);
            this.Controls.Add(cboUsername);
            this.Controls.Add(labUsername);
            this.Controls.Add(labPassword);
            this.Controls.Add(labServer);
            this.Controls.Add(pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OemClientLogin";
            this.Text = "Net2 Login";
            this.Load += new System.EventHandler(OemClientLogin_Load);
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
