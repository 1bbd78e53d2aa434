/*
 * Shows a warning with an operator login that gates the install. Submit checks the typed name and
 * password against the Users and Operators tables and closes with OK on success. Cancel closes
 * with Cancel, and six failed tries set the result to Abort. Each constructor copies
 * DataProvider's connection string into Net2Settings, which the login query then reads. The Load
 * event swaps in translated captions when a resource set was given.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Deployment.WindowsInstaller;
using Zalleren.Net2.Utils;
namespace Zalleren.CustomAction.CustomForms;
public class EncryptionInstallWarning : Form
{
	private readonly Session session;
	private ResourceSet translationSet;
	/// <summary>
	/// Counts failed Submit attempts; reaching maxLoginAttempts sets the Abort result.
	/// </summary>
	private int loginAttempts;
	private readonly int maxLoginAttempts = 6;
	private IContainer components;
	private GroupBox gbLogin;
	private Label lbPassword;
	private TextBox tbPassword;
	private Label lbOperator;
	private TextBox tbUsername;
	private Label lbLine;
	private GroupBox groupBox1;
	private LinkLabel llSupportHomepage;
	private Button btnSubmit;
	private Button btnCancel;
	private LinkLabel lbMoreInfo;
	private Label lbText;
	public EncryptionInstallWarning(Session session, ResourceSet resourceSet)
	{
		InitializeComponent();
		this.session = session;
		translationSet = resourceSet;
		Net2Settings.ConnectionString = DataProvider.ConnectionString;
	}
	public EncryptionInstallWarning(ResourceSet resourceSet)
	{
		InitializeComponent();
		translationSet = resourceSet;
		Net2Settings.ConnectionString = DataProvider.ConnectionString;
	}
	public EncryptionInstallWarning()
	{
		InitializeComponent();
		Net2Settings.ConnectionString = DataProvider.ConnectionString;
	}
	private void EncryptionInstallWarning_Load(object sender, EventArgs e)
	{
		LoadTranslationStrings();
	}
	private void LoadTranslationStrings()
	{
		// The parameterless constructor leaves this null, so the designer captions stay in place.
		if (translationSet != null)
		{
			lbText.Text = translationSet.GetString("301");
			btnCancel.Text = translationSet.GetString("102");
			btnSubmit.Text = translationSet.GetString("302");
			lbOperator.Text = translationSet.GetString("303");
			lbPassword.Text = translationSet.GetString("304");
			llSupportHomepage.Text = translationSet.GetString("111");
			lbMoreInfo.Text = translationSet.GetString("307");
		}
	}
	private void llSupportHomepage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		Process.Start("https://www.vendor-support.example/contact-us/our-technical-support/");
	}
	private void btnCancel_Click(object sender, EventArgs e)
	{
		base.DialogResult = DialogResult.Cancel;
		Close();
	}
	private void btnSubmit_Click(object sender, EventArgs e)
	{
		if (AttemptLogin(tbUsername.Text, tbPassword.Text))
		{
			base.DialogResult = DialogResult.OK;
			Close();
		}
		else
		{
			MessageBox.Show(translationSet.GetString("305"));
			loginAttempts++;
			// Setting DialogResult on a form shown with ShowDialog closes it, so the sixth failure
			// ends the dialog with Abort.
			if (loginAttempts >= maxLoginAttempts)
			{
				base.DialogResult = DialogResult.Abort;
			}
		}
	}
	private bool AttemptLogin(string username, string password)
	{
		// Doubling apostrophes keeps a name that contains one inside the quoted SQL literal.
		string escapedUsername = username.Replace("'", "''");
		// The display name is the first name and surname joined by a space, or whichever of the
		// two is non-empty. Several operators can share that name, so every matching row is tried.
		DataSet dataSet = DataProvider.GetDataSet($"SELECT data.UserID, data.Username, Operators.Password, Operators.Rights, OperatorRoleID FROM (SELECT UserID, CASE WHEN FirstName <> '' AND Surname <> '' THEN FirstName + ' ' + Surname WHEN FirstName <> '' THEN FirstName WHEN Surname <> '' THEN Surname ELSE '' END AS Username FROM Users) AS data INNER JOIN Operators ON data.UserID = Operators.UserID WHERE (data.Username = '{escapedUsername}')", Net2Settings.ConnectionString);
		foreach (DataRow row in dataSet.Tables[0].Rows)
		{
			string storedPassword = (string)row["Password"];
			string salt = Net2Encryption.SHA256ExtractSalt(storedPassword);
			// The stored value is the salt followed by its hash, so rebuilding it from the
			// extracted salt and the typed password allows a direct string comparison.
			string expectedPassword = salt + Net2Encryption.SHA256CreatePasswordHash(salt, password);
			int userId = (int)row["UserId"];
			int operatorRoleId = (int)row["OperatorRoleID"];
			// A negative user ID ends the search with a failure, even if later rows would match.
			if (userId < 0)
			{
				return false;
			}
			if (storedPassword.Length <= 7 || !storedPassword.Equals(expectedPassword))
			{
				continue;
			}
			// Role 0 passes on the password alone; other roles also need the rights check below.
			if (operatorRoleId == 0)
			{
				return true;
			}
			string rights = Net2Encryption.RijndaelDecrypt((string)row["Rights"]);
			int rightsValue = int.Parse(rights) % 100;
			// The decrypted rights must parse as an integer and be at least six characters long.
			// For example, "00004210" gives 4210 % 100 = 10, and its first six characters "000042"
			// parse to 42, so the login passes only for user 42.
			if (rightsValue == 10 && int.TryParse(rights.Substring(0, 6), out rightsValue) && rightsValue == userId)
			{
				return true;
			}
		}
		return false;
	}
	private void lbMoreInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		EncWarningMoreInfo encWarningMoreInfo = new EncWarningMoreInfo(translationSet);
		encWarningMoreInfo.ShowDialog();
	}
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Zalleren.CustomAction.CustomForms.EncryptionInstallWarning));
		this.gbLogin = new System.Windows.Forms.GroupBox();
		this.lbMoreInfo = new System.Windows.Forms.LinkLabel();
		this.btnSubmit = new System.Windows.Forms.Button();
		this.lbPassword = new System.Windows.Forms.Label();
		this.tbPassword = new System.Windows.Forms.TextBox();
		this.lbOperator = new System.Windows.Forms.Label();
		this.tbUsername = new System.Windows.Forms.TextBox();
		this.lbLine = new System.Windows.Forms.Label();
		this.groupBox1 = new System.Windows.Forms.GroupBox();
		this.llSupportHomepage = new System.Windows.Forms.LinkLabel();
		this.btnCancel = new System.Windows.Forms.Button();
		this.lbText = new System.Windows.Forms.Label();
 		this.gbLogin.SuspendLayout();
 		this.groupBox1.SuspendLayout();
 		this.SuspendLayout();
 		this.gbLogin.Controls.Add(this.lbMoreInfo);
 		this.gbLogin.Controls.Add(this.btnSubmit);
 		this.gbLogin.Controls.Add(this.lbPassword);
 		this.gbLogin.Controls.Add(this.tbPassword);
 		this.gbLogin.Controls.Add(this.lbOperator);
 		this.gbLogin.Controls.Add(this.tbUsername);
 		this.gbLogin.Location = new System.Drawing.Point(12, 118);
 		this.gbLogin.Name = "gbLogin";
 		this.gbLogin.Size = new System.Drawing.Size(577, 112);
 		this.gbLogin.TabIndex = 0;
 		this.gbLogin.TabStop = false;
 		this.gbLogin.Text = "Net2 Login";
 		this.lbMoreInfo.AutoSize = true;
 		this.lbMoreInfo.LinkColor = System.Drawing.Color.FromArgb(86, 170, 28);
 		this.lbMoreInfo.Location = new System.Drawing.Point(5, 91);
 		this.lbMoreInfo.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
 		this.lbMoreInfo.Name = "lbMoreInfo";
 		this.lbMoreInfo.Size = new System.Drawing.Size(51, 13);
 		this.lbMoreInfo.TabIndex = 4;
 		this.lbMoreInfo.TabStop = true;
 		this.lbMoreInfo.Text = "More info";
 		this.lbMoreInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbMoreInfo_LinkClicked);
 		this.btnSubmit.Location = new System.Drawing.Point(362, 74);
 		this.btnSubmit.Name = "btnSubmit";
 		this.btnSubmit.Size = new System.Drawing.Size(75, 23);
 		this.btnSubmit.TabIndex = 3;
 		this.btnSubmit.Text = "Submit";
 		this.btnSubmit.UseVisualStyleBackColor = true;
 		this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
 		this.lbPassword.Location = new System.Drawing.Point(8, 51);
 		this.lbPassword.Name = "lbPassword";
 		this.lbPassword.Size = new System.Drawing.Size(187, 13);
 		this.lbPassword.TabIndex = 1;
 		this.lbPassword.Text = "Password:";
 		this.lbPassword.TextAlign = System.Drawing.ContentAlignment.TopRight;
 		this.tbPassword.Location = new System.Drawing.Point(201, 48);
 		this.tbPassword.Name = "tbPassword";
 		this.tbPassword.PasswordChar = '*';
 		this.tbPassword.Size = new System.Drawing.Size(236, 20);
 		this.tbPassword.TabIndex = 1;
 		this.lbOperator.Location = new System.Drawing.Point(13, 25);
 		this.lbOperator.Name = "lbOperator";
 		this.lbOperator.Size = new System.Drawing.Size(182, 13);
 		this.lbOperator.TabIndex = 1;
 		this.lbOperator.Text = "Operator:";
 		this.lbOperator.TextAlign = System.Drawing.ContentAlignment.TopRight;
 		this.tbUsername.Location = new System.Drawing.Point(201, 22);
 		this.tbUsername.Name = "tbUsername";
 		this.tbUsername.Size = new System.Drawing.Size(236, 20);
 		this.tbUsername.TabIndex = 0;
 		this.lbLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
 		this.lbLine.Location = new System.Drawing.Point(12, 239);
 		this.lbLine.Name = "lbLine";
 		this.lbLine.Size = new System.Drawing.Size(577, 2);
 		this.lbLine.TabIndex = 14;
 		this.groupBox1.Controls.Add(this.lbText);
 		this.groupBox1.Location = new System.Drawing.Point(12, 12);
 		this.groupBox1.Name = "groupBox1";
 		this.groupBox1.Size = new System.Drawing.Size(577, 100);
 		this.groupBox1.TabIndex = 16;
 		this.groupBox1.TabStop = false;
 		this.llSupportHomepage.AutoSize = true;
 		this.llSupportHomepage.LinkColor = System.Drawing.Color.FromArgb(86, 170, 28);
 		this.llSupportHomepage.Location = new System.Drawing.Point(15, 255);
 		this.llSupportHomepage.Name = "llSupportHomepage";
 		this.llSupportHomepage.Size = new System.Drawing.Size(99, 13);
 		this.llSupportHomepage.TabIndex = 5;
 		this.llSupportHomepage.TabStop = true;
 		this.llSupportHomepage.Text = "Support Homepage";
 		this.llSupportHomepage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llSupportHomepage_LinkClicked);
 		this.btnCancel.Location = new System.Drawing.Point(514, 250);
 		this.btnCancel.Name = "btnCancel";
 		this.btnCancel.Size = new System.Drawing.Size(75, 23);
 		this.btnCancel.TabIndex = 6;
 		this.btnCancel.TabStop = false;
 		this.btnCancel.Text = "Cancel";
 		this.btnCancel.UseVisualStyleBackColor = true;
 		this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
 		this.lbText.Location = new System.Drawing.Point(8, 16);
 		this.lbText.Name = "lbText";
 		this.lbText.Size = new System.Drawing.Size(563, 81);
 		this.lbText.TabIndex = 0;
 		this.lbText.Text = "This installation includes an upgrade to the communication between client and server PCs.\u200B";
 		this.AcceptButton = this.btnSubmit;
 		this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
 		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
 		this.BackColor = System.Drawing.Color.White;
 		base.ClientSize = new System.Drawing.Size(606, 287);
 		base.ControlBox = false;
 		base.Controls.Add(this.btnCancel);
 		base.Controls.Add(this.llSupportHomepage);
 		base.Controls.Add(this.groupBox1);
 		base.Controls.Add(this.lbLine);
 		base.Controls.Add(this.gbLogin);
 		base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
 		base.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
 		base.Name = "EncryptionInstallWarning";
 		base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
 		this.Text = " ";
 		base.Load += new System.EventHandler(this.EncryptionInstallWarning_Load);
 		this.gbLogin.ResumeLayout(false);
 		this.gbLogin.PerformLayout();
 		this.groupBox1.ResumeLayout(false);
 		this.ResumeLayout(false);
 		this.PerformLayout();
	}
}
