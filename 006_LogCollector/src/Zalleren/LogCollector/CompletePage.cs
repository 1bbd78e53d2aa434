/*
 * Lays out the completion page and wires its events: when activated it enables only Back, on load
 * it swaps the sidebar image for an embedded bitmap, and Back is sent to a named page.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Zalleren.LogCollector.Wizard;

namespace Zalleren.LogCollector
{
    public partial class CompletePage
    {
        #region Private Methods

        /// <summary>
        /// Initialize the components of the form
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CompletePage));
            this.label1 = new System.Windows.Forms.Label();
            this.titleLabel = new System.Windows.Forms.Label();
            this.introductionLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Sidebar
            // 
            this.Sidebar.BackgroundImage = ((System.Drawing.Image)(resources.GetObject(Decryptor.DecryptString("QGl9YExUSGFfTUtMQ05vYH98R01DSU1DTklNi3C2p65tEbrQkWN8elLWrolX6KNxAg=="))));
            this.Sidebar.Size = new System.Drawing.Size(70, 327);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 64);
            this.label1.Name = Decryptor.DecryptString("HENNYUloWFlaSUxZUktEWQ==");
            this.label1.Size = new System.Drawing.Size(52, 79);
            this.label1.TabIndex = 0;
            this.label1.Text = "CompletePage";
            // 
            // titleLabel
            // 
            this.titleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.titleLabel.Font = new System.Drawing.Font(Decryptor.DecryptString("CgwMDw=="), 14.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(509, 51);
            this.titleLabel.Name = Decryptor.DecryptString("GwkKGVhZSUtZTEw=");
            this.titleLabel.Size = new System.Drawing.Size(512, 79);
            this.titleLabel.TabIndex = 3;
            this.titleLabel.Tag = Decryptor.DecryptString("BwoeHwJLWk9KQg==");
            this.titleLabel.Text = Decryptor.DecryptString("BwkKGlhaSUtZTEw=");
            // 
            // introductionLabel
            // 
            this.introductionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.introductionLabel.Location = new System.Drawing.Point(509, 40);
            this.introductionLabel.Name = Decryptor.DecryptString("ExwOHBZLSUtZTEw=");
            this.introductionLabel.Size = new System.Drawing.Size(512, 18);
            this.introductionLabel.TabIndex = 26;
            this.introductionLabel.Tag = Decryptor.DecryptString("ExwOHEtaT0pC");
            this.introductionLabel.Text = Decryptor.DecryptString("ExwOHA==");
            // 
            // CompletePage
            // 
            this.Controls.Add(this.introductionLabel);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.label1);
            this.Name = "CompletePage";
            this.Size = new System.Drawing.Size(578, 327);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.Sidebar, 0);
            this.Controls.SetChildIndex(this.titleLabel, 0);
            this.Controls.SetChildIndex(this.introductionLabel, 0);
            this.Load += new System.EventHandler(this.CompletePage_Load);
            this.WizardBack += new System.EventHandler<WizardPageEventArgs>(this.CompletePage_WizardBack);
            this.SetActive += new System.ComponentModel.CancelEventHandler(CompletePage_SetActive);
            this.ResumeLayout(false);
        }

        private Label label1;
        private Label introductionLabel;
        private Label titleLabel;
        private System.ComponentModel.IContainer components;

        void CompletePage_SetActive(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.SetWizardButtons((WizardButtons.Back));
        }

        void CompletePage_Load(object sender, EventArgs e)
        {
            // Overrides the sidebar image set from resources in InitializeComponent with a bitmap
            // embedded beside this type.
            this.Sidebar.BackgroundImage = new Bitmap(this.GetType(), Decryptor.DecryptString("DgYKDhJeRENZQkV7R0lDSU1DTklNcA=="));
        }

        void CompletePage_WizardBack(object sender, WizardPageEventArgs e)
        {
            // Setting NewPage picks the page Back moves to.
            e.NewPage = Decryptor.DecryptString("FAABEQ==");
        }

        #endregion
    }
}
