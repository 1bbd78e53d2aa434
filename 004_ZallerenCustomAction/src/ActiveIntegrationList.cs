/*
 * Displays a small window listing integration names. The constructor stores a name map and a
 * resource set. On Load, the caption and OK button are relabelled from that resource set, and each
 * map value is added to the list box. OK simply closes the window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;

namespace Zalleren.CustomAction
{
    public class ActiveIntegrationList : Form
    {
        /// <summary>
        /// Only the dictionary values are shown; no code in this form reads the keys.
        /// </summary>
        private readonly Dictionary<string, string> integrations;
        private readonly ResourceSet translations;
        private System.ComponentModel.IContainer components;
        private ListBox integrationListbox;
        private Button BtnOK;

        public ActiveIntegrationList(Dictionary<string, string> integrations, ResourceSet translations)
        {
            // The designer text set here is a fallback that LoadTranslations overwrites when the
            // form loads.
            InitializeComponent();
            this.integrations = integrations;
            this.translations = translations;
        }

        void LoadTranslations()
        {
            // ResourceSet.GetString returns null for a key it lacks, and assigning null leaves the
            // caption empty rather than keeping the designer text.
            Text = translations.GetString("123");
            BtnOK.Text = translations.GetString("109");
        }

        private void ActiveIntegrationList_Load(object sender, EventArgs e)
        {
            LoadTranslations();
            foreach (KeyValuePair<string, string> integration in integrations)
            {
                integrationListbox.Items.Add(integration.Value);
            }
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.integrationListbox = new System.Windows.Forms.ListBox();
            this.BtnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // integrationListbox
            // 
            this.integrationListbox.FormattingEnabled = true;
            this.integrationListbox.Location = new System.Drawing.Point(12, 12);
            this.integrationListbox.Name = "integrationListbox";
            this.integrationListbox.Size = new System.Drawing.Size(297, 95);
            this.integrationListbox.TabIndex = 0;
            // 
            // BtnOK
            // 
            this.BtnOK.Location = new System.Drawing.Point(234, 113);
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.Size = new System.Drawing.Size(75, 23);
            this.BtnOK.TabIndex = 1;
            this.BtnOK.Text = "OK";
            this.BtnOK.UseVisualStyleBackColor = true;
            this.BtnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // ActiveIntegrationList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(322, 148);
            this.Controls.Add(this.BtnOK);
            this.Controls.Add(this.integrationListbox);
            this.Name = "ActiveIntegrationList";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Active Integrations";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ActiveIntegrationList_Load);
            this.ResumeLayout(false);
        }
    }
}
