/*
 * A Windows Forms window that connects to the server named in the settings, logs an operator on,
 * and then shows each access event reported for one chosen door as a photo, a name and a dated
 * description. The constructor connects, logs on, points the shared data provider at the server's
 * SQL connection string and fills the static event-description table. The Load handler fetches the
 * door list, and the first drop-down of the combo binds it. Picking a door stores its address and
 * starts the poller on it; its events reach UpdateUI, which moves them onto the UI thread. The
 * open-door button checks time-zone access before sending an open message, and closing the form
 * disconnects, stops polling and disposes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using Zalleren.Net2.Utils;
using Zalleren.Login;
using Zalleren.Login.Exceptions;
using System.Data.SqlClient;
using Zalleren.Net2.Language;
using log4net;

namespace Zalleren.Net2.UserImageVerification
{
    public class DoorViewer : Form
    {
        /// <summary>
        /// Static, so every instance in the process shares it; a second fill hits keys already
        /// present, and Add throws on them, which LoadEventDescriptions catches and logs.
        /// </summary>
        private static readonly Dictionary<int, string> _eventDescriptions = new Dictionary<int, string>();

        /// <summary>
        /// Operator id returned by the logon; zero makes the open-door click skip the access check.
        /// </summary>
        private readonly int _userID;
        private readonly string _host;
        private const string applicationName = "ZALLEREN.NET2.USERIMAGEVERIFICATION";
        /// <summary>
        /// Address column of the selected door row, used as the poll target, as the serial number
        /// in the access check and in the open message.
        /// </summary>
        private int _address;
        /// <summary>
        /// True from construction until the finally in the Load handler, so selection changes
        /// raised while the combo is being set up are ignored.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Compared against 16 to decide whether the open-door button is enabled.
        /// </summary>
        private int _operatorLevel;
        /// <summary>
        /// Holds the DataTable returned by LoadDoors; null until the Load handler runs.
        /// </summary>
        private DataTable _doorsDataSet;
        private EventPoller _poller;
        /// <summary>
        /// Set on the first drop-down so the combo is bound and the button state set only once.
        /// </summary>
        private bool _doorListLoaded;
        private ServerConnection _serverConnection;

        private static readonly ILog _logger =
                log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Order matters: Logon needs the connected ServerConnection, and the provider connection
        /// string is set after logon and before the event descriptions load. A failed connect
        /// throws, and the outer catch logs it and rethrows to the caller.
        /// </summary>
        public DoorViewer(string[] args)
        {
            _loading = true;

            try
            {
                InitializeComponent();

                // logging
                _host = Zalleren.Net2.Utils.Net2Settings.HostName;
                _logger.Info(String.Format("Connecting to Zalleren.Net2.Server \"{0}\"", _host));

                // connect to the server
                _serverConnection = new ServerConnection();
                _serverConnection.Connect(_host, "PAID");

                // The poller is created only when the connect succeeded; otherwise the exception
                // below aborts construction.
                if (_serverConnection.IsConnected)
                {
                    // initialise the poller
                    _poller = new EventPoller();
                }
                else
                {
                    throw new Net2ServerConnectionException("Could not connect to server...");
                }

                // login
                try
                {
                    Logon logon = new Logon(_serverConnection, true);

                    int newOperatorId;
                    string operatorName;
                    int operatorLevel;
                    // With a session token the logon uses it and a refusal is logged as an error;
                    // without one null is passed and a false result is reported as a cancelled
                    // login.
                    if (Program.ClientSessionToken != null)
                    {
                        if (logon.AttemptLogin(out newOperatorId, out operatorName, out operatorLevel, "PAID", Program.ClientSessionToken) == false)
                        {
                            _logger.Error("Could not log on to server using DMS token...");
                            System.Windows.Forms.MessageBox.Show(Zalleren.Net2.Language.Lang.LoadString(106));
                            Environment.Exit(0);
                        }
                    }
                    else
                    {
                        if (logon.AttemptLogin(out newOperatorId, out operatorName, out operatorLevel, "PAID", null) == false)
                        {
                            MessageBox.Show("Login Cancelled");
                            Environment.Exit(0);
                        }
                    }
                    
                    // The out values are copied into fields only on this path, because both
                    // failure branches end the process.
                    _operatorLevel = operatorLevel;
                    _logger.Info("Connected to server");
                    _logger.Info(String.Format("Operator Id: \"{0}\"", newOperatorId));
                    _logger.Info(String.Format("Operator Name: \"{0}\"", operatorName));
                    _userID = newOperatorId;
                    _logger.Info(String.Format("Operator Level: \"{0}\"", operatorLevel));

                    // Static setting, so later DataProvider.GetDataSet calls, such as the access
                    // check, query this server's database.
                    Net2.Utils.DataProvider.ConnectionString = _serverConnection.SQLConnectionString;
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show(Zalleren.Net2.Language.Lang.LoadString(106));
                    Environment.Exit(0);
                }

                // Replaces the designer icon with the one associated with the entry executable.
                this.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);

                // Failures are logged inside LoadEventDescriptions, so construction goes on with a
                // partial or empty table and UpdateUI falls back to the numeric label.
                LoadEventDescriptions();

                // load teh UI strings
                LoadLanguageText();
            }
            catch (System.Exception ex)
            {
                _logger.Error("Constructor: DoorViewer.", ex);
                throw;
            }
        }

        /// <summary>
        /// Overwrites the designer captions with localized strings looked up by numeric id.
        /// </summary>
        private void LoadLanguageText()
        {
            this.Text = Lang.LoadString(155);
            label1.Text = Zalleren.Net2.Language.Lang.LoadString(156);
            this.cmdOpenDoor.Text = Zalleren.Net2.Language.Lang.LoadString(158);
        }

        private void LoadDoors()
        {
            _doorsDataSet = Net2Operations.LoadDoors();
        }

        private void LoadEventDescriptions()
        {
            // load all the event descriptions into a dictionary
            // that will be used to resolve each inbound event type descripion
            try
            {
                // Expects the first table to hold the id in column 0, parsed from its string form,
                // and the text in column 1; a bad parse or duplicate id stops the loop at that
                // row, keeping rows already added.
                foreach (DataRow dataRow in Net2Operations.LoadEventDescriptions().Tables[0].Rows)
                {
                    int eventId = Int32.Parse(dataRow[0].ToString());
                    string description = dataRow[1].ToString();

                    _eventDescriptions.Add(eventId, description);
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error("LoadEventDescriptions", ex);
            }
        }

        /// <summary>
        /// True only for levels below 16, e.g. 15 enables the button and 16 leaves it disabled.
        /// </summary>
        private bool SetOpenDoorEnabled()
        {
            return _operatorLevel < 16;
        }

        /// <summary>
        /// Runs the stored procedure with the current local time and returns the TZAccess flag of
        /// the first row of the first table; an empty result throws to the caller.
        /// </summary>
        private bool IsUserAuthorizedToOpenDoor(int userId, int acuSerialNumber, int acuSubAddress)
        {
            SqlParameter[] sqlParameters = new SqlParameter[4];
            sqlParameters[0] = new SqlParameter("@UserID", SqlDbType.Int) { Value = userId };
            sqlParameters[1] = new SqlParameter("@ACUSerialNumber", SqlDbType.Int) { Value = acuSerialNumber };
            sqlParameters[2] = new SqlParameter("@ACUSubAddress", SqlDbType.TinyInt) { Value = acuSubAddress };
            sqlParameters[3] = new SqlParameter("@Time", SqlDbType.DateTime) { Value = DateTime.Now };

            using (DataSet authoriseUser = Net2.Utils.DataProvider.GetDataSet(
                "stp_UserTZ_GetUserTZStatus", sqlParameters))
            {
                return (bool)authoriseUser.Tables[0].Rows[0]["TZAccess"];
            }
        }

        private void cmdOpenDoor_Click(
            object sender,
            EventArgs e)
        {
            // A nonzero operator id is checked on sub-address 1, then 2; the || short-circuits, so
            // the second query runs only when the first denies.
            if (this._userID != 0)
            {
                if (this.IsUserAuthorizedToOpenDoor(this._userID, this._address, 1) ||
                    this.IsUserAuthorizedToOpenDoor(this._userID, this._address, 2))
                {
                    // Sends using the same stored address and operator id that were checked.
                    Net2Operations.SendOpenDoorMessage(this._serverConnection, this._address, this._userID);
                }
                else
                {
                    MessageBox.Show(Zalleren.Net2.Language.Lang.LoadString(157));
                }
            }
            else
            {
                Net2Operations.SendOpenDoorMessage(this._serverConnection, this._address, this._userID);
            }
        }

        /// <summary>
        /// The event handler is attached before the doors load, and the localized entry 37 is shown
        /// as the combo text while _loading is still true, so no selection logic runs. Any
        /// exception is logged, and _loading is cleared in the finally either way.
        /// </summary>
        private void DoorViewer_Load(
            object sender,
            EventArgs e)
        {
            try
            {
                _poller.OnNewEventDetected += Poller_OnNewEventDetected;
                LoadDoors();

                // An empty door list shows a message and ends the process.
                if (_doorsDataSet.Rows.Count > 0)
                {
                    // add option to cboDoors to change channel mode
                    cboDoors.Items.Add(Lang.LoadString(37));

                    cboDoors.DropDownStyle = ComboBoxStyle.DropDownList;

                    // set the display text for the combo to the first door
                    cboDoors.Text = cboDoors.Items[0].ToString();
                }
                else
                {
                    MessageBox.Show("You are not authorized to view any Doors");
                    Environment.Exit(0);
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error("Form Load", ex);
            }
            finally
            {
                // loading is complete
                _loading = false;
            }
        }

        /// <summary>
        /// Forwards straight to UpdateUI, which does the thread switch itself.
        /// </summary>
        private void Poller_OnNewEventDetected(
            Net2Event net2Event)
        {
            UpdateUI(net2Event);
        }

        /// <summary>
        /// Outside loading, the photo, name and event are hidden first; unless the text is the
        /// localized entry 37, the selected row's Address is stored and polling starts on it.
        /// </summary>
        private void cboDoors_SelectedIndexChanged(
            object sender,
            EventArgs e)
        {
            try
            {
                if (!_loading)
                {
                    this.Cursor = Cursors.WaitCursor;

                    lblName.Visible = false;
                    pbUser.Visible = false;
                    lblEvent.Visible = false;

                    if (cboDoors.Text != Lang.LoadString(37))
                    {
                        var selectedItem = (DataRowView)cboDoors.SelectedItem;
                        // The cast requires the combo to be bound, so SelectedItem is a
                        // DataRowView, and the Address column to hold an int.
                        _address = (int)selectedItem.Row["Address"];

                        _poller.StartPolling(_address);
                    }


                    this.Cursor = Cursors.Default;
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error("cboDoors_SelectValueChanged", ex);
            }
        }

        /// <summary>
        /// Matches UpdateUI's signature so it can be handed to Control.Invoke.
        /// </summary>
        private delegate void updateMethod(Net2Event eventView);

        /// <summary>
        /// Two display paths: an event with UserId 0 and a nonzero card number is shown and returns
        /// early, its name visible only if non-empty; every other event looks a user up only when
        /// UserId is above 0. Example: UserId 0 and card 0 show the silhouette and event line with
        /// the name hidden.
        /// </summary>
        private void UpdateUI(
            Net2Event e)
        {
            try
            {
                if (InvokeRequired)
                {
                    // a thread is trying to call this - if it is not this thread we
                    // need to invoke the update in the issuing thread - or we get
                    // invalid cross thread calls on COM etc
                    updateMethod method = UpdateUI;

                    object[] args = new object[1];
                    args[0] = e;

                    // Invoke blocks the calling thread until the UI thread has run the update,
                    // where InvokeRequired is false and the else branch runs.
                    this.Invoke(method, args);
                }
                else
                {
                    _logger.Info(string.Format("Event: Status-{0}, Address-{1}, Event-{2}, UserId-{3}",
                                              e.AcuStatus, e.Address, e.EventDescription, e.UserId));

                    // reset
                    pbUser.Image = null;
                    // Cleared first so the previous event's photo or name cannot linger.
                    lblName.Text = string.Empty;
                    lblEvent.Text = string.Empty;

                    // if no user id but a card was involved do a lookup on UserId
                    if (e.UserId == 0)
                    {
                        if (e.CardNumber != 0)
                        {
                            // update picture and user name
                            Net2User user = Net2Operations.GetUser(e.UserId);

                            if (user != null)
                            {
                                pbUser.Image = user.UserImage;
                                lblName.Text = user.Username;
                            }

                            string description;
                            // Unknown types get a placeholder, e.g. type 999 becomes "<Event Type:
                            // 999>".
                            if (_eventDescriptions.TryGetValue(e.EventType, out description) == false)
                            {
                                description = string.Format("<Event Type: {0}>", e.EventType);
                            }

                            // Short date, long time and description, formatted with the current
                            // culture.
                            lblEvent.Text = string.Format("{0} {1} - {2}",
                                                    e.EventDateTime.ToShortDateString(),
                                                    e.EventDateTime.ToLongTimeString(),
                                                    description
                                                    );

                            // Falls back to the silhouette resource when no user image was found.
                            if (pbUser.Image == null)
                            {
                                pbUser.Image = Resources.user_silhouette;
                            }

                            pbUser.Visible = true;
                            lblName.Visible = lblName.Text != string.Empty;
                            lblEvent.Visible = true;
                            return;
                        }

                    }

                    // Update name
                    if (e.UserId > 0)
                    {
                        Net2User user = Net2Operations.GetUser(e.UserId);
                        pbUser.Image = user.UserImage;
                        lblName.Text = user.Username;
                    }

                    string eventDescription;
                    if (_eventDescriptions.TryGetValue(e.EventType, out eventDescription) == false)
                    {
                        eventDescription = string.Format("<Event Type: {0}>", e.EventType);
                    }

                    lblEvent.Text = string.Format("{0} {1} - {2}",
                                            e.EventDateTime.ToShortDateString(),
                                            e.EventDateTime.ToLongTimeString(),
                                            eventDescription
                                            );

                    if (pbUser.Image == null)
                    {
                        pbUser.Image = Resources.user_silhouette;
                    }

                    pbUser.Visible = true;
                    // The name is shown only for a positive user id, even if the label text was
                    // set.
                    lblName.Visible = e.UserId > 0;
                    lblEvent.Visible = true;

                }
            }
            catch (System.Exception ex)
            {
                _logger.Error("UpdateUI", ex);
            }

        }

        /// <summary>
        /// Binds a DataView of the door table showing Name and using DoorId as the value; the flag
        /// is set first so later drop-downs skip this, and the button stays disabled until this
        /// first drop-down.
        /// </summary>
        private void cboDoors_DropDown(
            object sender,
            EventArgs e)
        {
            if (!_doorListLoaded)
            {
                // the door list is now loading
                _doorListLoaded = true;

                if (_doorsDataSet != null)
                {
                    DataView doorsDataView = new DataView(_doorsDataSet);

                    cboDoors.DisplayMember = "Name";
                    cboDoors.ValueMember = "DoorId";
                    // bind the combo to the datasource
                    cboDoors.DataSource = doorsDataView;
                }

                cmdOpenDoor.Enabled = SetOpenDoorEnabled();
            }
        }

        /// <summary>
        /// Disconnects only a live connection, then stops the poller; errors are logged and the
        /// form is disposed in the finally.
        /// </summary>
        private void DoorViewer_FormClosed(
            object sender,
            FormClosedEventArgs e)
        {
            try
            {
                if (_serverConnection != null &&
                    _serverConnection.IsConnected)
                {
                    _serverConnection.Disconnect();
                }

                if (_poller != null)
                {
                    _poller.StopPolling();
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error("Form closing", ex);
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// components is never assigned in InitializeComponent, so the null check skips it and only
        /// the base disposal runs.
        /// </summary>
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

        #region Windows Forms Designer generated code

        /// <summary>
        /// Designer layout: the button starts disabled and the name and event labels start hidden;
        /// captions and icon here are replaced by the constructor and LoadLanguageText.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DoorViewer));
            this.cboDoors = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmdOpenDoor = new System.Windows.Forms.Button();
            this.lblName = new System.Windows.Forms.Label();
            this.lblEvent = new System.Windows.Forms.Label();
            this.pbUser = new System.Windows.Forms.PictureBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblStatusStrip = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.pnlControls = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pbUser)).BeginInit();
            this.statusStrip.SuspendLayout();
            this.pnlControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // cboDoors
            // 
            this.cboDoors.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cboDoors.FormattingEnabled = true;
            this.cboDoors.Location = new System.Drawing.Point(14, 16);
            this.cboDoors.Name = "cboDoors";
            this.cboDoors.Size = new System.Drawing.Size(214, 21);
            this.cboDoors.TabIndex = 0;
            this.cboDoors.DropDown += new System.EventHandler(this.cboDoors_DropDown);
            this.cboDoors.SelectedIndexChanged += new System.EventHandler(this.cboDoors_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Current Channel:";
            // 
            // cmdOpenDoor
            // 
            this.cmdOpenDoor.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cmdOpenDoor.Enabled = false;
            this.cmdOpenDoor.Location = new System.Drawing.Point(85, 85);
            this.cmdOpenDoor.Name = "cmdOpenDoor";
            this.cmdOpenDoor.Size = new System.Drawing.Size(69, 25);
            this.cmdOpenDoor.TabIndex = 2;
            this.cmdOpenDoor.Text = "Open Door";
            this.cmdOpenDoor.UseVisualStyleBackColor = true;
            this.cmdOpenDoor.Click += new System.EventHandler(this.cmdOpenDoor_Click);
            // 
            // lblName
            // 
            this.lblName.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lblName.AutoSize = true;
            this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblName.Location = new System.Drawing.Point(11, 493);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(0, 16);
            this.lblName.TabIndex = 20;
            this.lblName.Text = "";
            this.lblName.Visible = false;
            // 
            // lblEvent
            // 
            this.lblEvent.AutoSize = true;
            this.lblEvent.Location = new System.Drawing.Point(14, 118);
            this.lblEvent.Name = "lblEvent";
            this.lblEvent.Size = new System.Drawing.Size(0, 13);
            this.lblEvent.TabIndex = 38;
            this.lblEvent.Text = "";
            this.lblEvent.Visible = false;
            // 
            // pbUser
            // 
            this.pbUser.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.pbUser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbUser.Location = new System.Drawing.Point(11, 133);
            this.pbUser.Name = "pbUser";
            this.pbUser.Size = new System.Drawing.Size(217, 217);
            this.pbUser.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbUser.TabIndex = 24;
            this.pbUser.TabStop = false;
            // 
            // statusStrip
            // 
            this.statusStrip.Location = new System.Drawing.Point(0, 364);
            this.statusStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatusStrip,
            this.toolStripStatusLabel1});
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(244, 22);
            this.statusStrip.TabIndex = 39;
            this.statusStrip.Text = "statusStrip";
            // 
            // lblStatusStrip
            // 
            this.lblStatusStrip.Name = "lblStatusStrip";
            this.lblStatusStrip.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.lblName);
            this.pnlControls.Controls.Add(this.lblEvent);
            this.pnlControls.Controls.Add(this.pbUser);
            this.pnlControls.Controls.Add(this.cboDoors);
            this.pnlControls.Controls.Add(this.label1);
            this.pnlControls.Controls.Add(this.cmdOpenDoor);
            this.pnlControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlControls.Location = new System.Drawing.Point(0, 0);
            this.pnlControls.MinimumSize = new System.Drawing.Size(241, 364);
            this.pnlControls.Name = "pnlControls";
            this.pnlControls.Size = new System.Drawing.Size(241, 364);
            this.pnlControls.TabIndex = 40;
            // 
            // DoorViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(241, 386);
            this.Controls.Add(this.pnlControls);
            this.Controls.Add(this.statusStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(250, 405);
            this.Name = "DoorViewer";
            this.Text = "User Image Verification";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DoorViewer_FormClosed);
            this.Load += new System.EventHandler(this.DoorViewer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbUser)).EndInit();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.pnlControls.ResumeLayout(false);
            this.pnlControls.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Holds the localized entry 37 before binding, then the door DataView.
        /// </summary>
        private System.Windows.Forms.ComboBox cboDoors;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button cmdOpenDoor;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblEvent;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox pbUser;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel lblStatusStrip;
        private System.Windows.Forms.Panel pnlControls;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
    }
}
