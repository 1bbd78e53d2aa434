using System;
using System.Drawing;
using System.Windows.Forms;

using log4net;
using log4net.Config;
using Zalleren.Net2.WizardFramework;
using Zalleren.Net2.Language;
using Zalleren.Net2.Activation;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Activation.Wizard
{
	/// <summary>
	/// Wizard panel for entering an installer key.
	/// </summary>
	public class NewInstallerPanel : WizardPageBase
	{
		#region Private data members

		private bool _installerKeyValid;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox tbInstallerKey;
		private System.Windows.Forms.Label lblInstallerKey;

		#endregion // Private data members

		#region Public methods

		/// <summary>
		/// Construct an instance of this class.
		/// </summary>
		public NewInstallerPanel() : base()
		{
			InitializeComponent();
			SetWizardNavigation();
			SetLanguageStrings();
		}

		#endregion // Public methods

	    /// <summary>
		/// Set wizard navigation.
		/// </summary>
		private void SetWizardNavigation()
		{
			// PanelName is read from base.Name after InitializeComponent has set Name, so the
			// constructor must keep that order.
			PanelName = base.Name;
			NavigateFinish = true;
		}

		/// <summary>
		/// Set screen text.
		/// </summary>
		private void SetLanguageStrings()
		{
			if (!WizardHelper.GetInstance.Net2Activator.IsSoftwareActivated())
			{
				ScreenTitle = Lang.LoadString("StrInstallerKeyScreenTitle");

				if (WizardHelper.GetInstance.Net2Activator.IsActivationExempt())
				{
					// Only applies when the software is not yet activated; an activated install
					// never sets this flag.
					WizardHelper.GetInstance.IsActivationExemptCustomizeWelcomePage = true;
				}
			}
			else
			{
				ScreenTitle = Lang.LoadString("StrNewInstallerKeyScreenTitle");
			}
            lblInstallerKey.Text = Lang.LoadString("StrNewInstallerKeyTitle");
		}

		/// <summary>
		/// Validate the installer key.
		/// </summary>
		/// <returns>True iff the installer key is valid</returns>
		private bool ValidateInstallerKey()
		{
			// An empty key is rejected here before the format check is called.
			if (string.IsNullOrEmpty(tbInstallerKey.Text))
            {
				return false;
            }

            if (!WizardHelper.GetInstance.Net2Activator.IsInstallerKeyFormatValid(tbInstallerKey.Text))
            {
				return false;
            }

			return true;
		}

		/// <summary>
		/// Check validation state and made controls valid and invalid as appropriate.
		/// </summary>
		private void ValidateForm()
		{
			// Next and Finish buttons should be enabled as appropriate
			if (_installerKeyValid)
			{
				// Web-enabled machines go to the installer details page first; others skip
				// straight to the database connection page.
				if (WizardHelper.GetInstance.IsMachineWebEnabled)
				{
					base.NextTargetName = "InstallerInfoPanel";
				}
				else
				{
					base.NextTargetName = "OdbcPanel";
				}
			}
			else
			{
				// A null target leaves no next page, so an empty or badly formatted key keeps the
				// wizard on this page.
				base.NextTargetName = null;
			}

			// Navigation buttons do not update on their own after NextTargetName changes, so the
			// controller is asked to refresh them on every keystroke.
			WizardHelper.GetInstance.Controller.RefreshNavigation(this);
		}

		/// <summary>
		/// Form validation.
		/// </summary>
		/// <returns>True iff okay to move on</returns>
		public override bool PanelValidate()
		{
            // The key is stored whatever its state; whether the wizard moves on is decided by
            // NavigateNext, which reflects the NextTargetName set during the last text change.
            ActivationInfo.GetInstance.Details.InstallerKey = tbInstallerKey.Text;
			return this.NavigateNext;
		}

		/// <summary>
		/// User has entered something into the installer key field.
		/// </summary>
		/// <param name="sender">Event originator</param>
		/// <param name="e">Event data</param>
		private void tbInstallerKey_TextChanged(object sender, EventArgs e)
		{
			// Validate information
			_installerKeyValid = ValidateInstallerKey();

			// Check if all form elements are valid
			ValidateForm();
		}

		#region Designer generated code
   	    #region IDisposable Members

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}
		#endregion // IDisposable Members

		#region Component Designer code

		/// <summary>
		/// Required method for Designer support - do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tbInstallerKey = new System.Windows.Forms.TextBox();
			this.lblInstallerKey = new System.Windows.Forms.Label();
			this.ClientAreaPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// ClientAreaPanel
			// 
			this.ClientAreaPanel.Controls.Add(this.tbInstallerKey);
			this.ClientAreaPanel.Controls.Add(this.lblInstallerKey);
			// 
			// tbInstallerKey
			// 
			this.tbInstallerKey.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbInstallerKey.CausesValidation = false;
			this.tbInstallerKey.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbInstallerKey.Location = new System.Drawing.Point(136, 88);
			this.tbInstallerKey.MaxLength = 55;
			this.tbInstallerKey.Name = "tbInstallerKey";
			this.tbInstallerKey.Size = new System.Drawing.Size(296, 20);
			this.tbInstallerKey.TabIndex = 95;
			this.tbInstallerKey.TextChanged += new System.EventHandler(this.tbInstallerKey_TextChanged);
			// 
			// lblInstallerKey
			// 
			this.lblInstallerKey.AutoSize = true;
			this.lblInstallerKey.BackColor = System.Drawing.Color.Transparent;
			this.lblInstallerKey.CausesValidation = false;
			this.lblInstallerKey.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblInstallerKey.Location = new System.Drawing.Point(16, 88);
			this.lblInstallerKey.MaximumSize = new System.Drawing.Size(118, 0);
			this.lblInstallerKey.Name = "lblInstallerKey";
			this.lblInstallerKey.Size = new System.Drawing.Size(101, 13);
			this.lblInstallerKey.TabIndex = 13;
			this.lblInstallerKey.Text = "Installer Key";
			// 
			// NewInstallerPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Name = "NewInstallerPanel";
			this.ClientAreaPanel.ResumeLayout(false);
			this.ClientAreaPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion // Component Designer code
		#endregion // Designer generated code
	}
}
