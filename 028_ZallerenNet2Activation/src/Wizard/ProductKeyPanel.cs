/*
 * Runs a wizard page where the user enters a digit-only product key and, depending on activation
 * exemption, region and whether the machine is web enabled, an installer key behind a welcome-page
 * checkbox. Each edit or checkbox change recomputes the two validity flags and calls ValidateForm.
 * ValidateForm picks the next page name, or null, and asks the shared controller to refresh
 * navigation. A key-up handler strips non-digits and regroups the key with hyphens. PanelValidate
 * copies the entered values into the shared WizardHelper and ActivationInfo singletons.
 */
using Zalleren.Net2.Language;
using Zalleren.Net2.ProductKeys;
using Zalleren.Net2.Utils;
using Zalleren.Net2.WizardFramework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Zalleren.Net2.Activation.Wizard
{
    public class ProductKeyPanel : WizardPageBase
    {
        private readonly HashSet<char> _allowedChars;
        private readonly ProductKey _productKey;
        /// <summary>
        /// Set only by the product-key text handler; it stays false until a full key passes
        /// ProductKey validation.
        /// </summary>
        private bool _productKeyValid = false;
        /// <summary>
        /// Set to true up front wherever the installer key is disabled or hidden, so ValidateForm
        /// does not wait on a field the user cannot fill.
        /// </summary>
        private bool _installerKeyValid = false;

        private System.ComponentModel.IContainer components = null;
        private Label lblHelp1;
        private TextBox tbProductKey;
        private Label lblProductKey;
        private TextBox tbInstallerKey;
        private Label lblInstallerKey;
        private CheckBox chkCustomWelcomPage;

        public ProductKeyPanel()
        {
            InitializeComponent();
            SetLanguageStrings();
            SetWizardNavigation();

            // Not exempt and not web enabled: the installer key is disabled. Exempt outside an
            // exempt region: the installer fields are hidden. In both cases it counts as valid.
            // Only the checkbox is hidden in the two remaining cases.
            if (!WizardHelper.GetInstance.Net2Activator.IsActivationExempt())
            {
                if (WizardHelper.GetInstance.IsMachineWebEnabled == false)
                {
                    lblInstallerKey.Enabled = false;
                    tbInstallerKey.Enabled = false;
                    chkCustomWelcomPage.Visible = false;
                    _installerKeyValid = true;
                }
            }
            else
            {
                if (!Licencing.IsExemptRegion())
                {
                    chkCustomWelcomPage.Visible = false;
                    lblInstallerKey.Visible = false;
                    tbInstallerKey.Visible = false;
                    _installerKeyValid = true;
                }
                else
                {
                    chkCustomWelcomPage.Visible = false;
                }
            }

            // Hyphens are not allowed characters, so typed hyphens are stripped and then
            // reinserted by the key-up regrouping.
            _allowedChars = new HashSet<char>("0123456789".ToList());
            _productKey = new ProductKey();
            // Runs once with the product key still invalid, so the next target starts as null.
            ValidateForm();
        }

        private void SetWizardNavigation()
        {
            PanelName = Name;
            NavigateFinish = false;
        }

        private void ValidateForm()
        {
            // A valid product key is always needed. The installer key is needed only outside
            // exempt regions.
            if (_productKeyValid && (Licencing.IsExemptRegion() || _installerKeyValid))
            {
                if (Licencing.IsExemptRegion())
                {
                    if (chkCustomWelcomPage.Checked && WizardHelper.GetInstance.IsMachineWebEnabled)
                    {
                        NextTargetName = "ZallerenIdRegisterPanel";
                    }
                    else
                    {
                        NextTargetName = "Screen3";
                    }
                }
                else
                {
                    if (WizardHelper.GetInstance.IsMachineWebEnabled)
                    {
                        NextTargetName = "ZallerenIdRegisterPanel";
                    }
                    else
                    {
                        NextTargetName = "ZallerenIdBenefitsPanel";
                    }
                }
            }
            else
            {
                NextTargetName = null;
            }

            WizardHelper.GetInstance.Controller.RefreshNavigation(this);
        }

        private void tbProductKey_TextChanged(object sender, EventArgs e)
        {
            // The && binds tighter than ?:, so ValidateProductKey runs only for a 16-character
            // text that contains a hyphen.
            _productKeyValid = tbProductKey.Text.Length == 16 && tbProductKey.Text.Contains("-") ? ValidateProductKey() : false;
            ValidateForm();
        }

        private void SetLanguageStrings()
        {
            ScreenTitle = Lang.LoadString(2056);
            lblProductKey.Text = Lang.LoadString(2055);
            lblInstallerKey.Text = Lang.LoadString(2154);
            lblHelp1.Text = Lang.LoadString(2058);
            chkCustomWelcomPage.Text = Lang.LoadString(2059);
        }

        private bool ValidateProductKey()
        {
            try
            {
                // Any exception from the key check counts as an invalid key instead of reaching
                // the UI.
                return _productKey.ValidateProductKey(tbProductKey.Text) == ProductKeyStatus.SUCCESS;
            }
            catch
            {
                return false;
            }
        }

        private bool ValidateInstallerKey()
        {
            if (string.IsNullOrEmpty(tbInstallerKey.Text))
            {
                return false;
            }
            // Upper-cased before the format check, matching the upper-cased value PanelValidate
            // stores.
            return WizardHelper.GetInstance.Net2Activator.IsInstallerKeyFormatValid(tbInstallerKey.Text.ToUpper()) ?
                true : false;
        }

        public override bool PanelValidate()
        {
            WizardHelper.GetInstance.IsActivationExemptCustomizeWelcomePage = chkCustomWelcomPage.Checked;
            ActivationInfo.GetInstance.Details.InstallerKey = tbInstallerKey.Text.ToUpper();
            ActivationInfo.GetInstance.Details.ProductKey = tbProductKey.Text;
            return NavigateNext;
        }

        private void tbInstallerKey_TextChanged(object sender, EventArgs e)
        {
            _installerKeyValid = ValidateInstallerKey();
            ValidateForm();
        }

        private void tbProductKey_KeyUp(object sender, KeyEventArgs e)
        {
            // Arrow keys return early as well, so moving the caret never rewrites the text.
            if ((e.KeyData == Keys.Left) ||
                (e.KeyData == Keys.Right) ||
                (e.KeyData == Keys.Up) ||
                (e.KeyData == Keys.Down) ||
                ((e.KeyCode == Keys.C) && (e.Modifiers == Keys.Control)))
            {
                // EntLib-93, don't modify the text when copying
                return;
            }

            foreach (char c in tbProductKey.Text.Where(notIn))
            {
                // Each Replace assigns Text, which raises TextChanged and revalidates the partial
                // key.
                tbProductKey.Text = tbProductKey.Text.Replace(c.ToString(), "");
            }

            // Now add hyphens
            int hyphenCount = 0;
            int limit = 0;
            int positionCount = 0;
            string resultantString = "";
            string stringIncludingHyphen = tbProductKey.Text;

            // Trace for "12345678": after "1234" the next character is '5', so a hyphen is added.
            // After "5678" nothing follows, so none is added. The result is "1234-5678".
            for (int i = 0; i < stringIncludingHyphen.Length; i++)
            {
                char letter = stringIncludingHyphen[i];
                limit++;
                positionCount++;
                resultantString += letter.ToString();
                resultantString = resultantString.ToUpper();
                if (letter == '-')
                {
                    limit = 0;
                    continue;
                }
                if (limit == 4)
                {
                    hyphenCount++;
                    limit = 0;
                    // Insert a hyphen after every 4 characters...
                    if (tbProductKey.Text.Length > positionCount && (tbProductKey.Text.Substring(positionCount, 1) != "-") && hyphenCount < 5)
                    {
                        resultantString += "-";
                    }
                }
            }

            // Assigning only on change avoids a redundant TextChanged. The caret is then moved to
            // the end of the rewritten text.
            if (resultantString != tbProductKey.Text)
            {
                tbProductKey.Text = resultantString;
                tbProductKey.SelectionStart = tbProductKey.Text.Length + 1;
            }
        }

        private void chkRegister_CheckedChanged(object sender, EventArgs e)
        {
            if (chkCustomWelcomPage.Checked)
            {
                _installerKeyValid = ValidateInstallerKey();
            }
            else
            {
                tbInstallerKey.Text = "";
                _installerKeyValid = true;
            }
            tbInstallerKey.Enabled = chkCustomWelcomPage.Checked;
            lblInstallerKey.Enabled = chkCustomWelcomPage.Checked;
            ValidateForm();
        }

        private bool notIn(char c)
        {
            return _allowedChars.Contains(c) == false;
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
        /// Builds the controls, sets the tab order (help, product key label and box, checkbox,
        /// installer label and box), and wires the TextChanged, KeyUp and CheckedChanged handlers
        /// that drive validation.
        /// </summary>
        private void InitializeComponent()
        {
            lblHelp1 = new Label();
            tbProductKey = new TextBox();
            lblProductKey = new Label();
            tbInstallerKey = new TextBox();
            lblInstallerKey = new Label();
            chkCustomWelcomPage = new CheckBox();
            ClientAreaPanel.SuspendLayout();
            SuspendLayout();
            //
            // ClientAreaPanel
            //
            ClientAreaPanel.Controls.Add(chkCustomWelcomPage);
            ClientAreaPanel.Controls.Add(tbInstallerKey);
            ClientAreaPanel.Controls.Add(lblInstallerKey);
            ClientAreaPanel.Controls.Add(lblHelp1);
            ClientAreaPanel.Controls.Add(tbProductKey);
            ClientAreaPanel.Controls.Add(lblProductKey);
            //
            // lblHelp1
            //
            lblHelp1.AutoSize = true;
            lblHelp1.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblHelp1.Location = new Point(20, 20);
            lblHelp1.MaximumSize = new Size(560, 60);
            lblHelp1.Name = "lblHelp1";
            lblHelp1.Size = new Size(300, 15);
            lblHelp1.TabIndex = 0;
            lblHelp1.Text = "Enter your product key.";
            //
            // tbProductKey
            //
            tbProductKey.BorderStyle = BorderStyle.FixedSingle;
            tbProductKey.CausesValidation = false;
            tbProductKey.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tbProductKey.Location = new Point(150, 80);
            tbProductKey.MaxLength = 16;
            tbProductKey.Name = "tbProductKey";
            tbProductKey.Size = new Size(200, 23);
            tbProductKey.TabIndex = 2;
            tbProductKey.TextChanged += new EventHandler(tbProductKey_TextChanged);
            tbProductKey.KeyUp += new KeyEventHandler(tbProductKey_KeyUp);
            //
            // lblProductKey
            //
            lblProductKey.AutoSize = true;
            lblProductKey.BackColor = Color.Transparent;
            lblProductKey.CausesValidation = false;
            lblProductKey.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblProductKey.Location = new Point(20, 83);
            lblProductKey.MaximumSize = new Size(120, 0);
            lblProductKey.Name = "lblProductKey";
            lblProductKey.Size = new Size(75, 15);
            lblProductKey.TabIndex = 1;
            lblProductKey.Text = "Product key:";
            //
            // tbInstallerKey
            //
            tbInstallerKey.BorderStyle = BorderStyle.FixedSingle;
            tbInstallerKey.CausesValidation = false;
            tbInstallerKey.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tbInstallerKey.Location = new Point(150, 145);
            tbInstallerKey.MaxLength = 37;
            tbInstallerKey.Name = "tbInstallerKey";
            tbInstallerKey.Size = new Size(200, 23);
            tbInstallerKey.TabIndex = 5;
            tbInstallerKey.TextChanged += new EventHandler(tbInstallerKey_TextChanged);
            //
            // lblInstallerKey
            //
            lblInstallerKey.AutoSize = true;
            lblInstallerKey.BackColor = Color.Transparent;
            lblInstallerKey.CausesValidation = false;
            lblInstallerKey.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblInstallerKey.Location = new Point(20, 148);
            lblInstallerKey.MaximumSize = new Size(120, 0);
            lblInstallerKey.Name = "lblInstallerKey";
            lblInstallerKey.Size = new Size(75, 15);
            lblInstallerKey.TabIndex = 4;
            lblInstallerKey.Text = "Installer key:";
            //
            // chkCustomWelcomPage
            //
            chkCustomWelcomPage.AutoSize = true;
            chkCustomWelcomPage.Location = new Point(150, 115);
            chkCustomWelcomPage.MaximumSize = new Size(200, 20);
            chkCustomWelcomPage.Name = "chkCustomWelcomPage";
            chkCustomWelcomPage.Size = new Size(180, 20);
            chkCustomWelcomPage.TabIndex = 3;
            chkCustomWelcomPage.Text = "Customise welcome page";
            chkCustomWelcomPage.UseVisualStyleBackColor = true;
            chkCustomWelcomPage.CheckedChanged += new EventHandler(chkRegister_CheckedChanged);
            //
            // ProductKeyPanel
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Inherit;
            Name = "ProductKeyPanel";
            ScreenTitle = "Product Key";
            ClientAreaPanel.ResumeLayout(false);
            ClientAreaPanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
