/*
 * Wizard page that packs the diagnostic files named by a Net2Diagnostics object into one zip
 * archive on a background thread. Showing the page disables the wizard buttons and starts the
 * BackgroundWorker. DoWork may stop two database-related services, then builds and saves the
 * archive, then restarts whichever services it stopped. DotNetZip save events become
 * ReportProgress calls, and ProgressChanged runs on the UI thread to drive the progress bar and
 * status label. When the worker finishes, the buttons come back and Next is pressed automatically,
 * which moves the wizard on.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Zalleren.LogCollector.Wizard;
using System.ServiceProcess;
using Ionic.Zip;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using log4net;

namespace Zalleren.LogCollector
{
    public class SavingFilesPage : InternalWizardPage
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private BackgroundWorker saveFiles;
        private ProgressBar progressBar;
        private Label labelProgress;
        private readonly System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Supplies the target file name, the file list, the comment and the IncludeDatabase flag
        /// that DoWork reads.
        /// </summary>
        private readonly Net2Diagnostics _net2Diagnostics;

        public SavingFilesPage(Net2Diagnostics net2Diagnostics)
        {
            InitializeComponent();
            // Must follow InitializeComponent, because that is where Tag ids such as "1016" on
            // labelProgress are assigned.
            Language.LoadStringsFromTag(this);
            _net2Diagnostics = net2Diagnostics;
        }

        protected override void Dispose(bool disposing)
        {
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
        /// Besides laying out the page, it subscribes to SetActive at the end, and that event
        /// starts the save each time the page is shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.saveFiles = new System.ComponentModel.BackgroundWorker();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.labelProgress = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Banner
            // 
            this.Banner.Size = new System.Drawing.Size(416, 64);
            this.Banner.Subtitle = "dialog.savingFiles";
            this.Banner.SubtitleTag = "1014";
            this.Banner.Title = "dialog.savingFiles";
            this.Banner.TitleTag = "1015";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(16, 88);
            this.progressBar.Name = "progressBar";
            this.progressBar.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.progressBar.Size = new System.Drawing.Size(384, 16);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 1;
            this.progressBar.UseWaitCursor = true;
            // 
            // saveFiles
            // 
            this.saveFiles.WorkerReportsProgress = true;
            this.saveFiles.WorkerSupportsCancellation = true;
            this.saveFiles.DoWork += new DoWorkEventHandler(this.SaveFiles_DoWork);
            this.saveFiles.ProgressChanged += new ProgressChangedEventHandler(this.SaveFiles_ProgressChanged);
            this.saveFiles.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.SaveFiles_RunWorkerCompleted);
            // 
            // labelProgress
            // 
            this.labelProgress.Location = new System.Drawing.Point(16, 118);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(384, 17);
            this.labelProgress.TabIndex = 2;
            this.labelProgress.Text = "labelProgress";
            this.labelProgress.Tag = "1016";
            this.labelProgress.AutoSize = true;
            // 
            // SavingFilesPage
            // 
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelProgress);
            this.Name = "SavingFilesPage";
            this.Size = new System.Drawing.Size(416, 220);
            this.Controls.SetChildIndex(this.labelProgress, 0);
            this.Controls.SetChildIndex(this.progressBar, 0);
            this.Controls.SetChildIndex(this.Banner, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
            SetActive += new CancelEventHandler(SavingFilesPage_SetActive);
        }

        private void SavingFilesPage_SetActive(object sender, CancelEventArgs e)
        {
            // No buttons while saving, so the user cannot leave the page partway through the
            // archive; they come back in RunWorkerCompleted or in the error handler.
            SetWizardButtons(WizardButtons.None);
            progressBar.Value = 0;
            saveFiles.RunWorkerAsync();
        }

        private void SaveFiles_DoWork(object sender, DoWorkEventArgs e)
        {
            // These flags record which services were running before the save, so the finally block
            // restarts only those and leaves services that were already stopped untouched.
            bool NETSVCRunning = false;
            bool MSSQLRunning = false;

            _logger.InfoFormat("SavingFilesPage_SetActive: Save file {0}", _net2Diagnostics.ZipFilename);
            try
            {
                // Services are stopped only when the database is included, so its mdf file is not
                // locked while it is copied; the Net2 service is stopped before SQL Server.
                if (_net2Diagnostics.IncludeDatabase)
                {
                    NETSVCRunning = ServiceFunctions.GetServiceStatus(ServiceFunctions.NET2SERVICE) == ServiceControllerStatus.Running;
                    MSSQLRunning = ServiceFunctions.GetServiceStatus(ServiceFunctions.MSSQLSERVICE) == ServiceControllerStatus.Running;

                    if (NETSVCRunning)
                    {
                        _logger.Info("Stopping NETSVC to provide mdf-file unlocked");
                        saveFiles.ReportProgress(0, Language.GetText(1007, "Stopping NETSVC to provide mdf-file unlocked"));
                        ServiceFunctions.StopService(ServiceFunctions.NET2SERVICE);
                    }

                    if (MSSQLRunning)
                    {
                        _logger.Info("Stopping MSSQL$NET2 to provide mdf-file unlocked");
                        saveFiles.ReportProgress(0, Language.GetText(1008, "Stopping MSSQL$NET2 to provide mdf-file unlocked"));
                        ServiceFunctions.StopService(ServiceFunctions.MSSQLSERVICE);
                    }
                }

                using (ZipFile zip = new ZipFile())
                {
                    saveFiles.ReportProgress(0, Language.GetText(1305, "Creating {0}"));
                    // DotNetZip writes a temporary archive in this folder before moving it to the
                    // target name, and it uses Zip64 only if the archive's size or entry count
                    // needs it.
                    zip.TempFileFolder = Path.GetTempPath();
                    zip.AddEntry("comment.txt", _net2Diagnostics.ZipComment);
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;

                    foreach (string sFile in _net2Diagnostics.Files)
                    {
                        _logger.InfoFormat("Add {0} to Zip", sFile);
                        // Zip and dump files, and the four generated report files, go into the
                        // archive root; every other file keeps its directory path inside the
                        // archive.
                        if (sFile.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ||
                            sFile.EndsWith(".dump", StringComparison.OrdinalIgnoreCase))
                        {
                            zip.AddFile(sFile, "");
                        }
                        else if (sFile == _net2Diagnostics.SysInfoFileName ||
                            sFile == _net2Diagnostics.EventLogFileName ||
                            sFile == _net2Diagnostics.FirewallFileName ||
                            sFile == _net2Diagnostics.RegistryFileName)
                        {
                            zip.AddFile(sFile, "");
                        }
                        else
                        {
                            zip.AddFile(sFile);
                        }
                    }

                    // Subscribed just before Save, so every save event of this archive reaches
                    // SaveProgress, which runs on this worker thread.
                    zip.SaveProgress += this.SaveProgress;
                    zip.Comment = _net2Diagnostics.ZipComment;
                    zip.Save(_net2Diagnostics.ZipFilename);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error while creating zip file", ex);
                // This runs on the worker thread, so touching controls and showing the message box
                // are marshalled to the UI thread.
                this.Invoke((MethodInvoker)delegate
                {
                    SetWizardButtons(WizardButtons.Back | WizardButtons.Next);
                    MessageBox.Show(this, "Error while creating zip file: " + ex.Message,
                        "Zalleren - Net2 Software", MessageBoxButtons.OK, MessageBoxIcon.Error);
                });
                // Marks the work as cancelled; RunWorkerCompleted still runs afterwards.
                e.Cancel = true;
            }
            finally
            {
                // Services are restarted whether the zip succeeded or failed, in reverse order so
                // SQL Server is up when the service starts; StartService returns false
                // rather than throwing, so a failed restart is logged.
                if (MSSQLRunning)
                {
                    _logger.Info("Starting " + ServiceFunctions.MSSQLSERVICE);
                    saveFiles.ReportProgress(0, Language.GetText(1012, "Starting " + ServiceFunctions.MSSQLSERVICE));
                    if (!ServiceFunctions.StartService(ServiceFunctions.MSSQLSERVICE))
                        _logger.Error("Failed to start " + ServiceFunctions.MSSQLSERVICE);
                }
                if (NETSVCRunning)
                {
                    _logger.Info("Starting " + ServiceFunctions.NET2SERVICE);
                    saveFiles.ReportProgress(0, Language.GetText(1011, "Starting " + ServiceFunctions.NET2SERVICE));
                    if (!ServiceFunctions.StartService(ServiceFunctions.NET2SERVICE))
                        _logger.Error("Failed to start " + ServiceFunctions.NET2SERVICE);
                }
            }
        }

        /// <summary>
        /// Turns DotNetZip save events into progress reports. Text-only messages use percentage 0,
        /// byte progress within an entry gives a real percentage, and the temp-archive and
        /// completion events report 100. The catch keeps a failure here from propagating into
        /// zip.Save.
        /// </summary>
        public void SaveProgress(object sender, SaveProgressEventArgs e)
        {
            try
            {
                if (e.EventType == ZipProgressEventType.Saving_Started)
                {
                    saveFiles.ReportProgress(0, string.Format(CultureInfo.InvariantCulture,
                        Language.GetText(1017, "Saving {0}", Path.GetFileName(e.ArchiveName))));
                }
                else if (e.EventType == ZipProgressEventType.Saving_AfterSaveTempArchive)
                {
                    saveFiles.ReportProgress(100, Language.GetText(1019, "Finishing zip file"));
                }
                else if (e.EventType == ZipProgressEventType.Saving_AfterWriteEntry)
                {
                    saveFiles.ReportProgress(0, string.Format(CultureInfo.InvariantCulture,
                        Language.GetText(1018, "Check {0}: {1}/{2}",
                        Path.GetFileName(e.CurrentEntry.FileName),
                        e.EntriesSaved,
                        e.EntriesTotal)));
                }
                else if (e.EventType == ZipProgressEventType.Saving_EntryBytesRead)
                {
                    // Percentage of the current entry's bytes read, rounded by Convert.ToInt16;
                    // 512 of 2048 bytes gives 25.
                    saveFiles.ReportProgress(Convert.ToInt16((e.BytesTransferred) * 100.0 / e.TotalBytesToTransfer));
                }
                else if (e.EventType == ZipProgressEventType.Saving_Completed)
                {
                    saveFiles.ReportProgress(100);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error while updating window c", ex);
            }
        }

        private void SaveFiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after DoWork returns, whether the archive was saved or the
            // error path ran, and advances the wizard without user input.
            SetWizardButtons(WizardButtons.Back | WizardButtons.Next);
            PressButton(WizardButtons.Next);
        }

        private void SaveFiles_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // The text-only reports use zero, so the bar shows an indeterminate marquee for
                // them; any other value switches to a continuous bar showing that percentage.
                if (e.ProgressPercentage == 0)
                {
                    progressBar.Style = ProgressBarStyle.Marquee;
                }
                else
                {
                    progressBar.Style = ProgressBarStyle.Continuous;
                }
                progressBar.Value = e.ProgressPercentage;

                // Reports sent without a message, such as pure byte progress, leave the label's
                // last text in place.
                if (e.UserState != null)
                {
                    labelProgress.Text = e.UserState.ToString();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error updating window a", ex);
            }
        }
    }
}
