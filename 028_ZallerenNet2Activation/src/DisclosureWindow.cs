/*
 * A dialog that shows the disclosure panel with its three checkboxes and a localised title and
 * buttons. Cancel closes the window and changes nothing. Apply puts the checkbox states into a new
 * details object on the shared ActivationInfo instance, closes the window, marks the activator
 * dirty, writes the details to the database and refreshes the activator.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;
using Zalleren.Net2.Activation.Wizard;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;

#endregion

namespace Zalleren.Net2.Activation
{
    /// <summary>
    ///     Data Disclosure Form
    /// </summary>
    public class DisclosureWindow : Form
    {
        /// <summary>
        /// The activator that opened this window; Apply flags it dirty and refreshes it once the
        /// details are saved.
        /// </summary>
        private readonly Net2Activator _net2ActivatorInstance;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="net2ActivatorInstance"></param>
        public DisclosureWindow(Net2Activator net2ActivatorInstance)
        {
            _net2ActivatorInstance = net2ActivatorInstance;
            InitializeComponent();
            // This must run after InitializeComponent, which sets the English defaults
            // "Proposition", "&Apply" and "&Cancel"; running it first would let those defaults
            // overwrite the localised text.
            LocaliseText();
            disclosurePanel1.SetActive();
        }

        private void LocaliseText()
        {
            disclosurePanel1.ScreenTitle = Lang.LoadString("proposition_screen_title");
            Text = Lang.LoadString("proposition_screen_title");
            btnCancel.Text = Lang.LoadString("btnCancel_text");
            btnApply.Text = Lang.LoadString("btnApply_text");
        }

        /// <summary>
        ///     Cancel button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        ///     Apply button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnApply_Click(object sender, EventArgs e)
        {
            // A new object replaces Details outright, so its keys, installer fields and other
            // flags are left null. Only the three consent and display flags get values, so their
            // HasValue properties are true.
            ActivationInfo.GetInstance.Details = new ActivationInfoVo
            {
                HasGivenDisclosureConsent = disclosurePanel1.chkDisclosureConsent.Checked,
                DisplayInstallerDetails = disclosurePanel1.chkDisplayInstallersDetails.Checked,
                BuyTokenUrlReq = disclosurePanel1.chkDisplayBuyTokensLink.Checked
            };
            // The checkbox states were already copied into Details above, so closing here loses
            // none of them.
            Close();
            _net2ActivatorInstance.IsDirty = true;
            ActivationInfo.GetInstance.UpdateDatabase();
            _net2ActivatorInstance.Refresh();
        }

        #region Windows Forms Component Code

        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Zalleren.Net2.Activation.Wizard.DisclosurePanel disclosurePanel1;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Button btnCancel;

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only when Dispose is called explicitly, not from a
            // finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisclosureWindow));
            this.disclosurePanel1 = new Zalleren.Net2.Activation.Wizard.DisclosurePanel();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // disclosurePanel1
            // 
            this.disclosurePanel1.BackColor = System.Drawing.Color.Transparent;
            this.disclosurePanel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("disclosurePanel1.BackgroundImage")));
            this.disclosurePanel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.disclosurePanel1.Location = new System.Drawing.Point(0, 0);
            this.disclosurePanel1.Name = "disclosurePanel1";
            this.disclosurePanel1.NavigateFinish = true;
            this.disclosurePanel1.NavigateNext = true;
            this.disclosurePanel1.NavigatePrevious = true;
            this.disclosurePanel1.NextTargetName = "";
            this.disclosurePanel1.PanelName = "disclosurePanel1";
            this.disclosurePanel1.PreviousTargetName = "";
            this.disclosurePanel1.Size = new System.Drawing.Size(528, 290);
            this.disclosurePanel1.TabIndex = 0;
            this.disclosurePanel1.ScreenTitle = "Proposition";
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(344, 299);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(80, 23);
            this.btnApply.TabIndex = 4;
            this.btnApply.Text = "&Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(430, 299);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // DisclosureWindow
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(528, 331);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.disclosurePanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DisclosureWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Proposition";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
