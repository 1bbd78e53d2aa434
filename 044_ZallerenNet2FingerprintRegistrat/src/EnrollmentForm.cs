/*
 * Drives a fingerprint enrollment dialog for one user: it opens a session with the reader client,
 * asks the client to enroll, and turns the client's enrollment, deletion and image events into
 * label, picture and button changes. Setup runs from the constructor, before the form is shown:
 * strings are localized, buttons laid out, the session started, the user's current template IDs
 * recorded, and a watchdog timer created before the first enrollment begins. The timer runs while
 * a scan is pending: an image restarts it, an enrollment or deletion result stops it, and its
 * expiry is reported as a disconnected reader. The detail object carries the user ID in and the
 * success flags and token ID out. Next commits the enrollment, while Cancel removes only what this
 * session added.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Zalleren.Net2.FingerprintRegistration.Properties;
using Zalleren.Net2.TelbenorReaderClientLib;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.FingerprintRegistration
{
    public class EnrollmentForm : Form
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Read for UserID and UserName, and written with SiteID, TokenID and the scan and
        /// enrollment success flags that the handlers below set.
        /// </summary>
        private readonly telbeNorScanDetail _telbenor_detail;
        /// <summary>
        /// Created by StartServiceSession and cleared by EndServiceSession; every enroll, commit
        /// and delete call goes through it, so it must be set before EnrollUser runs.
        /// </summary>
        private TelbenorReaderSubscriber _telbenor_client;
        private readonly string _dbCnn;
        private readonly int _readerTimeout;
        /// <summary>
        /// Last fingerprint image scaled to picFingerprint's size, kept so the Resize handler can
        /// show it again and disposed when the form closes.
        /// </summary>
        private Bitmap _scannedImage;
        /// <summary>
        /// Template IDs the user had before this dialog opened; Cancel removes only IDs not in this
        /// set.
        /// </summary>
        private System.Collections.Generic.IEnumerable<int> _originalTemplates;
        /// <summary>
        /// Watchdog for a pending scan: started by EnrollUser, restarted after each image, stopped
        /// by result events, and its Tick reports a failure.
        /// </summary>
        private Timer _scanTimer;

        private IContainer components;
        private PictureBox picImages;
        private PictureBox picTELBENORLogo;
        private DevComponents.DotNetBar.ButtonX cmdAdd;
        private DevComponents.DotNetBar.ButtonX cmdCancel;
        private DevComponents.DotNetBar.ButtonX cmdNext;
        private DevComponents.DotNetBar.LabelX lblSubMessage;
        private DevComponents.DotNetBar.LabelX lblMessage;
        private DevComponents.DotNetBar.PanelEx pnlControls;
        private PictureBox picFingerprint;
        private StatusStrip ssStatusBar;
        private ToolStripStatusLabel tssScanCount;

        public EnrollmentForm(int readerTimeout, string dbCnn, ref telbeNorScanDetail detail)
        {
            InitializeComponent();
            _readerTimeout = readerTimeout;
            _dbCnn = dbCnn;
            _telbenor_detail = detail;
            // Runs the whole setup and the first enrollment inside the constructor, so the reader
            // is already prompting when the caller receives the form.
            ShowForm();
        }

        public void ShowForm()
        {
            logger.Info("ShowForm");

            try
            {
                Language.Language.LoadStringsFromTag(this);

                RepositionControls();

                // Without a session there is no client to enroll through, so the form closes
                // before the timer is built or enrollment starts.
                if (!StartServiceSession())
                {
                    Close();
                    return;
                }

                picTELBENORLogo.Image = Resources.telbenor_logo;
                Icon = Resources.Fingerprint;

                if (_telbenor_detail.UserName != String.Empty)
                {
                    Text += " - " + _telbenor_detail.UserName;
                }

                // Default watchdog of 3000 ms, replaced when the application setting exists.
                var timeout = 3000;

                // find entry for timeout
                var scanTimerSetting = DataProvider.GetApplicationSetting("Zalleren Net2", "ScanTimer",
                    "Prevent scan timeouts code");

                if (scanTimerSetting != null)
                {
                    // BitConverter reads bytes in host order, so on little-endian machines the
                    // setting's bytes are reversed to read them big-endian; bytes 00 00 13 88
                    // become 88 13 00 00 and read as 5000. A setting shorter than four bytes makes
                    // ToInt32 throw, which the catch below logs, and the form is then not shown.
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(scanTimerSetting);
                    }

                    timeout = BitConverter.ToInt32(scanTimerSetting, 0);
                }

                // Recorded before any enrollment so Cancel can tell old templates from new ones.
                _originalTemplates = UserFunctions.GetTemplateSetForUser(_telbenor_detail.UserID);

                _scanTimer = new Timer();

                _scanTimer.Tick += tmr_elapsed;
                // Half a second is added to the setting, so the default gives a 3500 ms interval.
                _scanTimer.Interval = timeout + 500;

                // The timer must exist by this point because EnrollUser starts it.
                EnrollUser();

                Show();
            }
            catch (Exception e)
            {
                logger.Error("ShowForm Failed", e);
            }
        }


        /// <summary>
        /// Replaces any existing client with a fresh one, hooks its three events and returns
        /// whether the reader software check passed; any exception yields false.
        /// </summary>
        private bool StartServiceSession()
        {
            int wfStatus;

            var ret = false;

            try
            {
                if (_telbenor_client != null)
                {
                    EndServiceSession();
                }

                _telbenor_client = new TelbenorReaderSubscriber();
                _telbenor_client.DeletionEnded += telbenor_deletioneventreceived;
                _telbenor_client.EnrollmentEnded += telbenor_enrollmenteventreceived;
                // The out status from the installation check is stored as SiteID, which can later
                // feed the token ID.
                ret = _telbenor_client.CheckSoftwareInstallation(out wfStatus);
                _telbenor_detail.SiteID = wfStatus;
                _telbenor_client.FingerprintImageAvailable += telbenor_fingerprintimageavailable;
            }
            catch (Exception e)
            {
                logger.Error("StartSession", e);
            }
            return ret;
        }

        private void EndServiceSession()
        {
            try
            {
                // Handlers are detached before Dispose so the disposed client can no longer call
                // back into this form, and the field is cleared so StartServiceSession sees no
                // open session.
                if (_telbenor_client != null)
                {
                    _telbenor_client.EnrollmentEnded -= telbenor_enrollmenteventreceived;
                    _telbenor_client.FingerprintImageAvailable -= telbenor_fingerprintimageavailable;
                    _telbenor_client.DeletionEnded -= telbenor_deletioneventreceived;
                    _telbenor_client.Dispose();
                    _telbenor_client = null;
                }
            }
            catch (Exception e)
            {
                logger.Error("EndSession", e);
            }
        }

        /// <summary>
        /// Sizes each button to its caption plus 20 px and chains them right to left from the
        /// form's right edge: Next sits 20 px in, and Cancel and Add each sit 10 px further left.
        /// For a 420 px form with a Next width of 60, Next sits at 340, and a Cancel width of 70
        /// then puts Cancel at 260.
        /// </summary>
        private void RepositionControls()
        {
            var ctrlMargin = 10;

            var formWidth = Width;

            cmdCancel.Width = TextRenderer.MeasureText(cmdCancel.Text, cmdCancel.Font).Width + 20;
            cmdNext.Width = TextRenderer.MeasureText(cmdNext.Text, cmdNext.Font).Width + 20;
            cmdAdd.Width = TextRenderer.MeasureText(cmdAdd.Text, cmdAdd.Font).Width + 20;

            cmdNext.Left = formWidth - cmdNext.Size.Width - 20;
            cmdCancel.Left = cmdNext.Left - cmdCancel.Size.Width - ctrlMargin;
            cmdAdd.Left = cmdCancel.Left - cmdAdd.Size.Width - ctrlMargin;
        }

        #region "Button Handlers"

        /// <summary>
        /// Undoes this session's work. A user who already has fingerprints keeps the old ones and
        /// loses only the templates added since the dialog opened, while a user without any is
        /// deleted.
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            if (UserFunctions.UserHasExistingFingerprints(_telbenor_detail.UserID))
            {
                // For example, originals {1, 2} and current {1, 2, 5} remove only template 5.
                System.Collections.Generic.IEnumerable<int> templates = UserFunctions.GetTemplateSetForUser(_telbenor_detail.UserID);

                // remove any templates added
                foreach (var template in templates.Except(_originalTemplates))
                {
                    UserFunctions.RemoveFingerprint(_telbenor_detail.UserID, template);
                }
            }
            else
            {
                DeleteUser();
            }

            // Cleared so the caller sees a cancelled enrollment as unsuccessful.
            _telbenor_detail.EnrollmentSucessful = false;
            Close();
        }

        /// <summary>
        /// Next does double duty: after a successful enrollment it commits and closes, and after a
        /// failure, when it is captioned Add, it starts another enrollment.
        /// </summary>
        private void cmdNext_Click(object sender, EventArgs e)
        {
            if (_telbenor_detail.EnrollmentSucessful)
            {
                CommitUser();
                // CommitUser clears the flag when the commit throws, so a failed commit keeps the
                // form open with an error message.
                if (_telbenor_detail.EnrollmentSucessful)
                {
                    Close();
                }
            }
            else
            {
                EnrollUser();
            }
        }

        private void cmdAdd_Click(object sender, EventArgs e)
        {
            logger.Info("EnrollmentForm: cmdAdd_Click");
            EnrollUser();
        }

        #endregion

        #region "Display Methods"

        /// <summary>
        /// Puts the dialog into its confirm state: only Next, captioned Yes, stays enabled, so the
        /// user's one choice is to commit.
        /// </summary>
        private void EnrollmentSucessful(TelbenorReaderStatus outcome)
        {
            try
            {
                lblMessage.Text = GetTELBENOROutcomeMessage(outcome);
                lblSubMessage.Text = string.Empty;
                cmdCancel.Text = Language.Language.GetText((int) WorkflowMessagesEnum.Cancel);
                cmdAdd.Text = Language.Language.GetText((int) WorkflowMessagesEnum.Add);
                cmdNext.Text = Language.Language.GetText((int) WorkflowMessagesEnum.Yes);
                // A zero token ID gets one derived as UserID plus SiteID, so user 40 on site 3
                // gets 43.
                if (_telbenor_detail.TokenID == 0)
                {
                    _telbenor_detail.TokenID = _telbenor_detail.UserID + _telbenor_detail.SiteID;
                }
                // disable the add button until the next enroll
                cmdAdd.Enabled = false;
                // The captions changed above, so widths and positions are computed again.
                RepositionControls();
                cmdCancel.Enabled = false;
                cmdNext.Enabled = true;
            }
            catch (Exception e)
            {
                logger.Error("EnrollmentSucessful", e);
            }
        }

        /// <summary>
        /// Shows the failure picture and reason, and hides the scanned print. It enables Cancel and
        /// also Next captioned Add, which enrolls again because the success flag is false.
        /// </summary>
        private void EnrollmentFailed(TelbenorReaderStatus outcome)
        {
            try
            {
                picImages.Image = Resources.EnrollFailed;
                picImages.Visible = true;
                picImages.SizeMode = PictureBoxSizeMode.CenterImage;
                cmdNext.Enabled = true;
                cmdCancel.Text = Language.Language.GetText((int) WorkflowMessagesEnum.Cancel);
                cmdNext.Text = Language.Language.GetText((int) WorkflowMessagesEnum.Add);
                lblSubMessage.Text = GetTELBENOROutcomeMessage(outcome);
                lblMessage.Text = Language.Language.GetText((int) WorkflowMessagesEnum.Failed);

                RepositionControls();

                picFingerprint.Image = null;
                picFingerprint.Visible = false;
                cmdCancel.Enabled = true;

                // Update repaints at once instead of waiting for the message loop.
                picImages.Update();
                
                picFingerprint.Update();
            }
            catch (Exception e)
            {
                logger.Error("EnrollmentFailed", e);
            }
        }

        /// <summary>
        /// Locks all buttons while the reader waits; they are enabled again only by a result event,
        /// the watchdog or the catch below.
        /// </summary>
        private void EnrollUser()
        {
            try
            {
                logger.Info("EnrollUser");

                cmdCancel.Enabled = false;
                cmdAdd.Enabled = false;
                cmdNext.Enabled = false;

                picImages.Update();

                // Started before the client call so a reader that never answers still ends in a
                // failure state.
                _scanTimer.Start();

                lblMessage.Text = Language.Language.GetText((int) WorkflowMessagesEnum.PlaceFinger);
                lblSubMessage.Text = "";
                picImages.Image = Resources.EnrollUser;
                picImages.SizeMode = PictureBoxSizeMode.CenterImage;
                _telbenor_client.EnrollUser(_telbenor_detail.UserID, _readerTimeout, _dbCnn);
                // enrollment ended event will fire from this point
            }
            catch (Exception e)
            {
                // If the client call throws, the form drops to a failure state with the watchdog
                // stopped and every button enabled.
                logger.ErrorFormat("EnrollUser - an error occured : {0}", e.Message);
                _telbenor_detail.EnrollmentSucessful = false;
                lblMessage.Text = Language.Language.GetText((int) WorkflowMessagesEnum.EnrollFailed);
                cmdCancel.Enabled = true;
                lblSubMessage.Text = string.Empty;
                _telbenor_detail.ScanSucessful = false;
                _scanTimer.Stop();
                cmdNext.Enabled = true;
                cmdAdd.Enabled = true;
            }
        }

        /// <summary>
        /// Persists the enrollment for the user through the client, using the same connection
        /// string as the enrollment.
        /// </summary>
        private void CommitUser()
        {
            logger.InfoFormat("CommitUser - User {0}", _telbenor_detail.UserID);
            try
            {
                _telbenor_client.CommitUser(_telbenor_detail.UserID, _dbCnn);
            }
            catch (Exception e)
            {
                logger.ErrorFormat("CommitUser - an error occured : {0}", e.Message);
                _telbenor_detail.EnrollmentSucessful = false;
                lblMessage.Text = Language.Language.GetText((int)WorkflowMessagesEnum.EnrollFailed);
                lblSubMessage.Text = string.Empty;
            }
        }

        /// <summary>
        /// Called only from Cancel for a user with no earlier fingerprints; a failure shows in the
        /// labels, and Cancel still closes the form afterwards.
        /// </summary>
        private void DeleteUser()
        {
            logger.InfoFormat("DeleteUser - User {0}", _telbenor_detail.UserID);
            try
            {
                _telbenor_client.DeleteUser(_telbenor_detail.UserID, _dbCnn);
            }
            catch (Exception e)
            {
                logger.ErrorFormat("DeleteUser - an error occured : {0}", e.Message);
                lblSubMessage.Text = string.Empty;
                lblMessage.Text = Language.Language.GetText((int)WorkflowMessagesEnum.DeleteEnrolledFailed);
            }
        }

        private void RollBackUser()
        {
            logger.InfoFormat("RollbackUser - User {0}", _telbenor_detail.UserID);
            _telbenor_client.RollbackUser(_telbenor_detail.UserID);
        }


        /// <summary>
        /// Result of the enrollment started by EnrollUser. The outcome alone sets the success flag
        /// that Next and the caller read, and it picks the success or failure view.
        /// </summary>
        private void telbenor_enrollmenteventreceived(int userId, TelbenorReaderStatus outcome)
        {
            logger.InfoFormat("telbenor_enrollmenteventreceived - id:{0} outcome:{1}", userId, Enum.GetName(typeof(TelbenorReaderStatus),outcome));

            // Stopping the watchdog first keeps a later Tick from replacing the result with a
            // disconnected-reader failure.
            _scanTimer.Stop();

            _telbenor_detail.EnrollmentSucessful = (outcome == TelbenorReaderStatus.Success);

            if (_telbenor_detail.EnrollmentSucessful)
            {
                EnrollmentSucessful(outcome);
            }
            else
            {
                EnrollmentFailed(outcome);
            }
        }

        /// <summary>
        /// Shows the result of a deletion; it leaves the success flags and buttons unchanged.
        /// </summary>
        private void telbenor_deletioneventreceived(int userId, TelbenorReaderStatus outcome)
        {
            logger.InfoFormat("telbenor_deletioneventreceived - id:{0} outcome:{1}", userId, outcome.ToString());

            _scanTimer.Stop();

            var msg = outcome == TelbenorReaderStatus.Success
                ? Language.Language.GetText((int) WorkflowMessagesEnum.EnrollSuccessMessage)
                : Language.Language.GetText((int) WorkflowMessagesEnum.DeleteEnrolledFailed);

            lblSubMessage.Text = string.Empty;
            lblMessage.Text = msg;
        }


        /// <summary>
        /// Each image shows the reader is still responding. The watchdog is stopped, the print is
        /// scaled and shown, and the finally block restarts the timer so a full interval begins
        /// again.
        /// </summary>
        private void telbenor_fingerprintimageavailable(Bitmap bitmap)
        {
            try
            {
                _scanTimer.Stop();

                _telbenor_detail.ScanSucessful = true;

                lblMessage.Text = Language.Language.GetText((int) WorkflowMessagesEnum.Scanning);

                // Scaled to the picture box's current size so the print fits the box as first
                // shown.
                _scannedImage = ResizeFingerprintImage(bitmap, picFingerprint.Size);

                picImages.Visible = false;
                picFingerprint.Visible = true;

                picFingerprint.Image = _scannedImage;

                picFingerprint.Update();

                lblSubMessage.Text = Language.Language.GetText((int) WorkflowMessagesEnum.PlaceOn);

                logger.Info("Display fingerprint Image - Sucess");

            }
            catch (Exception e)
            {
                logger.Error("Display image", e);
            }
            finally
            {
                _scanTimer.Start();
            }
        }

        /// <summary>
        /// Watchdog expiry means no image or result arrived within the interval, so it is reported
        /// as a disconnected reader. Both Next and Add are then enabled, which EnrollmentFailed
        /// alone does not do.
        /// </summary>
        private void tmr_elapsed(object sender, EventArgs e)
        {
            _scanTimer.Stop();

            _telbenor_detail.ScanSucessful = false;

            _telbenor_detail.EnrollmentSucessful = false;

            EnrollmentFailed(TelbenorReaderStatus.Error_ReaderDisconnected);

            cmdNext.Enabled = true;

            cmdAdd.Enabled = true;
        }

        /// <summary>
        /// Releases the reader session and then the last scaled image; any exception here is logged
        /// and ignored so the close goes ahead.
        /// </summary>
        private void EnrollmentForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                EndServiceSession();
                _scannedImage.Dispose();
            }

            catch
            {
                logger.Info("Error freeing resources");
            }
        }

        /// <summary>
        /// Keeps the buttons laid out and, while a print is showing, displays the stored image
        /// again stretched to the box's new size.
        /// </summary>
        private void EnrollmentForm_Resize(object sender, EventArgs e)
        {
            try
            {               
                RepositionControls();

                if (!picFingerprint.Visible) return;

                picFingerprint.Image = _scannedImage;
            
                picFingerprint.SizeMode = PictureBoxSizeMode.StretchImage;
                picFingerprint.Refresh();
            }
            catch
            {
                logger.Info("Error freeing resources");
            }

        }

        /// <summary>
        /// Returns a new bitmap scaled to the given size, which the caller then owns.
        /// </summary>
        private Bitmap ResizeFingerprintImage(Image imgToResize, Size size)
        {
            return new Bitmap(imgToResize, size);
        }

        /// <summary>
        /// Maps each reader status to a localized message ID; statuses not listed fall back to the
        /// generic Failed text.
        /// </summary>
        private string GetTELBENOROutcomeMessage(TelbenorReaderStatus outcome)
        {
            WorkflowMessagesEnum message;

            switch (outcome)
            {
                case TelbenorReaderStatus.Exception_ARGO_FP_SCAN_EXCEPTION:
                    message = WorkflowMessagesEnum.Exception_ARGO_FP_SCAN_EXCEPTION;
                    break;
                case TelbenorReaderStatus.Error_CommunicationLost:
                    message = WorkflowMessagesEnum.Error_CommunicationLost;
                    break;
                case TelbenorReaderStatus.Error_NoFingerprintOnWorkflowDatabase:
                    message = WorkflowMessagesEnum.Error_NoFingerprintOnWorkflowDatabase;
                    break;
                case TelbenorReaderStatus.Error_ReaderDisconnected:
                    message = WorkflowMessagesEnum.Error_ReaderDisconnected;
                    break;
                case TelbenorReaderStatus.Success:
                    message = WorkflowMessagesEnum.EnrollSuccessMessage;
                    break;
                case TelbenorReaderStatus.Error_TimeOut:
                    message = WorkflowMessagesEnum.Error_TimeOut;
                    break;
                case TelbenorReaderStatus.Error_FingerprintUnverified:
                    message = WorkflowMessagesEnum.Error_ReaderDisconnected;
                    break;
                default:
                    message = WorkflowMessagesEnum.Failed;
                    break;
            }

            return Language.Language.GetText((int) message);
        }

        #endregion

        #region "Windows Built in Methods"

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the reader client and scanned image
            // are released in the FormClosing handler.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.picTELBENORLogo = new System.Windows.Forms.PictureBox();
            this.picImages = new System.Windows.Forms.PictureBox();
            this.cmdAdd = new DevComponents.DotNetBar.ButtonX();
            this.cmdCancel = new DevComponents.DotNetBar.ButtonX();
            this.cmdNext = new DevComponents.DotNetBar.ButtonX();
            this.lblSubMessage = new DevComponents.DotNetBar.LabelX();
            this.lblMessage = new DevComponents.DotNetBar.LabelX();
            this.pnlControls = new DevComponents.DotNetBar.PanelEx();
            this.picFingerprint = new System.Windows.Forms.PictureBox();
            this.ssStatusBar = new System.Windows.Forms.StatusStrip();
            this.tssScanCount = new System.Windows.Forms.ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)(this.picTELBENORLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picImages)).BeginInit();
            this.pnlControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picFingerprint)).BeginInit();
            this.ssStatusBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // picTELBENORLogo
            // 
            this.picTELBENORLogo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom)));
            this.picTELBENORLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.picTELBENORLogo.InitialImage = null;
            this.picTELBENORLogo.Location = new System.Drawing.Point(6, 53);
            this.picTELBENORLogo.Name = "picTELBENORLogo";
            this.picTELBENORLogo.Size = new System.Drawing.Size(96, 30);
            this.picTELBENORLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picTELBENORLogo.TabIndex = 27;
            this.picTELBENORLogo.TabStop = false;
            // 
            // picImages
            // 
            this.picImages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.picImages.BackColor = System.Drawing.Color.White;
            this.picImages.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.picImages.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picImages.Location = new System.Drawing.Point(35, 35);
            this.picImages.Name = "picImages";
            this.picImages.Size = new System.Drawing.Size(281, 232);
            this.picImages.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picImages.TabIndex = 5;
            this.picImages.TabStop = false;
            // 
            // cmdAdd
            // 
            this.cmdAdd.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cmdAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAdd.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.cmdAdd.Location = new System.Drawing.Point(155, 26);
            this.cmdAdd.Name = "cmdAdd";
            this.cmdAdd.Size = new System.Drawing.Size(75, 30);
            this.cmdAdd.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.cmdAdd.TabIndex = 39;
            this.cmdAdd.Tag = "cmdAdd";
            this.cmdAdd.Text = "&Add Another";
            this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.cmdCancel.Location = new System.Drawing.Point(235, 26);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 30);
            this.cmdCancel.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.cmdCancel.TabIndex = 26;
            this.cmdCancel.Tag = "cmdCancel";
            this.cmdCancel.Text = "&Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdNext
            // 
            this.cmdNext.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cmdNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdNext.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.cmdNext.Location = new System.Drawing.Point(315, 26);
            this.cmdNext.Name = "cmdNext";
            this.cmdNext.Size = new System.Drawing.Size(75, 30);
            this.cmdNext.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.cmdNext.TabIndex = 42;
            this.cmdNext.Tag = "cmdYes";
            this.cmdNext.Text = "&Yes";
            this.cmdNext.Click += new System.EventHandler(this.cmdNext_Click);
            // 
            // lblSubMessage
            // 
            this.lblSubMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left)));
            // 
            // 
            // 
            this.lblSubMessage.BackgroundStyle.Class = "";
            this.lblSubMessage.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSubMessage.Location = new System.Drawing.Point(6, 46);
            this.lblSubMessage.Name = "lblSubMessage";
            this.lblSubMessage.Size = new System.Drawing.Size(384, 22);
            this.lblSubMessage.TabIndex = 49;
            this.lblSubMessage.Text = "&Place `X` in reader";
            this.lblSubMessage.TextAlignment = System.Drawing.StringAlignment.Center;
            this.lblSubMessage.TextLineAlignment = System.Drawing.StringAlignment.Near;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            // 
            // 
            // 
            this.lblMessage.BackgroundStyle.Class = "";
            this.lblMessage.Font = new System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.Location = new System.Drawing.Point(6, 7);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(384, 22);
            this.lblMessage.TabIndex = 31;
            this.lblMessage.Text = "Place finger";
            this.lblMessage.TextAlignment = System.Drawing.StringAlignment.Center;
            this.lblMessage.TextLineAlignment = System.Drawing.StringAlignment.Near;
            // 
            // pnlControls
            // 
            this.pnlControls.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pnlControls.CanvasColor = System.Drawing.SystemColors.Control;
            this.pnlControls.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.pnlControls.Controls.Add(this.cmdAdd);
            this.pnlControls.Controls.Add(this.cmdCancel);
            this.pnlControls.Controls.Add(this.cmdNext);
            this.pnlControls.Controls.Add(this.picTELBENORLogo);
            this.pnlControls.Location = new System.Drawing.Point(6, 94);
            this.pnlControls.Name = "pnlControls";
            this.pnlControls.Size = new System.Drawing.Size(395, 83);
            // 
            // 
            // 
            this.pnlControls.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.pnlControls.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.pnlControls.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.pnlControls.Style.Border = DevComponents.DotNetBar.eBorderType.None;
            this.pnlControls.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.pnlControls.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.pnlControls.Style.GradientAngle = 90;
            this.pnlControls.TabIndex = 60;
            // 
            // picFingerprint
            // 
            this.picFingerprint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.picFingerprint.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.picFingerprint.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picFingerprint.Location = new System.Drawing.Point(356, 35);
            this.picFingerprint.MinimumSize = new System.Drawing.Size(35, 35);
            this.picFingerprint.Name = "picFingerprint";
            this.picFingerprint.Size = new System.Drawing.Size(35, 35);
            this.picFingerprint.TabIndex = 45;
            this.picFingerprint.TabStop = false;
            this.picFingerprint.Visible = false;
            // 
            // ssStatusBar
            // 
            this.ssStatusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tssScanCount});
            this.ssStatusBar.Location = new System.Drawing.Point(0, 238);
            this.ssStatusBar.Name = "ssStatusBar";
            this.ssStatusBar.Size = new System.Drawing.Size(404, 24);
            this.ssStatusBar.TabIndex = 30;
            // 
            // tssScanCount
            // 
            this.tssScanCount.BackColor = System.Drawing.Color.Transparent;
            this.tssScanCount.ImageTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.tssScanCount.Name = "tssScanCount";
            this.tssScanCount.Padding = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.tssScanCount.Size = new System.Drawing.Size(386, 19);
            this.tssScanCount.Spring = true;
            this.tssScanCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // EnrollmentForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(404, 262);
            this.ControlBox = false;
            this.Controls.Add(this.ssStatusBar);
            this.Controls.Add(this.picFingerprint);
            this.Controls.Add(this.pnlControls);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lblSubMessage);
            this.Controls.Add(this.picImages);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(404, 120);
            this.Name = "EnrollmentForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Tag = "EnrollmentForm";
            this.Text = "Fingerprint Registration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EnrollmentForm_FormClosing);
            this.Resize += new System.EventHandler(this.EnrollmentForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.picTELBENORLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picImages)).EndInit();
            this.pnlControls.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picFingerprint)).EndInit();
            this.ssStatusBar.ResumeLayout(false);
            this.ssStatusBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion 

        #endregion
    }
}
