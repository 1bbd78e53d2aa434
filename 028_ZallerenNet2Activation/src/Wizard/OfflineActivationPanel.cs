/*
 * Shows the installation site key on an offline activation wizard page and collects an activation
 * key. The constructor fills the labels and turns marked spans of the step texts into links. It
 * then validates, which leaves no next page until a key is accepted. While the user types, KeyUp
 * inserts dashes and TextChanged upper-cases the key, judges it and refreshes navigation.
 * PanelValidate copies the key into the shared activation details.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Zalleren.Net2.Language;
using Zalleren.Net2.WizardFramework;

namespace Zalleren.Net2.Activation.Wizard
{
	public class OfflineActivationPanel : WizardPageBase
	{
		/// <summary>
		/// Written only by TextChanged and read by ValidateForm to choose the next page.
		/// </summary>
		private bool _activationKeyValid;

		private IContainer components;

		private TextBox tbActivationKey;

		private Label lblActivationKey;

		private Label lblSiteKey;

		private Label lblSiteKeyTitle;

		private LinkLabel lnkInstructions1;

		private LinkLabel lnkInstructions3;

		private LinkLabel lnkInstructions2;

		/// <summary>
		/// Localized texts must be set before BuildInstructionsText looks for link markers in them.
		/// The final ValidateForm replaces the next target from SetWizardNavigation with null.
		/// </summary>
		public OfflineActivationPanel()
		{
			this.InitializeComponent();
			this.lblSiteKey.Text = WizardHelper.GetInstance.Net2Activator.GetSiteKey();
			this.SetLanguageStrings();
			this.SetWizardNavigation();
			this.BuildInstructionsText();
			this.ValidateForm();
		}

		private void BuildInstructionsText()
		{
			this.ProcessLinkLabel(this.lnkInstructions1);
			this.ProcessLinkLabel(this.lnkInstructions2);
			this.ProcessLinkLabel(this.lnkInstructions3);
		}

		private void ProcessLinkLabel(LinkLabel label)
		{
			// The localized step text marks its link with "[*" and "*]". The link area spans the
			// text between them, which starts at the "[*" index. Because the "[*" is removed
			// afterwards, that index then points at the link text itself; the length and the link
			// data leave out the two characters of "[*". The text must contain both markers,
			// otherwise building the link throws.
			int num = label.Text.IndexOf("[*");
			int num2 = label.Text.IndexOf("*]") - 1;
			label.LinkBehavior = LinkBehavior.AlwaysUnderline;
			// Example: in "Go [*site*] now", "[*" is at 3 and "*]" at 9, so num2 is 8. The link
			// area is (3, 4) and the data is "site", which sits at 3 in "Go site now".
			label.LinkArea = new LinkArea(num, num2 - num - 1);
			label.Links[0].LinkData = label.Text.Substring(num + 2, num2 - num - 1);
			label.Text = label.Text.Replace("[*", "");
			label.Text = label.Text.Replace("*]", "");
		}

		/// <summary>
		/// Clears the next target until a key is accepted, then has the controller refresh this
		/// page's navigation.
		/// </summary>
		private void ValidateForm()
		{
			if (this._activationKeyValid)
			{
				this.NextTargetName = "ActivationSuccessPanel";
			}
			else
			{
				this.NextTargetName = null;
			}
			WizardHelper.GetInstance.Controller.RefreshNavigation(this);
		}

		private void SetWizardNavigation()
		{
			this.PanelName = base.Name;
			this.PreviousTargetName = "ActivationPanel";
			this.NextTargetName = "ActivationSuccessPanel";
			this.NavigateFinish = true;
		}

		private void SetLanguageStrings()
		{
			this.ScreenTitle = Lang.LoadString("M_NET2_OFFLINE_ACTIVATION");
			this.lblSiteKeyTitle.Text = Lang.LoadString("L_INSTALLATION_SITE_KEY");
			this.lblActivationKey.Text = Lang.LoadString("L_ACTIVATION_KEY_");
			this.lnkInstructions1.Text = Lang.LoadString("L_OFFLINE_ACTIVATION_INSTRUCTIONS_STEP_1");
			this.lnkInstructions2.Text = Lang.LoadString("L_OFFLINE_ACTIVATION_INSTRUCTIONS_STEP_2");
			this.lnkInstructions3.Text = Lang.LoadString("L_OFFLINE_ACTIVATION_INSTRUCTIONS_STEP_3");
		}

		private void tbActivationKey_TextChanged(object sender, EventArgs e)
		{
			// A key is accepted only at exactly 29 characters, the box's MaxLength, with at least
			// one dash.
			this.tbActivationKey.Text = this.tbActivationKey.Text.ToUpper();
			if (this.tbActivationKey.Text.Length == 29)
			{
				if (this.tbActivationKey.Text.Contains("-"))
				{
					this._activationKeyValid = true;
				}
				else
				{
					this._activationKeyValid = false;
				}
			}
			if (this.tbActivationKey.Text.Length != 29)
			{
				this._activationKeyValid = false;
			}
			this.ValidateForm();
		}

		private void tbActivationKey_KeyUp(object sender, KeyEventArgs e)
		{
			// Backspace and Delete skip reformatting, so a removed dash is not put straight back
			// by the loop below.
			if (e.KeyData == Keys.Back || e.KeyData == Keys.Delete || (e.KeyData == Keys.X && e.Modifiers == Keys.Control))
			{
				return;
			}
			int num = 0;
			string text = "";
			string text2 = this.tbActivationKey.Text;
			int i = 0;
			int j = 0;
			int num2 = 0;
			// num2 counts characters since the last dash, and num counts full groups. After each
			// group of 8, a dash is added only if a non-dash character follows and fewer than four
			// groups are counted, so "ABCDEFGHI" becomes "ABCDEFGH-I".
			while (i < text2.Length)
			{
				char c = text2[i];
				j++;
				text += c.ToString();
				num2++;
				if (c == '-')
				{
					num2 = 0;
				}
				else if (num2 == 8)
				{
					num += 1;
					num2 = 0;
					if (this.tbActivationKey.Text.Length > j && this.tbActivationKey.Text.Substring(j, 1) != "-" && num < 4)
					{
						text += "-";
					}
				}
				i++;
			}
			this.tbActivationKey.Text = text;
			this.tbActivationKey.SelectionStart = this.tbActivationKey.Text.Length + 1;
		}

		private void lnkInstructions_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Only a sender of exactly type LinkLabel is handled, and only link data starting with
			// "http" is opened.
			if (sender.GetType() != typeof(LinkLabel))
			{
				return;
			}
			LinkLabel linkLabel = sender as LinkLabel;
			string text = e.Link.LinkData as string;
			if (text != null)
			{
				linkLabel.Links[linkLabel.Links.IndexOf(e.Link)].Visited = true;
				if (text.StartsWith("http"))
				{
					Process.Start(text);
				}
			}
		}

		public override bool PanelValidate()
		{
			// The key is stored whether or not it was accepted.
			ActivationInfo.GetInstance.Details.ActivationKey = this.tbActivationKey.Text;
			return this.NavigateNext;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The texts set here are replaced by the constructor with the site key and localized
		/// strings.
		/// </summary>
		private void InitializeComponent()
		{
			this.tbActivationKey = new TextBox();
			this.lblActivationKey = new Label();
			this.lblSiteKey = new Label();
			this.lblSiteKeyTitle = new Label();
			this.lnkInstructions1 = new LinkLabel();
			this.lnkInstructions2 = new LinkLabel();
			this.lnkInstructions3 = new LinkLabel();
			this.ClientAreaPanel.SuspendLayout();
			base.SuspendLayout();
			this.tbActivationKey.CausesValidation = false;
			this.tbActivationKey.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.tbActivationKey.Location = new Point(144, 145);
			this.tbActivationKey.MaxLength = 29;
			this.tbActivationKey.Name = "ProductKey";
			this.tbActivationKey.Size = new Size(146, 131);
			this.tbActivationKey.TabIndex = 94;
			this.tbActivationKey.TextChanged += this.tbActivationKey_TextChanged;
			this.tbActivationKey.KeyUp += this.tbActivationKey_KeyUp;
			this.lblActivationKey.AutoSize = true;
			this.lblActivationKey.BackColor = Color.Transparent;
			this.lblActivationKey.CausesValidation = false;
			this.lblActivationKey.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.lblActivationKey.Location = new Point(147, 148);
			this.lblActivationKey.MaximumSize = new Size(149, 0);
			this.lblActivationKey.Name = "ProductKeyLabel";
			this.lblActivationKey.Size = new Size(44, 16);
			this.lblActivationKey.TabIndex = 136;
			this.lblActivationKey.Text = "&locked";
			this.lblSiteKey.AutoSize = true;
			this.lblSiteKey.Location = new Point(150, 12);
			this.lblSiteKey.Name = "lblInstationSiteKey";
			this.lblSiteKey.Size = new Size(65, 16);
			this.lblSiteKey.TabIndex = 151;
			this.lblSiteKey.Text = "lblInstationSiteKey";
			this.lblSiteKeyTitle.AutoSize = true;
			this.lblSiteKeyTitle.Location = new Point(152, 12);
			this.lblSiteKeyTitle.Name = "lblSiteKey";
			this.lblSiteKeyTitle.Size = new Size(153, 16);
			this.lblSiteKeyTitle.TabIndex = 71;
			this.lblSiteKeyTitle.Text = "L_SITEKEY";
			this.lnkInstructions1.Location = new Point(147, 154);
			this.lnkInstructions1.Name = "lnkInstructions1";
			this.lnkInstructions1.Size = new Size(155, 67);
			this.lnkInstructions1.TabIndex = 96;
			this.lnkInstructions1.TabStop = true;
			this.lnkInstructions1.Text = "https://account.activation-portal.example/instal.htm";
			this.lnkInstructions1.LinkClicked += this.lnkInstructions_LinkClicked;
			this.lnkInstructions2.Location = new Point(147, 156);
			this.lnkInstructions2.Name = "lnkInstructions2";
			this.lnkInstructions2.Size = new Size(157, 71);
			this.lnkInstructions2.TabIndex = 154;
			this.lnkInstructions2.TabStop = true;
			this.lnkInstructions2.Text = "https://account.activation-portal.example/applicense.htm";
			this.lnkInstructions2.LinkClicked += this.lnkInstructions_LinkClicked;
			this.lnkInstructions3.Location = new Point(147, 158);
			this.lnkInstructions3.Name = "lnkInstructions3";
			this.lnkInstructions3.Size = new Size(157, 154);
			this.lnkInstructions3.TabIndex = 159;
			this.lnkInstructions3.TabStop = true;
			this.lnkInstructions3.Text = "https://account.activation-portal.example/applicense.htm";
			this.lnkInstructions3.LinkClicked += this.lnkInstructions_LinkClicked;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.Name = "OfflineActivationPanel";
			this.ScreenTitle = "Offline Activation";
			this.ClientAreaPanel.Controls.Add(this.lnkInstructions3);
			this.ClientAreaPanel.Controls.Add(this.lnkInstructions2);
			this.ClientAreaPanel.Controls.Add(this.lnkInstructions1);
			this.ClientAreaPanel.Controls.Add(this.lblSiteKey);
			this.ClientAreaPanel.Controls.Add(this.lblSiteKeyTitle);
			this.ClientAreaPanel.Controls.Add(this.tbActivationKey);
			this.ClientAreaPanel.Controls.Add(this.lblActivationKey);
			this.tbActivationKey.BorderStyle = BorderStyle.FixedSingle;
			this.ClientAreaPanel.ResumeLayout(false);
			this.ClientAreaPanel.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
