/*
 * Two activation wizard pages. DisclosurePanel shows three consent check boxes, all checked by
 * default, and copies their states into the shared ActivationInfo details when it is validated.
 * FinishPanel starts a background thread when it becomes active. The thread chooses registration,
 * online activation or offline activation from WizardHelper flags and stores any failure text in
 * _errorMessage. It then returns to the UI thread to show the result. On success the page stores
 * licence data and routes to the done page; on failure it sets a back target so the user can
 * retry.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using log4net;
using Zalleren.Net2.Activation.Properties;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;
using Zalleren.Net2.WizardFramework;

namespace Zalleren.Net2.Activation.Wizard
{
	public class DisclosurePanel : WizardPageBase
	{
		private bool _canResetDisclosureValues = true;
		private System.ComponentModel.IContainer components;

		public DisclosurePanel()
		{
			InitializeComponent();
			SetLanguageStrings();
			// Must follow InitializeComponent, because PanelName is copied from the Name that
			// InitializeComponent assigns.
			SetWizardNavigation();
		}

	    private void SetWizardNavigation()
	    {
	        PanelName = Name;
			// Going back leads to Welcome when no product key is stored yet, otherwise to the
			// ProductKey page.
			if(string.IsNullOrEmpty(Licencing.GetProductKey()))
	            PreviousTargetName = ActivationPanelName.Welcome;
	        else
	            PreviousTargetName = ActivationPanelName.ProductKey;
	        NavigateFinish = false;
	        NextTargetName = ActivationPanelName.Disclosure;
	    }

        private void SetLanguageStrings()
        {
            // Replaces the designer's default texts with localized strings.
            ScreenTitle = Lang.LoadString(336);
            chkDisclosureConsent.Text = Lang.LoadString(436);
            chkDisplayInstallersDetails.Text = Lang.LoadString(437);
            chkDisplayBuyTokensLink.Text = Lang.LoadString(435);
        }

        /// <summary>
        /// Each call overwrites the three consent flags in the shared details, so the last
        /// validation wins; the result comes from the base NavigateNext and does not depend on
        /// which boxes are ticked.
        /// </summary>
        public override bool PanelValidate()
        {
            ActivationInfo.GetInstance.Details.HasGivenDisclosureConsent = chkDisclosureConsent.Checked;
            ActivationInfo.GetInstance.Details.DisplayInstallerDetails = chkDisplayInstallersDetails.Checked;
            ActivationInfo.GetInstance.Details.BuyTokenUrlReq = chkDisplayBuyTokensLink.Checked;
            return base.NavigateNext;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected internal System.Windows.Forms.CheckBox chkDisplayBuyTokensLink;

        protected internal System.Windows.Forms.CheckBox chkDisplayInstallersDetails;

        protected internal System.Windows.Forms.CheckBox chkDisclosureConsent;

        private void InitializeComponent()
        {
            this.chkDisplayBuyTokensLink = new System.Windows.Forms.CheckBox();
            this.chkDisplayInstallersDetails = new System.Windows.Forms.CheckBox();
            this.chkDisclosureConsent = new System.Windows.Forms.CheckBox();
            this.ClientAreaPanel.SuspendLayout();
            base.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DisclosurePanel";
            this.ScreenTitle = "Disclosure Panel";
            this.ClientAreaPanel.Controls.Add(this.chkDisclosureConsent);
            this.chkDisplayBuyTokensLink.BackColor = System.Drawing.Color.Transparent;
            this.chkDisplayBuyTokensLink.CausesValidation = false;
            this.chkDisplayBuyTokensLink.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.chkDisplayBuyTokensLink.Checked = true;
            this.chkDisplayBuyTokensLink.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDisplayBuyTokensLink.Location = new System.Drawing.Point(111, 112);
            this.chkDisplayBuyTokensLink.MaximumSize = new System.Drawing.Size(113, 34);
            this.chkDisplayBuyTokensLink.Name = "chkDisplayBuyTokensLink";
            this.chkDisplayBuyTokensLink.Size = new System.Drawing.Size(113, 34);
            this.chkDisplayBuyTokensLink.TabIndex = 8;
            this.chkDisplayBuyTokensLink.Text = "Please send me a link to my token accounts.";
            this.chkDisplayBuyTokensLink.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.chkDisplayBuyTokensLink.UseVisualStyleBackColor = true;
            this.chkDisplayInstallersDetails.BackColor = System.Drawing.Color.Transparent;
            this.chkDisplayInstallersDetails.CausesValidation = false;
            this.chkDisplayInstallersDetails.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.chkDisplayInstallersDetails.Checked = true;
            this.chkDisplayInstallersDetails.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDisplayInstallersDetails.Location = new System.Drawing.Point(111, 73);
            this.chkDisplayInstallersDetails.MaximumSize = new System.Drawing.Size(113, 34);
            this.chkDisplayInstallersDetails.Name = "chkDisplayInstallersDetails";
            this.chkDisplayInstallersDetails.Size = new System.Drawing.Size(113, 34);
            this.chkDisplayInstallersDetails.TabIndex = 6;
            this.chkDisplayInstallersDetails.Text = "Please share my installer details within Zalleren.";
            this.chkDisplayInstallersDetails.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.chkDisplayInstallersDetails.UseVisualStyleBackColor = true;
            this.ClientAreaPanel.Controls.Add(this.chkDisplayBuyTokensLink);
            this.ClientAreaPanel.Controls.Add(this.chkDisplayInstallersDetails);
            this.chkDisclosureConsent.BackColor = System.Drawing.Color.Transparent;
            this.chkDisclosureConsent.CausesValidation = false;
            this.chkDisclosureConsent.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.chkDisclosureConsent.Checked = true;
            this.chkDisclosureConsent.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDisclosureConsent.Location = new System.Drawing.Point(111, 42);
            this.chkDisclosureConsent.MaximumSize = new System.Drawing.Size(113, 62);
            this.chkDisclosureConsent.MinimumSize = new System.Drawing.Size(0, 40);
            this.chkDisclosureConsent.Name = "chkDisclosureConsent";
            this.chkDisclosureConsent.Size = new System.Drawing.Size(113, 40);
            this.chkDisclosureConsent.TabIndex = 7;
            this.chkDisclosureConsent.Text = "Please tell me more about the installation\r\n of Zalleren Net2 and opening offers.";
            this.chkDisclosureConsent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.chkDisclosureConsent.UseVisualStyleBackColor = true;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.ClientAreaPanel.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }

	public class FinishPanel : WizardPageBase
	{
		/// <summary>
		/// An empty string means success. SetActive resets it on the UI thread, the worker thread
		/// writes it, and CompleteActivationLocal reads it after the worker's branch has finished.
		/// </summary>
		private string _errorMessage;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblResult;
		private System.Windows.Forms.Panel panelLongProcess;
		private System.Windows.Forms.PictureBox pictureBox1;
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public FinishPanel()
        {
            InitializeComponent();
            SetWizardNavigation();
        }

	    private void SetWizardNavigation()
	    {
	        PanelName = Name;
	        NavigateFinish = true;
	        NextTargetName = null;
	    }

	    /// <summary>
	    /// Uses the activation key with the installer key; a false result or an exception both give
	    /// message 454.
	    /// </summary>
	    private void ActivateSoftwareOffline()
		{
			try
			{
			    var activationResult = 
					WizardHelper.GetInstance.Net2Activator.ActivateSoftwareWithActivationKey(
	                                                    ActivationInfo.GetInstance.Details.ActivationKey,
	                                                    ActivationInfo.GetInstance.Details.InstallerKey);
	            

				if(!activationResult)
					_errorMessage = Lang.LoadString(454);
			}
			catch(Exception ex)
			{
				_errorMessage = Lang.LoadString(454);
				_logger.Error(ex);
			}
		}

	    private void RegisterSoftware()
	    {
	        // Returns without touching _errorMessage, which the completion step reads as success.
	        if (!WizardHelper.GetInstance.IsMachineWebEnabled)
	            return;

	        try
	        {
	            var registrationResult =
	                WizardHelper.GetInstance.Net2Activator.
	                RegisterProductKeyOnly(
	                    ActivationInfo.GetInstance.Details.ProductKey);
	            
                if(!registrationResult)
	            {
	                // The server's reply text is shown when present; otherwise the generic message
	                // 314 is used.
	                _errorMessage = string.IsNullOrEmpty(WebServiceConsumer.ReplyFromResponse)
	                                    ? Lang.LoadString(314)
	                                    : WebServiceConsumer.ReplyFromResponse;
	            }
	        }
	        catch(Exception ex)
	        {
	            _errorMessage = Lang.LoadString(314);
	            _logger.Error(ex);
	        }
	    }

	    private void ActivateSoftwareOnline()
		{
			try
			{
				
				var activationResult = 
					WizardHelper.GetInstance.Net2Activator.ActivateSoftwareWithInstallerKey(ActivationInfo.GetInstance.Details.InstallerKey);
	            

				if(!activationResult)
				{
				    _errorMessage = string.IsNullOrEmpty(WebServiceConsumer.ReplyFromResponse)
				                        ? Lang.LoadString(314)
				                        : WebServiceConsumer.ReplyFromResponse;
                }
			}
			catch(Exception ex)
			{
                _errorMessage = Lang.LoadString(314);
                _logger.Error(ex);
			}
		}

        /// <summary>
        /// Example: an exempt install without the customize-welcome flag goes back to
        /// CustomizeProduct; a non-exempt, web-enabled one goes back to Welcome.
        /// </summary>
        private void SetBackwardsNavigation()
        {
			if(WizardHelper.GetInstance.Net2Activator.IsActivationExempt())
				PreviousTargetName = 
					WizardHelper.GetInstance.IsActivationExemptCustomizeWelcomePage?
						ActivationPanelName.Welcome : ActivationPanelName.CustomizeProduct;
	        else
	            PreviousTargetName = 
                    WizardHelper.GetInstance.IsMachineWebEnabled?
						ActivationPanelName.Welcome : ActivationPanelName.InstallerKey;

            WizardHelper.GetInstance.Controller.RefreshNavigation(this);
        }

        private void ActivateSoftware()
		{
			// Exempt, no customize-welcome and web-enabled registers only. Any other web-enabled
			// case activates online. Not web-enabled and not exempt activates offline. Exempt and
			// not web-enabled only logs, leaving _errorMessage empty, so it completes as a
			// success.
			if(WizardHelper.GetInstance.Net2Activator.IsActivationExempt() &&
				!WizardHelper.GetInstance.IsActivationExemptCustomizeWelcomePage && 
				WizardHelper.GetInstance.IsMachineWebEnabled)
				RegisterSoftware();
            else if (WizardHelper.GetInstance.IsMachineWebEnabled)
                ActivateSoftwareOnline();
            else if (!WizardHelper.GetInstance.IsMachineWebEnabled && !WizardHelper.GetInstance.Net2Activator.IsActivationExempt())
                ActivateSoftwareOffline();
            else
            {
                _logger.Info("Your System is misconfigured on activation mode");
            }

            // This runs on the worker thread started in SetActive, so the completion step, which
            // touches controls, is marshalled to the UI thread.
            if (InvokeRequired)
                Invoke(new MethodInvoker(CompleteActivationLocal));
			else
				CompleteActivationLocal();
        }

		private void CompleteActivationLocal()
		{
			panelLongProcess.Visible = false;

			// A non-empty message shows the error and sets a back target so the user can leave the
			// page.
			if(_errorMessage != "")
			{
				ScreenTitle = Lang.LoadString(312);
				_logger.Error(_errorMessage);
				NavigateFinish = true;
				SetBackwardsNavigation();
				lblResult.Text = _errorMessage;
			}
			else
			{
			    try
			    {
			        // A product key already on record is kept, and the one entered in the wizard
			        // is saved only when none is stored.
			        if (string.IsNullOrEmpty(Licencing.GetProductKey()))
			            Licencing.SaveProductKey(ActivationInfo.GetInstance.Details.ProductKey);
			        
                    Licencing.CreateApplicationLicences<Licencing.LicencedAppsPro>();

                    ActivationInfo.GetInstance.UpdateDatabase();

			        // Clearing the closing message lets the wizard close without a prompt.
			        WizardHelper.GetInstance.Controller.WizardClosingMessage = "";

			        NextTargetName = ActivationPanelName.DonePageName;
			        // A null back target blocks returning from this page once activation has
			        // succeeded.
			        PreviousTargetName = null;
			        // IsDirty is cleared before Refresh, so the activator reloads in a clean
			        // state.
			        WizardHelper.GetInstance.Net2Activator.IsDirty = false;
			        WizardHelper.GetInstance.Net2Activator.Refresh();

			        WizardHelper.GetInstance.Controller.RefreshNavigation(this);
			        NavigateFinish = true;

			        ScreenTitle = Lang.LoadString(353);
			    }
			    catch(Exception ex)
			    {
			        // A failure while saving licences shows the error title, but the navigation
			        // already set above stays as it is.
			        ScreenTitle = Lang.LoadString(312);
			        _logger.Error(ex);
			    }
			}
        }	

		public override void SetActive()
		{
			panelLongProcess.Visible = true;
			ScreenTitle = Lang.LoadString(418);

			_errorMessage = "";
			lblResult.Text = _errorMessage;

			// A background thread does not keep the process alive if the wizard closes while
			// activation is still running.
			Thread ActivateThread = new Thread(new ThreadStart(ActivateSoftware));
			ActivateThread.IsBackground = true;
			ActivateThread.Start();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.lblResult = new System.Windows.Forms.Label();
			this.panelLongProcess = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.ClientAreaPanel.SuspendLayout();
			this.panelLongProcess.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// FinishPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "FinishPanel";
			// 
			// lblResult
			// 
			this.lblResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblResult.Location = new System.Drawing.Point( 111, 18);
			this.lblResult.Name = "lblResult";
			this.lblResult.Size = new System.Drawing.Size( 124, 112);
			this.lblResult.TabIndex = 0;
			this.lblResult.Text = "";
			// 
			// panelLongProcess
			// 
			this.panelLongProcess.Location = new System.Drawing.Point(6, 15);
			this.panelLongProcess.Name = "panelLongProcess";
			this.panelLongProcess.Size = new System.Drawing.Size(94, 94);
			this.panelLongProcess.TabIndex = 4;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = Resources.Working;
			this.pictureBox1.Location = new System.Drawing.Point(38, 94);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(19, 19);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// FinishPanel
			//
			this.ClientAreaPanel.Controls.Add(this.panelLongProcess);
			this.ClientAreaPanel.Controls.Add(this.lblResult);
			this.Name = "FinishPanel";
			this.panelLongProcess.Controls.Add(this.pictureBox1);
			this.ClientAreaPanel.ResumeLayout(false);
			this.panelLongProcess.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}
    }
}
