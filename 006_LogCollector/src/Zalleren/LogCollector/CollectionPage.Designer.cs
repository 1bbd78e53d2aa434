using System;
using System.Windows.Forms;
using System.ComponentModel;
using Zalleren.LogCollector.Wizard;

namespace Zalleren.LogCollector
{
    public partial class CollectionPage
       : InternalWizardPage
    {
        #region Private fields

        private BackgroundWorker collectData;
        private ProgressBar progressBar;

        private Net2Diagnostics _net2Diagnostics;

        #endregion

        #region Properties

        #endregion

        #region Constructors

        public CollectionPage(Net2Diagnostics net2Diagnostics)
            : base()
        {
            this.InitializeComponent();

            Language.LoadStringsFromTag(this);

            this._net2Diagnostics = net2Diagnostics;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Clean up any resources being used
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region InitializeComponent

        private Label labelProgress;
        private IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.collectData = new System.ComponentModel.BackgroundWorker();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.labelProgress = new System.Windows.Forms.Label();

            this.SuspendLayout();
            // 
            // Banner
            // 
            this.Banner.Size = new System.Drawing.Size(578, 64);
            this.Banner.Subtitle = Decryptor.DecryptString("HhoONCACFi8CESIWERNeRENZQg==");
            this.Banner.SubtitleTag = Decryptor.DecryptString("HhoONCACFi8CESIWERNeRENZQkc=");
            this.Banner.Title = Decryptor.DecryptString("GRUdNRwaEgofTUtMX0pQ");
            this.Banner.TitleTag = Decryptor.DecryptString("GRUdNRwaEgofS1BE");
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(10, 11);
            this.progressBar.Name = Decryptor.DecryptString("Hw4eEVFRW0JLTFFNTA==");
            this.progressBar.Size = new System.Drawing.Size(13, 70);
            this.progressBar.TabIndex = 1;
            // 
            // labelProgress
            // 
            this.labelProgress.AutoSize = true;
            this.labelProgress.Location = new System.Drawing.Point(15, 16);
            this.labelProgress.Name = Decryptor.DecryptString("HBkGGQheTEdN");
            this.labelProgress.Size = new System.Drawing.Size(18, 13);
            this.labelProgress.TabIndex = 2;
            this.labelProgress.Text = Decryptor.DecryptString("AAYFQxUP");
            this.labelProgress.Tag = Decryptor.DecryptString("RxIOFQ==");
            // 
            // CollectionPage
            // 
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelProgress);
            this.Name = Decryptor.DecryptString("HhoPHA4RCBJUSEJ7R0lDSU1DTklN");
            this.Size = new System.Drawing.Size(578, 327);
            this.Controls.SetChildIndex(this.labelProgress, 0);
            this.Controls.SetChildIndex(this.progressBar, 0);
            this.Controls.SetChildIndex(this.Banner, 0);
            this.SetActive += new System.ComponentModel.CancelEventHandler(this.CollectionPage_SetActive);
            this.collectData.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.CollectData_ProgressChanged);
            this.collectData.DoWork += new System.ComponentModel.DoWorkEventHandler(this.CollectData_DoWork);
            this.collectData.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.CollectData_RunWorkerCompleted);
            this.collectData.WorkerReportsProgress = true;
            this.collectData.WorkerSupportsCancellation = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        void CollectionPage_SetActive(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.SetWizardButtons((WizardButtons.None));
            this.collectData.RunWorkerAsync();
            this.progressBar.Value = 0;
        }

        #endregion

        #region Collection Methods

        void CollectData_DoWork(object sender, DoWorkEventArgs e)
        {
            _net2Diagnostics.Initialize();

            this.collectData.ReportProgress(5, Language.GetText(DataAccess.GetInt(530), Decryptor.DecryptString("SU5aQ1lLXFNIWkcbPw==")));
            this._net2Diagnostics.ReadSysInfo();

            this.collectData.ReportProgress(10, Language.GetText(DataAccess.GetInt(532), Decryptor.DecryptString("SU5aQ1lLXFNIWkccKx8=")));
            this._net2Diagnostics.ReadSystemFiles();

            this.collectData.ReportProgress(15, Language.GetText(DataAccess.GetInt(534), Decryptor.DecryptString("SU5aQ1lLXFNIWkccPg==")));
            this._net2Diagnostics.ReadApplicationFiles();

            this.collectData.ReportProgress(20, Language.GetText(DataAccess.GetInt(536), ResourceLookup.ay(DataAccess.GetInt(537))));
            this._net2Diagnostics.ReadDatabaseFiles();

            this.collectData.ReportProgress(25, Language.GetText(DataAccess.GetInt(536), Decryptor.DecryptString("SU5aQ1lLXFNIWkccOg==")));
            this._net2Diagnostics.ReadApplicationDataFiles();

            this.collectData.ReportProgress(30, Language.GetText(DataAccess.GetInt(540), Decryptor.DecryptString("SU5aQ1lLXFNIWkccKh8=")));
            this._net2Diagnostics.ReadInstalledPrograms();

            this.collectData.ReportProgress(35, Language.GetText(DataAccess.GetInt(543), Decryptor.DecryptString("SU5aQ1lLXFNIWkccIR8=")));
            this._net2Diagnostics.ReadNetworkConfiguration();

            this.collectData.ReportProgress(40, Language.GetText(DataAccess.GetInt(545), Decryptor.DecryptString("SU5aQ1lLXFNIWkccJB8=")));
            this._net2Diagnostics.ReadPrinterConfiguration();

            this.collectData.ReportProgress(45, Language.GetText(DataAccess.GetInt(547), Decryptor.DecryptString("SU5aQ1lLXFNIWkccLh8=")));
            this._net2Diagnostics.ReadRegistryConfiguration();

            this._net2Diagnostics.CreateRegistryFile();
            this.collectData.ReportProgress(50, Language.GetText(DataAccess.GetInt(549), Decryptor.DecryptString("SU5aQ1lLXFNIWkccNh8=")));

            this._net2Diagnostics.ReadSqlConfiguration();
            this.collectData.ReportProgress(55, Language.GetText(DataAccess.GetInt(552), Decryptor.DecryptString("SU5aQ1lLXFNIWkccIx8=")));

            this._net2Diagnostics.ReadFirewallConfiguration();
            this.collectData.ReportProgress(60, Language.GetText(DataAccess.GetInt(555), Decryptor.DecryptString("SU5aQ1lLXFNIWkccIh8=")));

            this._net2Diagnostics.ReadEventLog();
            this.collectData.ReportProgress(65, Language.GetText(DataAccess.GetInt(558), Decryptor.DecryptString("SU5aQ1lLXFNIWkccMh8=")));

            this._net2Diagnostics.CreateSysInfoFile();
            this.collectData.ReportProgress(70, Language.GetText(DataAccess.GetInt(561), Decryptor.DecryptString("SU5aQ1lLXFNIWkcgMh8=")));

            this._net2Diagnostics.CreateEventLogFile();
            this.collectData.ReportProgress(75, Language.GetText(DataAccess.GetInt(564), Decryptor.DecryptString("SU5aQ1lLXFNIWkccMx8=")));

            this._net2Diagnostics.CreateFirewallFile();
            this.collectData.ReportProgress(80, Language.GetText(DataAccess.GetInt(566), Decryptor.DecryptString("SU5aQ1lLXFNIWkccNx8=")));

            this._net2Diagnostics.FindLogFiles();
            this.collectData.ReportProgress(85, Language.GetText(DataAccess.GetInt(569), Decryptor.DecryptString("SU5aQ1lLXFNIWkccMR8=")));

            this._net2Diagnostics.FindDatabaseFiles();

            System.Threading.Thread.Sleep(1000);

            this.collectData.ReportProgress(100, "");
        }

        void CollectData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.SetWizardButtons((WizardButtons.Next | WizardButtons.Back));

            // A failed step is shown and the page waits; Next goes on with the files found so far.
            if (e.Error != null)
            {
                this.labelProgress.Text = e.Error.Message;
                return;
            }

            this.PressButton(WizardButtons.Next);
        }

        void CollectData_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.progressBar.Value = e.ProgressPercentage;
            this.labelProgress.Text = e.UserState.ToString();
        }

        #endregion
    }
}
