/*
 * Hosts a timeline of users' days. It builds the layout, creates the label, display, filter,
 * event-list and detail child controls around one shared DataDocument and ViewController, and
 * wires their events back to itself. Configuration is read from the database into two static
 * objects in the constructor and written back by SaveSettings, so all instances share it.
 * Department and search changes do nothing while the document's StartDate equals
 * DateTime.MinValue, so InitialiseDateRange must run first. ViewController value events push zoom,
 * time and user positions into the slider and scroll bars, and user scrolling flows back into the
 * ViewController. Data-load progress from the document shows in a status label and progress bar
 * that a one-second timer clears.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using DevComponents.DotNetBar;

using log4net;

namespace Zalleren.Net2.Timeline.Control
{
    public partial class EventTimelineControl : UserControl
    {
        /// <summary>
        /// Signature matching RefreshDataLoadMessage, so that method can be handed to
        /// Control.Invoke when a data change is reported off the UI thread.
        /// </summary>
        private delegate void RefreshFunc(DataChangeEventArgs args);

        /// <summary>
        /// Row index passed to SelectUser on both the label and display controls to clear any
        /// selection.
        /// </summary>
        public const int NO_ROW_SELECTED = -1;
        public const int TOOLTIP_DELAY_MS = 660;
        /// <summary>
        /// Tag of the extra department entry added by SetupDepartmentSelector when no custom
        /// department rights apply; it flows unchanged as deptId into
        /// DataDocument.SetupUsersToDisplay.
        /// </summary>
        public const int ALL_DEPARTMENTS_ID = -2;

        /// <summary>
        /// The constructor, SaveSettings, InitialiseDateRange and many event handlers log caught
        /// exceptions here and carry on rather than rethrow.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// True only while cmdDetail_Click is expanding or collapsing both panels, so the
        /// ExpandedChanged handlers do not overwrite the button's new Checked value through
        /// UpdateDetailButtonState.
        /// </summary>
        private bool _updatingDetailButton;

        /// <summary>
        /// Holds zoom, scroll and draw-mode state; built on the same DataDocument and handed to the
        /// label and display controls, so all three work from one view state.
        /// </summary>
        private readonly ViewController _viewControl;

        /// <summary>
        /// Single data source for the control; its DataChangedEvent and DisplayMessageEvent drive
        /// repainting and the status bar, and it is disposed when this control's Disposed event
        /// fires.
        /// </summary>
        private readonly DataDocument _dataDocument;

        /// <summary>
        /// Static, so every instance sees the values last loaded by any constructor;
        /// LoadSettingsFromDB replaces it with a freshly deserialized object each time.
        /// </summary>
        private static SystemConfig _systemConfig;

        /// <summary>
        /// Static like _systemConfig; the constructor passes false to AllowWrite and the Load
        /// handler passes true.
        /// </summary>
        private static LoginConfig _loginConfig;

        private DisplayControl _displayControl;

        private LabelControl _labelControl;

        private FilterControl _filterControl;

        private DayEventListControl _displayEventsControl;

        private DayDetailDisplayControl _detailUserDayControl;

        /// <summary>
        /// Created in InitialiseDynamicComponents; DisplayStatusLabel restarts it at 1000 ms, and
        /// its tick clears the status text once no high-priority data is missing.
        /// </summary>
        private System.Windows.Forms.Timer _statusTimer;

        /// <summary>
        /// Raised by SetUserLastActive on mouse moves and key presses from this control and its
        /// child controls, so the host can track idle time.
        /// </summary>
        public event EventHandler UserLastActiveEvent;

        /// <summary> The users's Id </summary>
        public int userId { get; set; }
        #region accessors

        /// <summary>
        /// Current settings to use when saving the details of an event to the
        /// database.
        /// </summary>
        public static SystemConfig SystemConfig
        {
            get { return _systemConfig; }
        }

        /// <summary>
        /// Current settings to use when saving the details of an event to the
        /// database.
        /// </summary>
        public static LoginConfig LoginConfig
        {
            get { return _loginConfig; }
        }


        #endregion

        #region Public methods

        /// <summary>
        /// Order matters: settings load first, the data document exists before the ViewController
        /// that wraps it, designer panels exist before child controls are added to them, and event
        /// wiring comes after the child controls it subscribes to. Any exception is logged and
        /// swallowed, so the caller still receives a control object.
        /// </summary>
        public EventTimelineControl()
        {
            try
            {
                LoadSettingsFromDB();
                _dataDocument = new DataDocument();
                _viewControl = new ViewController(_dataDocument);

                InitializeComponent();

                InitialiseDynamicComponents();

                panelDetail.TitleText = Language.GetText("lblDetails");
                panelFilter.TitleText = Language.GetText("lblFilter");
                UpdateDetailButtonState();
               
                InitialiseSlidersAndScrollers();
                InitialiseEventHandling();

                // Login config writes stay off through the rest of set-up;
                // EventTimelineControl_Load turns them back on after ApplyLayout.
                _loginConfig.AllowWrite(false);

                //set the string for the search textbox
                txtSearch.WatermarkText = Language.GetText("lblSearchAllUsers");

                //used to apply values from the language dll to the label text
                Language.LoadStringsFromTag(this);

            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Fills the department combo from the database. When the user has a custom operator
        /// template above zero, only that template's departments are listed, and the last
        /// department is then restored by its display text. With a template but an empty department
        /// list, no rows pass the filter and only the all-departments entry is added. Setting
        /// SelectedIndex raises SelectedIndexChanged, which loads users only once a date range has
        /// been set.
        /// </summary>
        public void SetupDepartmentSelector()
        {
            // department, combo box initialisation
            DataTable departments = new DataAccess().GetDepartments();

            var customDepartmentRights = new List<int>();

            //Check if a custom operator is set and if this login is the current operator, if so restrict the list to the assigned department
            string currentDepartmentName = LoginConfig.LastDepartmentSelected;
            int loginCustomOperatorTemplate = CustomOperatorData.CustomOperatorTemplate(userId);
            if (loginCustomOperatorTemplate > 0)
            {
                customDepartmentRights = CustomOperatorData.GetCustomOperatorDepartments(loginCustomOperatorTemplate);
            }

            // ComboBoxItem exposes its label through Text, and FindStringExact below matches
            // against that same displayed text.
            comboDepartment.DisplayMember = "Text";
            comboDepartment.Items.Clear();

            foreach (DataRow dr in departments.Rows)
            {
                //Allow the department if no custom operator is set or it is in the list of allowed departments
                if (loginCustomOperatorTemplate <= 0 || customDepartmentRights.Contains((int)dr["DepartmentId"]))
                {
                    ComboBoxItem item = new ComboBoxItem(dr["Description"].ToString().Trim());
                    item.Tag = (int)dr["DepartmentId"];
                    comboDepartment.Items.Add(item);
                }
            }

            // if there are no custom department rights add the all departments line
            if (customDepartmentRights.Count == 0)
            {
                // Tagged with ALL_DEPARTMENTS_ID, so the selection and search handlers pass -2 to
                // SetUsersToDisplay for this entry.
                ComboBoxItem item = new ComboBoxItem(Language.GetText("lblAllDepartments")) {Tag = (int)ALL_DEPARTMENTS_ID};
                comboDepartment.Items.Insert(0, item);
            }

            comboDepartment.Visible = true;

            // FindStringExact returns -1 when the saved name is no longer listed, and the first
            // item is selected instead.
            int index = comboDepartment.FindStringExact(currentDepartmentName, 0);
            comboDepartment.SelectedIndex = (index == -1) ? 0 : index;
        }

        /// <summary>
        /// Save the current settings to the database so that on the next use of the
        /// control that the current config is used.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                // Reused by ref for both serializations; each Serialize call fills it before the
                // matching SaveSetting call writes it.
                string s = string.Empty;

                // stash the size of the panel (so we can set it next time)
                if (panelDetail.Expanded)
                {
                    // Skipped while collapsed, so a collapsed height never replaces the saved
                    // expanded height that ApplyLayout restores.
                    LoginConfig.PanelDetailHeight = panelDetail.Height;
                }

                if (panelFilter.Expanded)
                {
                    LoginConfig.PanelFilterWidth = panelFilter.Width;
                }

                // and the panels expanded state
                LoginConfig.PanelDetailExpanded = panelDetail.Expanded;
                LoginConfig.PanelFilterExpanded = panelFilter.Expanded;
              
                LoginConfig.PanelUserWidth = panelUserArea.Width;
                LoginConfig.PanelEventsWidth = panelEvents.Width;
                
                // write the settings back to the database
                DataAccess da = new DataAccess();

                // System and login settings go to separate keys; each SaveSetting call uses the
                // same key and boolean that LoadSettingsFromDB passes to GetSetting when reading
                // it back.
                SystemConfig.Serialize(ref s, _systemConfig);
                da.SaveSetting("Event Control System Config", s, false);

                LoginConfig.Serialize(ref s, _loginConfig);

                da.SaveSetting("Event Control System Login", s, true);

                s = string.Empty;
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Set the initial values. 
        /// </summary>
        /// <param name="originDate">The date to centre the data display on</param>
        /// <param name="daysBefore">The number of days prior to the originDate to load</param>
        /// <param name="daysAfter">The number of days after the originDate to load</param>
        /// <returns>True if successful</returns>
        public bool InitialiseDateRange( DateTime originDate, int daysBefore,int daysAfter)
        {
            try
            {
				// Both counts must be at least 1; zero or a negative value throws into the catch
				// below, which logs and returns false.
				if(!(daysAfter > 0) || !(daysBefore > 0))
				{
					throw new Exception("daysAfter is not greater than 0, see the Windows Event Log for details.");
				}
				
                DateTime startDate, endDate, date;
                // reset the day width to the normal level, so that we ensure that we have a valid 
                // largechange value
                _viewControl.DayWidth = 17;
                // Only the range ends are cut to midnight; originDate is passed to the data
                // document with its time of day intact.
                date = originDate.Date;

                //    set startDate
                startDate = date.AddDays(-daysBefore);

                //     set endDate, this takes the baseDate and adds the required number of days to it
                endDate = date.AddDays(daysAfter);

                _displayControl.InitialiseDateRange (startDate, endDate);

                // Sets the date range on the _data widget, this moves through both the _data 
                // object and the display object moving up down the layers of composite pattern.
                _dataDocument.InitialiseDateRange(startDate, endDate, originDate);

                // The scroller position is the origin's share of the whole range, scaled to the
                // scrollable span Maximum - LargeChange. The +1 makes the divisor count every day
                // from start to end inclusive. Example with Maximum 24, LargeChange 1, 7 days
                // before and 7 after: 7 * 23 / 15 = 10 under integer division.
                int startToOrigin = daysBefore;

                int originToEnd = daysAfter;

                // work out where to place the time slider
                timeScroller.Value = startToOrigin * (timeScroller.Maximum - timeScroller.LargeChange) /
                    ( startToOrigin + originToEnd + 1);

                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Set the users to be contained within the display.
        /// </summary>
        /// <param name="deptId">DepartmentId of users to be displayed</param>
        /// <param name="searchName">A string used to search for users</param>
        public void SetUsersToDisplay( int deptId, string searchName )
        {
            // The user list is loaded first, then the view is resized, rows are deselected and
            // scrolling returns to the top, so the later steps see the new user count.
            _dataDocument.SetupUsersToDisplay(deptId, searchName);

            // modifies the DisplayControl size and DisplayLabelControl size
            _viewControl.InitialiseToDefaultState(_displayControl.Width);

            // Re-evaluated here because the new user list may or may not need vertical scrolling.
            userScroller.Enabled = _labelControl.IsScrollerRequired();

            //Deselect all items
            _labelControl.SelectUser(NO_ROW_SELECTED);
            _displayControl.SelectUser(NO_ROW_SELECTED);

            _viewControl.SetAbsoluteUserScrollerValue(0);

            ViewController viewController = _viewControl;
            DateTime originDate = _dataDocument.OriginDate;
            // Centre day is the whole number of days from start to origin; TimeSpan.Days
            // truncates, so 7 days 14 hours gives 7.
            TimeSpan timespan = originDate.Subtract(_dataDocument.StartDate);
            viewController.SetCentreDay(timespan.Days);

            CoordinatedRefresh();
            
            // display the labels and the events
            _labelControl.SetupUsersFromDataDocument();
        }

        #endregion
        

        #region Private Display methods

        /// <summary>
        /// Each new message restarts the one-second countdown, so a burst of messages keeps the
        /// text visible until one second after the last one.
        /// </summary>
        private void DisplayStatusLabel(string text)
        {
            statusLabel.Text = text;

            // cancel and restart (to give the text extra time to show up)
            _statusTimer.Stop();
            _statusTimer.Interval = 1000;
            _statusTimer.Start();
        }

        /// <summary>
        /// The timer is stopped first and restarted only while high-priority data for the current
        /// display is still missing, which gives a one-second poll. Once nothing is missing, the
        /// text is cleared and SetProgressValue(0) hides the progress bar.
        /// </summary>
        private void _statusTimer_Tick(object sender, System.EventArgs e)
        {
            try
            {
                _statusTimer.Stop();

                // check for data changes
                if (_dataDocument.HasMissingHighPriorityData(AccessDataIsDisplayed))
                {
                    // restart the timer
                    _statusTimer.Start();
                }
                else
                {
                    statusLabel.Text = string.Empty;

                    SetProgressValue(0);
                }
            }
            catch (Exception err)
            {
                _logger.Error(err);
            }
        }

        #endregion

        #region Control events

       
        private void comboDepartment_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Ignored until an item is selected and a date range exists. The search box is
                // cleared so the whole department is shown, and the department is remembered by
                // its text for SetupDepartmentSelector.
                if (comboDepartment.SelectedIndex != -1)
                {
                    if (_dataDocument.StartDate != DateTime.MinValue)
                    {
                        // clear out the search for users
                        txtSearch.Text = string.Empty;

                        int departmentId = (int)( (ComboBoxItem)comboDepartment.SelectedItem ).Tag;

                        SetUsersToDisplay(departmentId, string.Empty);

                        LoginConfig.LastDepartmentSelected = comboDepartment.Text;
                    }
                }
            }
            catch (Exception err)
            {
                _logger.Error(err);
            }
        }
        

        /// <summary>
        /// Shared by the display, event list and detail controls. Only a sender whose exact type is
        /// UserDay is handled, so subclasses are ignored. The day is pushed into both side
        /// controls, and the detail panel title becomes the formatted description, with "| summary"
        /// appended when the summary is not empty.
        /// </summary>
        private void _displayControl_ActiveDayRefreshEvent(object sender, EventArgs e)
        {
            StringBuilder displayText = null;
            string summaryText = "";
            try
            {
                if ( sender.GetType() == typeof( UserDay ) )
                {
                    UserDay userDay = sender as UserDay;

                    _displayControl.Invalidate();

                    displayText = new StringBuilder();
                    // The format string comes from the language resources and receives the
                    // "Details" title and the day description as its two arguments.
                    displayText.AppendFormat(Language.GetText("lblDetailsAppendFormat"), Language.GetText("lblDetails"), userDay.GetDescription());

                    //set up the summary text
                    summaryText = userDay.GetSummaryDescription();

                    //set the day events control to display the active day
                    _displayEventsControl.SetActiveDay(userDay);

                    //set the detail control to display the active day
                    _detailUserDayControl.SetActiveDay(userDay);

                    if ( summaryText.Length > 0 )
                    {
                        displayText.AppendFormat( "| {0}", summaryText );
                    }
                    panelDetail.TitleText = displayText.ToString();
                }
            }
            catch ( Exception err )
            {
                _logger.Error( err );
            }
        }

        /// <summary>
        /// The pressed character arrives as the sender. '+' raises the slider by 5 and any other
        /// character lowers it by 5. The result is clamped by BoundsCheckZoomValue before
        /// assignment, and the assignment raises zoomSlider.ValueChanged.
        /// </summary>
        private void _displayControl_KeyPressEvent(object sender, EventArgs e)
        {
            int value = 0;
            try
            {
                if ( sender is char )
                {
                    switch ( (char)sender )
                    {
                        case ('+'):
                            value = zoomSlider.Value + 5;
                            break;
                        default:
                            value = zoomSlider.Value - 5;
                            break;
                    }
                    zoomSlider.Value = ViewController.BoundsCheckZoomValue(value);
                }
            }
            catch ( Exception err )
            {
                _logger.Error( err );
            }
        }

        /// <summary>
        /// Listen to all user action events that should reset the screen idle timer
        /// </summary>
        /// <param name="sender">control that sent event</param>
        /// <param name="e">System.EventArgs</param>
        private void Control_SetUserLastActive(object sender, EventArgs e)
        {
            SetUserLastActive();
        }

        /// <summary>
        /// Raises the UserLastActiveEvent
        /// </summary>
        protected virtual void SetUserLastActive()
        {
            // Copied to a local so a subscriber removed between the null check and the call cannot
            // leave a null delegate to invoke.
            EventHandler handler = UserLastActiveEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void filterControl_RefreshDisplay(object sender, EventArgs e)
        {
            try
            {
                // Recomputes timesheet summaries after a filter change, then repaints labels and
                // display from the updated document.
                _dataDocument.ProcessTimesheetSummary();
                _labelControl.Invalidate();
                _displayControl.Invalidate();
            }
            catch (Exception err)
            {
                _logger.Error(err);
            }
        }

        /// <summary>
        /// Handles the adjusting of the zoom slider controller value based on the
        /// users mouse wheel input.
        /// </summary>
        /// <param name="sender">object that sends the event</param>
        /// <param name="e">Not normally used for mouse wheel, but can be, contains Delta property</param>
        private void EventTimelineControl_MouseWheel(object sender, MouseEventArgs e)
        {
            // A standard wheel notch reports Delta 120, so one notch moves the slider by 20 and a
            // reverse notch by -20 before bounds checking.
            int value = zoomSlider.Value + (e.Delta / 6);

            zoomSlider.Value = ViewController.BoundsCheckZoomValue(value);
        }

        private void _displayControl_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // as part of the initialisation cycle we will be called prior to the ViewController
                // object being set up.
                if (_viewControl != null && _displayControl.Width > 0)
                {
                    // the display canvas is resized or setup then the scrollers 
                    // resolution needs to be changed.
                    userScroller.Enabled = _labelControl.IsScrollerRequired();

                    //inform the viewController of the change allowing it to correctly set up according to size
                    _viewControl.SetDisplaySize( _displayControl.Width, _displayControl.Height );
                    
                    // Repaint waits until the canvas has a height as well as a width; the scroller
                    // state and view size are still updated when the height is zero.
                    if (_displayControl.Height > 0)
                    {
                        CoordinatedRefresh();
                    }
                }
            }
            catch (Exception err)
            {
                _logger.Error(err);
            }
        }

        private void zoomSlider_MouseMove(object sender, MouseEventArgs e)
        {
            // Anchors slider-driven zoom at the horizontal centre of the canvas.
            _viewControl.ZoomOriginX = _displayControl.Width / 2;
        }

        private void timeScroller_Scroll(object sender, ScrollEventArgs e)
        {
            // Scroll is raised only by user interaction, not by setting Value in code, so the
            // writes in _viewControl_TimeScrollerValueEvent do not loop back here.
            try
            {
                //fixes the offset on userDays
                _viewControl.SetAbsoluteTimeScrollerValue(timeScroller.Value);
                _displayControl.Invalidate();
                RefreshCentreDayDisplay();
            }
            catch (Exception err)
            {
                _logger.Error(err);
            }
        }

        private void zoomSlider_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // A DayWidth of zero or less means the view is not set up yet, so slider changes
                // are ignored.
                if ( _viewControl.DayWidth > 0 )
                {
                    _viewControl.SetAbsoluteZoomSliderValue(zoomSlider.Value);
                    zoomSlider.Refresh();
                    _displayControl.Invalidate();
                }
            }
            catch ( Exception err )
            {
                _logger.Error( err );
            }
        }

        private void userScroller_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                // Pushes the user's scroll position into the view, then repaints labels and canvas
                // together so rows stay aligned.
                _viewControl.SetAbsoluteUserScrollerValue(userScroller.Value);

                // update the screen
                CoordinatedRefresh();

            }
            catch (Exception err)
            {
                _logger.Error(err);
            }
        }

        #endregion

        #region Private other methods

        /// <summary>
        /// Perform a coordinated refresh of the display surfaces
        /// </summary>
        private void CoordinatedRefresh()
        {
            // Application.DoEvents pumps queued messages, so other handlers of this control can
            // run inside this call. Layout of both surfaces is suspended around the second pump;
            // both are then invalidated and layout resumes.
            if (_viewControl != null)
            {
                // redraw everything
                Application.DoEvents();
                _labelControl.SuspendLayout();
                _displayControl.SuspendLayout();
                Application.DoEvents();
                _labelControl.ResumeLayout();
                _labelControl.Invalidate();
                _displayControl.Invalidate();
                _displayControl.ResumeLayout();
            }
        }

        private void LoadSettingsFromDB()
        {
            // Each config starts as a new default object that Deserialize fills by ref from the
            // stored string. Both must exist before the constructor calls AllowWrite on the login
            // config.
            DataAccess da = new DataAccess();

            // system config
            _systemConfig = new SystemConfig();

            SystemConfig.Deserialize(da.GetSetting("Event Control System Config", false), ref _systemConfig);

            // login configurable items
            _loginConfig = new LoginConfig();

            LoginConfig.Deserialize(da.GetSetting("Event Control System Login", true), ref _loginConfig);
        }

        private void cmdSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Searches within the selected department, and only once a date range has been
                // set; the search text is read before the box is cleared.
                if (comboDepartment.SelectedIndex != -1)
                {
                    if (_dataDocument.StartDate != DateTime.MinValue)
                    {
                        int departmentId = (int)((ComboBoxItem)comboDepartment.SelectedItem).Tag;

                        SetUsersToDisplay(departmentId, txtSearch.Text);

                        // clear out the search for users
                        txtSearch.Text = string.Empty;
                    }
                }
            }
            catch (Exception err)
            {
                _logger.Error(err);
            }
        }

        /// <summary>
        /// Listen to zoom events that should refresh zoomSlider,
        /// This is called from above layers (viewControl is above zoomslider)
        /// </summary>
        /// <param name="sender">control that sent event</param>
        /// <param name="e">System.EventArgs</param>
        private void _viewControl_ZoomSliderValueEvent(object sender, EventArgs e)
        {
            ValueEventArgs valueEventArgs = e as ValueEventArgs;

            // Ignored when the slider itself is the sender, so a change that began at the slider
            // is not written back to it.
            if (!sender.Equals(zoomSlider))
            {
                zoomSlider.Value = ViewController.BoundsCheckZoomValue(valueEventArgs.Value);

                if (valueEventArgs.Refresh)
                {
                    _displayControl.Invalidate();
                }
            }
        }

        /// <summary>
        /// Listen to time scroller events that should refresh timeScroller,
        /// This is called from above layers (viewControl is above timeScroller) 
        /// e.g. usually due to scroll wheel mouse event.
        /// </summary>
        /// <param name="sender">control that sent event</param>
        /// <param name="e">System.EventArgs</param>
        private void _viewControl_TimeScrollerValueEvent(object sender, EventArgs e)
        {
            ValueEventArgs valueEventArgs = e as ValueEventArgs;

            // The clamped value is written only when it differs, and the centre-date labels are
            // refreshed only then.
            if (timeScroller.Value != ViewController.BoundsCheckTimeScrollValue(valueEventArgs.Value))
            {
                timeScroller.Value = ViewController.BoundsCheckTimeScrollValue(valueEventArgs.Value);

                if (valueEventArgs.Refresh)
                {
                    _displayControl.Invalidate();
                }
                RefreshCentreDayDisplay();
            }
        }

        /// <summary>
        /// Listen to user scroller events that should refresh userScroller,
        /// This is called from above layers (viewControl is above userScroller).
        /// </summary>
        /// <param name="sender">control that sent event</param>
        /// <param name="e">System.EventArgs</param>
        private void _viewControl_UserScrollerValueEvent(object sender, EventArgs e)
        {
            ValueEventArgs valueEventArgs = e as ValueEventArgs;

            // Updates only on a real change; when Refresh is set, both surfaces repaint through
            // CoordinatedRefresh.
            if (userScroller.Value != valueEventArgs.Value)
            {
                userScroller.Value = valueEventArgs.Value;

                if (valueEventArgs.Refresh)
                {
                    CoordinatedRefresh();
                }
            }
        }

        /// <summary>
        /// Listen to time scroller events that should refresh timeScroller,
        /// This is called from above layers (viewControl is above timeScroller).
        /// </summary>
        /// <param name="sender">control that sent event</param>
        /// <param name="e">System.EventArgs</param>
        private void _viewControl_TimeScrollerSmallChangeEvent(object sender, EventArgs e)
        {
            // Step sizes come from the ViewController, which recomputes them as zoom changes the
            // day width.
            timeScroller.SmallChange = ((ValueEventArgs)e).Value;
        }

        /// <summary>
        /// Listen to time scroller events that should refresh timeScroller,
        /// This is called from above layers (viewControl is above timeScroller).
        /// </summary>
        /// <param name="sender">control that sent event</param>
        /// <param name="e">System.EventArgs</param>
        private void _viewControl_TimeScrollerLargeChangeEvent(object sender, EventArgs e)
        {
            timeScroller.LargeChange = ((ValueEventArgs)e).Value;
        }

        /// <summary>
        /// displays stats in the status label widget
        /// </summary>
        /// <param name="sender">component that sent event</param>
        /// <param name="e">System.EventArgs</param>
        private void control_DisplayMessageEvent(object sender, EventArgs e)
        {
            // Messages arrive as the sender; a sender that is not a string is ignored.
            if (sender is string)
            {
                DisplayStatusLabel(sender.ToString());
            }
        }

        /// <summary>
        /// Select specific user, deselecting all other users except current one
        /// </summary>
        /// <param name="sender">control that sent event</param>
        /// <param name="e">System.EventArgs</param>
        private void control_UserSelectedEvent(object sender, EventArgs e)
        {
            ValueEventArgs valueEventArgs = e as ValueEventArgs;

            // The same row index goes to both controls, so label and canvas selection stay in step
            // whichever one raised the event.
            _displayControl.SelectUser(valueEventArgs.Value);
            _labelControl.SelectUser(valueEventArgs.Value);
        }

        /// <summary>
        /// User event for refreshing the data document when the underlying data has changed.
        /// This is registered by the _dataDocument for DataChangedEvent.
        /// </summary>
        private void RefreshDataLoadMessage(DataChangeEventArgs args)
        {
            string message;

            // Make sure to run only from the UI thread
            if (InvokeRequired)
            {
                // Called from a non-UI thread, the method re-runs itself on the UI thread through
                // a synchronous Invoke and returns, because the labels, timer and progress bar
                // belong to the UI thread.
                RefreshFunc method = RefreshDataLoadMessage;

                Invoke(method, new object[] { args } );

                return;
            }

            // Progress is computed once for whichever query type arrived. Access-event progress is
            // shown only while access data is on screen, and query types not listed change
            // nothing.
            int progress = _dataDocument.GetDisplayDataPercentComplete(AccessDataIsDisplayed);

            switch ( args.QueryType )
            {
                case ( QueryType.Timesheet ):
                {
                    message = Language.GetText("lblRefreshingTimesheets");
                    DisplayStatusLabel(message);
                    SetProgressValue( progress );
                    break;
                }
                case ( QueryType.Access ):
                {
                     if ( AccessDataIsDisplayed )
                    {
                        message = Language.GetText("lblRefreshingAccessEvents");
                        DisplayStatusLabel( message );
                        SetProgressValue( progress );
                    }
                    break;
                }
                case ( QueryType.Summary ):
                {
                    message = Language.GetText("lblRefreshingSummaries");
                    DisplayStatusLabel(message);
                    SetProgressValue(progress);
                    break;
                }
            }
        }

        private void _dataDocument_DisplayMessageEvent(object sender, EventArgs e)
        {
            RefreshDataLoadMessage(e as DataChangeEventArgs);
        }

        private void _dataDocument_DataChanged(object sender, EventArgs e)
        {
            // Repaints the detail, display and label surfaces whenever the document reports new
            // data.
            _detailUserDayControl.Invalidate();

            // gets called when the _data object has collected new data
            _displayControl.Invalidate();
            _labelControl.Invalidate();
            
        }

        /// <summary>
        /// The centre day is a fractional day count from StartDate: the fraction becomes minutes of
        /// the day and the whole part whole days. Example: 3.5 gives half of UserDay.MINUTES_IN_DAY
        /// minutes for the time label, and StartDate plus 3 days for the date label.
        /// </summary>
        private void RefreshCentreDayDisplay()
        {
            int minuteOfDay;

            DateTime date;

            float centreDay = _viewControl.GetCentreDay();

            minuteOfDay = (int)((float)( centreDay - (int)centreDay ) * UserDay.MINUTES_IN_DAY);

            date = _dataDocument.StartDate;

            date = date.AddMinutes(minuteOfDay);

            cursorTimeLabel.Text = string.Format(@"T:{0}", date.ToShortTimeString());

            date = date.AddDays((int)centreDay);

            cursorDateLabel.Text = string.Format(@"D:{0}", date.ToShortDateString());
            cursorDateLabel.Refresh();
            cursorTimeLabel.Refresh();
        }
        #endregion
       
        #region initialisation & Layout methods

        /// <summary>
        /// Runs once per instance after the child controls exist. Several handlers are shared:
        /// ActiveDayRefreshEvent from three controls, and Control_SetUserLastActive for mouse and
        /// key events of most children. The display control's KeyPressEvent has two subscribers,
        /// which run in subscription order: zoom first, then idle tracking.
        /// </summary>
        private void InitialiseEventHandling()
        {
            // MAIN form
            Load += EventTimelineControl_Load;

            // form handling
            MouseWheel += EventTimelineControl_MouseWheel;

            // status timer
            _statusTimer.Tick += _statusTimer_Tick;

            // DayEventListControl
            _displayEventsControl.MouseMoveEvent += Control_SetUserLastActive;
            _displayEventsControl.ActiveDayRefreshEvent += _displayControl_ActiveDayRefreshEvent;

            // DetailUserDayControl
            _detailUserDayControl.MouseMoveEvent += Control_SetUserLastActive;
            _detailUserDayControl.ActiveDayRefreshEvent += _displayControl_ActiveDayRefreshEvent;

            // FilterControl
            _filterControl.MouseMoveEvent += Control_SetUserLastActive;
            _filterControl.KeyPressEvent += Control_SetUserLastActive;
            _filterControl.RefreshDisplay += filterControl_RefreshDisplay;

            // LabelControl
            _labelControl.MouseMoveEvent += Control_SetUserLastActive; // used to keep track of the idle timer
            _labelControl.SelectedUserEvent += control_UserSelectedEvent;
            
            // DisplayControl
            _displayControl.DisplayMessageEvent += control_DisplayMessageEvent;
            _displayControl.KeyPressEvent += _displayControl_KeyPressEvent;

            // Our set events.
            _displayControl.KeyPressEvent += Control_SetUserLastActive; // used to keep track of the idle timer
            _displayControl.MouseMoveEvent += Control_SetUserLastActive; // used to keep track of the idle timer
            _displayControl.UserSelectedEvent += control_UserSelectedEvent;
            _displayControl.SizeChanged += _displayControl_SizeChanged;
            _displayControl.ActiveDayRefreshEvent += _displayControl_ActiveDayRefreshEvent;

            _viewControl.ZoomSliderValueEvent += _viewControl_ZoomSliderValueEvent;
            _viewControl.TimeScrollerValueEvent += _viewControl_TimeScrollerValueEvent;
            _viewControl.TimeScrollerSmallChangeEvent += _viewControl_TimeScrollerSmallChangeEvent;
            _viewControl.TimeScrollerLargeChangeEvent += _viewControl_TimeScrollerLargeChangeEvent;
            _viewControl.UserScrollerValueEvent += _viewControl_UserScrollerValueEvent;
            // CentreDayDisplay done in event handler of timeScroller

            // Danamic buttons
            cmdDetail.Click += cmdDetail_Click;
            
            // Sliders and Scoller 
            zoomSlider.ValueChanged += zoomSlider_ValueChanged;
            zoomSlider.MouseMove += zoomSlider_MouseMove;

            timeScroller.Scroll += timeScroller_Scroll;

            userScroller.Scroll += userScroller_Scroll;
            
            // department dropdown
            comboDepartment.SelectedIndexChanged += comboDepartment_SelectedIndexChanged;
            
            // search 
            cmdSearch.Click += cmdSearch_Click;

            // DataDocument 
            _dataDocument.DataChangedEvent += _dataDocument_DataChanged;
            _dataDocument.DisplayMessageEvent += _dataDocument_DisplayMessageEvent;

            // UserArea 
            panelUserArea.SizeChanged += panelUserArea_SizeChanged;

            // Event area
            panelEvents.SizeChanged += panelEvents_SizeChanged;

            // DetailPanel - we use this as our guide due to the expandability 
            panelDetail.ExpandedChanged += panelDetail_ExpandedChanged;
            panelDetail.SizeChanged += panelDetail_SizeChanged;

            // FilterPanel 
            panelFilter.ExpandedChanged += panelFilter_ExpandedChanged;
            panelFilter.SizeChanged += panelFilter_SizeChanged;

            // Releases the shared data document when this control is disposed.
            this.Disposed += EventTimelineControl_Disposed;
        }

        /// <summary>Creates the controls that are placed into the designer panels</summary>
        private void InitialiseDynamicComponents()
        {
            // Hidden until SetupDepartmentSelector fills it.
            comboDepartment.Visible = false;

            _detailUserDayControl = new DayDetailDisplayControl
            {
                Dock = DockStyle.Fill
            };
            panelDayDetail.Controls.Add(_detailUserDayControl);

            // The label and display controls receive the shared document and view controller; the
            // other three child controls are created without them.
            _labelControl = new LabelControl(_dataDocument, _viewControl)
            {
                Dock = DockStyle.Fill
            };
            panelLabels.Controls.Add(_labelControl);

            _filterControl = new FilterControl
            {
                Dock = DockStyle.Fill
            };
            panelFilter.Controls.Add(_filterControl);

            _displayEventsControl = new DayEventListControl
            {
                Dock = DockStyle.Fill
            };

            panelEvents.Controls.Add(_displayEventsControl);

            _displayControl = new DisplayControl(_dataDocument, _viewControl)
            {
                Dock = DockStyle.Fill
            };
            panelDisplay.Controls.Add(_displayControl);


            // The tick handler is attached later in InitialiseEventHandling; the timer runs only
            // once DisplayStatusLabel starts it.
            _statusTimer = new System.Windows.Forms.Timer();
            _statusTimer.Stop();
        }

        /// <summary>
        /// Designer layout. Docked controls are laid out in reverse order of addition, so controls
        /// added later claim their edges first, and panelDisplay, added first with Fill, takes the
        /// remaining space. The control's own KeyDown and MouseMove feed idle tracking.
        /// </summary>
        private void InitializeComponent()
        {
            this.controlContainerItem1 = new DevComponents.DotNetBar.ControlContainerItem();
            this.controlContainerItem3 = new DevComponents.DotNetBar.ControlContainerItem();
            this.panelBottom = new DevComponents.DotNetBar.PanelEx();
            this.serverLabel = new DevComponents.DotNetBar.LabelX();
            this.cursorDateLabel = new DevComponents.DotNetBar.LabelX();
            this.cursorTimeLabel = new DevComponents.DotNetBar.LabelX();
            this.zoomSlider = new DevComponents.DotNetBar.Controls.Slider();
            this.statusLabel = new DevComponents.DotNetBar.LabelX();
            this.progressBar = new DevComponents.DotNetBar.Controls.ProgressBarX();
            this.panelDetail = new DevComponents.DotNetBar.ExpandablePanel();
            this.panelDayDetail = new System.Windows.Forms.Panel();
            this.expandableSplitterDetail = new DevComponents.DotNetBar.ExpandableSplitter();
            this.panelEvents = new System.Windows.Forms.Panel();
            this.expandableSplitterBottom = new DevComponents.DotNetBar.ExpandableSplitter();
            this.panelFilter = new DevComponents.DotNetBar.ExpandablePanel();
            this.expandableSplitterFilter = new DevComponents.DotNetBar.ExpandableSplitter();
            this.panelTop = new DevComponents.DotNetBar.PanelEx();
            this.cmdDetail = new DevComponents.DotNetBar.ButtonX();
            this.labelX2 = new DevComponents.DotNetBar.LabelX();
            this.labelX1 = new DevComponents.DotNetBar.LabelX();
            this.cmdSearch = new DevComponents.DotNetBar.ButtonX();
            this.txtSearch = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.comboDepartment = new System.Windows.Forms.ComboBox();
            this.panelUserArea = new System.Windows.Forms.Panel();
            this.panelLabels = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.expandableSplitterUsers = new DevComponents.DotNetBar.ExpandableSplitter();
            this.timeScroller = new System.Windows.Forms.HScrollBar();
            this.userScroller = new System.Windows.Forms.VScrollBar();
            this.panelDisplay = new System.Windows.Forms.Panel();
            this.panelBottom.SuspendLayout();
            this.panelDetail.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.panelUserArea.SuspendLayout();
            this.SuspendLayout();
            // 
            // controlContainerItem1
            // 
            this.controlContainerItem1.AllowItemResize = false;
            this.controlContainerItem1.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            this.controlContainerItem1.Name = "controlContainerItem1";
            // 
            // controlContainerItem3
            // 
            this.controlContainerItem3.AllowItemResize = false;
            this.controlContainerItem3.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            this.controlContainerItem3.Name = "controlContainerItem3";
            // 
            // panelBottom
            // 
            this.panelBottom.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelBottom.Controls.Add(this.serverLabel);
            this.panelBottom.Controls.Add(this.cursorDateLabel);
            this.panelBottom.Controls.Add(this.cursorTimeLabel);
            this.panelBottom.Controls.Add(this.zoomSlider);
            this.panelBottom.Controls.Add(this.statusLabel);
            this.panelBottom.Controls.Add(this.progressBar);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 76);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(295, 72);
            this.panelBottom.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelBottom.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(80)))), ((int)(((byte)(81)))));
            this.panelBottom.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(83)))), ((int)(((byte)(84)))));
            this.panelBottom.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelBottom.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelBottom.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelBottom.Style.GradientAngle = 90;
            this.panelBottom.StyleMouseDown.Alignment = System.Drawing.StringAlignment.Center;
            this.panelBottom.StyleMouseDown.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBorder;
            this.panelBottom.StyleMouseDown.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedText;
            this.panelBottom.StyleMouseOver.Alignment = System.Drawing.StringAlignment.Center;
            this.panelBottom.StyleMouseOver.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotBorder;
            this.panelBottom.StyleMouseOver.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotText;
            this.panelBottom.TabIndex = 61;
            // 
            // serverLabel
            // 
            this.serverLabel.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right;
            // 
            // 
            // 
            this.serverLabel.BackgroundStyle.Class = "";
            this.serverLabel.BorderType = DevComponents.DotNetBar.eBorderType.Sunken;
            this.serverLabel.Location = new System.Drawing.Point(91, 4);
            this.serverLabel.Name = "serverLabel";
            this.serverLabel.Size = new System.Drawing.Size(92, 93);
            this.serverLabel.TabIndex = 5;
            this.serverLabel.TextAlignment = System.Drawing.StringAlignment.Center;
            // 
            // cursorDateLabel
            // 
            this.cursorDateLabel.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right;
            // 
            // 
            // 
            this.cursorDateLabel.BackgroundStyle.Class = "";
            this.cursorDateLabel.BorderType = DevComponents.DotNetBar.eBorderType.Sunken;
            this.cursorDateLabel.Location = new System.Drawing.Point(94, 4);
            this.cursorDateLabel.Name = "cursorDateLabel";
            this.cursorDateLabel.Size = new System.Drawing.Size(75, 93);
            this.cursorDateLabel.TabIndex = 4;
            this.cursorDateLabel.TextAlignment = System.Drawing.StringAlignment.Center;
            // 
            // cursorTimeLabel
            // 
            this.cursorTimeLabel.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right;
            // 
            // 
            // 
            this.cursorTimeLabel.BackgroundStyle.Class = "";
            this.cursorTimeLabel.BorderType = DevComponents.DotNetBar.eBorderType.Sunken;
            this.cursorTimeLabel.Location = new System.Drawing.Point(95, 4);
            this.cursorTimeLabel.Name = "cursorTimeLabel";
            this.cursorTimeLabel.Size = new System.Drawing.Size(75, 93);
            this.cursorTimeLabel.TabIndex = 3;
            this.cursorTimeLabel.TextAlignment = System.Drawing.StringAlignment.Center;
            // 
            // zoomSlider
            // 
            this.zoomSlider.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right;
            // 
            // 
            // 
            this.zoomSlider.BackgroundStyle.Class = "";
            this.zoomSlider.Location = new System.Drawing.Point(96, 3);
            this.zoomSlider.Name = "zoomSlider";
            this.zoomSlider.Size = new System.Drawing.Size(97, 21);
            this.zoomSlider.TabIndex = 2;
            this.zoomSlider.Value = 0;
            // 
            // statusLabel
            // 
            // 
            // 
            // 
            this.statusLabel.BackgroundStyle.Class = "";
            this.statusLabel.Location = new System.Drawing.Point(99, 5);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(100, 101);
            this.statusLabel.TabIndex = 1;
            // 
            // progressBar
            // 
            // 
            // 
            // 
            this.progressBar.BackgroundStyle.Class = "";
            this.progressBar.Location = new System.Drawing.Point(15, 15);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(102, 51);
            this.progressBar.TabIndex = 0;
            // 
            // panelDetail
            // 
            this.panelDetail.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelDetail.CollapseDirection = DevComponents.DotNetBar.eCollapseDirection.RightToLeft;
            this.panelDetail.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.panelDetail.Controls.Add(this.panelDayDetail);
            this.panelDetail.Controls.Add(this.expandableSplitterDetail);
            this.panelDetail.Controls.Add(this.panelEvents);
            this.panelDetail.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelDetail.ExpandOnTitleClick = true;
            this.panelDetail.Location = new System.Drawing.Point(0, 0);
            this.panelDetail.Name = "panelDetail";
            this.panelDetail.Size = new System.Drawing.Size(295, 100);
            this.panelDetail.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelDetail.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.panelDetail.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.panelDetail.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelDetail.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            this.panelDetail.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.panelDetail.Style.GradientAngle = 90;
            this.panelDetail.StyleMouseDown.Alignment = System.Drawing.StringAlignment.Center;
            this.panelDetail.StyleMouseDown.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.panelDetail.StyleMouseDown.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.panelDetail.StyleMouseDown.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBorder;
            this.panelDetail.StyleMouseDown.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedText;
            this.panelDetail.StyleMouseOver.Alignment = System.Drawing.StringAlignment.Center;
            this.panelDetail.StyleMouseOver.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotBackground;
            this.panelDetail.StyleMouseOver.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotBackground2;
            this.panelDetail.StyleMouseOver.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotBorder;
            this.panelDetail.StyleMouseOver.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotText;
            this.panelDetail.TabIndex = 109;
            this.panelDetail.TitleStyle.Alignment = System.Drawing.StringAlignment.Center;
            this.panelDetail.TitleStyle.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.panelDetail.TitleStyle.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.panelDetail.TitleStyle.Border = DevComponents.DotNetBar.eBorderType.RaisedInner;
            this.panelDetail.TitleStyle.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelDetail.TitleStyle.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelDetail.TitleStyle.GradientAngle = 90;
            this.panelDetail.TitleStyleMouseDown.Alignment = System.Drawing.StringAlignment.Center;
            this.panelDetail.TitleStyleMouseDown.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(111)))), ((int)(((byte)(112)))));
            this.panelDetail.TitleStyleMouseDown.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(111)))), ((int)(((byte)(112)))));
            this.panelDetail.TitleStyleMouseOver.Alignment = System.Drawing.StringAlignment.Center;
            this.panelDetail.TitleStyleMouseOver.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(113)))), ((int)(((byte)(114)))));
            this.panelDetail.TitleStyleMouseOver.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(113)))), ((int)(((byte)(114)))));
            this.panelDetail.TitleText = "Details";
            // 
            // panelDayDetail
            // 
            this.panelDayDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDayDetail.Location = new System.Drawing.Point(115, 0);
            this.panelDayDetail.Name = "panelDayDetail";
            this.panelDayDetail.Size = new System.Drawing.Size(178, 96);
            this.panelDayDetail.TabIndex = 117;
            // 
            // expandableSplitterDetail
            // 
            this.expandableSplitterDetail.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterDetail.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterDetail.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.expandableSplitterDetail.ExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterDetail.ExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterDetail.ExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitterDetail.ExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitterDetail.GripDarkColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitterDetail.GripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitterDetail.GripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(121)))), ((int)(((byte)(122)))));
            this.expandableSplitterDetail.GripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitterDetail.HotBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(123)))), ((int)(((byte)(77)))));
            this.expandableSplitterDetail.HotBackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(114)))), ((int)(((byte)(115)))));
            this.expandableSplitterDetail.HotBackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.expandableSplitterDetail.HotBackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.expandableSplitterDetail.HotExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterDetail.HotExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterDetail.HotExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitterDetail.HotExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitterDetail.HotGripDarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterDetail.HotGripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterDetail.HotGripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(121)))), ((int)(((byte)(122)))));
            this.expandableSplitterDetail.HotGripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitterDetail.Location = new System.Drawing.Point(293, 0);
            this.expandableSplitterDetail.Name = "expandableSplitterDetail";
            this.expandableSplitterDetail.Size = new System.Drawing.Size(3, 96);
            this.expandableSplitterDetail.TabIndex = 41;
            this.expandableSplitterDetail.TabStop = false;
            // 
            // panelEvents
            // 
            this.panelEvents.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelEvents.Location = new System.Drawing.Point(0, 0);
            this.panelEvents.Name = "panelEvents";
            this.panelEvents.Size = new System.Drawing.Size(193, 96);
            this.panelEvents.TabIndex = 1;
            // 
            // expandableSplitterBottom
            // 
            this.expandableSplitterBottom.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterBottom.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterBottom.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.expandableSplitterBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.expandableSplitterBottom.ExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterBottom.ExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterBottom.ExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitterBottom.ExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitterBottom.GripDarkColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitterBottom.GripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitterBottom.GripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(121)))), ((int)(((byte)(122)))));
            this.expandableSplitterBottom.GripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitterBottom.HotBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(123)))), ((int)(((byte)(77)))));
            this.expandableSplitterBottom.HotBackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(114)))), ((int)(((byte)(115)))));
            this.expandableSplitterBottom.HotBackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.expandableSplitterBottom.HotBackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.expandableSplitterBottom.HotExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterBottom.HotExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterBottom.HotExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitterBottom.HotExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitterBottom.HotGripDarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterBottom.HotGripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterBottom.HotGripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(121)))), ((int)(((byte)(122)))));
            this.expandableSplitterBottom.HotGripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitterBottom.Location = new System.Drawing.Point(0, 125);
            this.expandableSplitterBottom.Name = "expandableSplitterBottom";
            this.expandableSplitterBottom.Size = new System.Drawing.Size(295, 3);
            this.expandableSplitterBottom.TabIndex = 126;
            this.expandableSplitterBottom.TabStop = false;
            // 
            // panelFilter
            // 
            this.panelFilter.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelFilter.CollapseDirection = DevComponents.DotNetBar.eCollapseDirection.BottomToTop;
            this.panelFilter.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.panelFilter.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelFilter.ExpandOnTitleClick = true;
            this.panelFilter.Location = new System.Drawing.Point(127, 0);
            this.panelFilter.Name = "panelFilter";
            this.panelFilter.Size = new System.Drawing.Size(128, 125);
            this.panelFilter.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelFilter.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.panelFilter.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.panelFilter.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelFilter.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            this.panelFilter.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.panelFilter.Style.GradientAngle = 90;
            this.panelFilter.StyleMouseDown.Alignment = System.Drawing.StringAlignment.Center;
            this.panelFilter.StyleMouseDown.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.panelFilter.StyleMouseDown.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.panelFilter.StyleMouseDown.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBorder;
            this.panelFilter.StyleMouseDown.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedText;
            this.panelFilter.StyleMouseOver.Alignment = System.Drawing.StringAlignment.Center;
            this.panelFilter.StyleMouseOver.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotBackground;
            this.panelFilter.StyleMouseOver.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotBackground2;
            this.panelFilter.StyleMouseOver.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotBorder;
            this.panelFilter.StyleMouseOver.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotText;
            this.panelFilter.TabIndex = 129;
            this.panelFilter.TitleStyle.Alignment = System.Drawing.StringAlignment.Center;
            this.panelFilter.TitleStyle.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.panelFilter.TitleStyle.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.panelFilter.TitleStyle.Border = DevComponents.DotNetBar.eBorderType.RaisedInner;
            this.panelFilter.TitleStyle.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelFilter.TitleStyle.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelFilter.TitleStyle.GradientAngle = 90;
            this.panelFilter.TitleStyleMouseDown.Alignment = System.Drawing.StringAlignment.Center;
            this.panelFilter.TitleStyleMouseDown.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(111)))), ((int)(((byte)(112)))));
            this.panelFilter.TitleStyleMouseDown.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(111)))), ((int)(((byte)(112)))));
            this.panelFilter.TitleStyleMouseOver.Alignment = System.Drawing.StringAlignment.Center;
            this.panelFilter.TitleStyleMouseOver.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(113)))), ((int)(((byte)(114)))));
            this.panelFilter.TitleStyleMouseOver.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(113)))), ((int)(((byte)(114)))));
            this.panelFilter.TitleText = "Filter";
            // 
            // expandableSplitterFilter
            // 
            this.expandableSplitterFilter.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterFilter.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterFilter.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.expandableSplitterFilter.Dock = System.Windows.Forms.DockStyle.Right;
            this.expandableSplitterFilter.ExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterFilter.ExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterFilter.ExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitterFilter.ExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitterFilter.GripDarkColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitterFilter.GripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitterFilter.GripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(121)))), ((int)(((byte)(122)))));
            this.expandableSplitterFilter.GripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitterFilter.HotBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(123)))), ((int)(((byte)(77)))));
            this.expandableSplitterFilter.HotBackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(114)))), ((int)(((byte)(115)))));
            this.expandableSplitterFilter.HotBackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.expandableSplitterFilter.HotBackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.expandableSplitterFilter.HotExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterFilter.HotExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterFilter.HotExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitterFilter.HotExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitterFilter.HotGripDarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterFilter.HotGripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterFilter.HotGripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(121)))), ((int)(((byte)(122)))));
            this.expandableSplitterFilter.HotGripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitterFilter.Location = new System.Drawing.Point(130, 0);
            this.expandableSplitterFilter.Name = "expandableSplitterFilter";
            this.expandableSplitterFilter.Size = new System.Drawing.Size(3, 125);
            this.expandableSplitterFilter.TabIndex = 131;
            this.expandableSplitterFilter.TabStop = false;
            // 
            // panelTop
            // 
            this.panelTop.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelTop.Controls.Add(this.cmdDetail);
            this.panelTop.Controls.Add(this.labelX2);
            this.panelTop.Controls.Add(this.labelX1);
            this.panelTop.Controls.Add(this.cmdSearch);
            this.panelTop.Controls.Add(this.txtSearch);
            this.panelTop.Controls.Add(this.comboDepartment);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(1501, 128);
            this.panelTop.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelTop.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(80)))), ((int)(((byte)(81)))));
            this.panelTop.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(83)))), ((int)(((byte)(84)))));
            this.panelTop.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelTop.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelTop.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelTop.Style.GradientAngle = 90;
            this.panelTop.StyleMouseDown.Alignment = System.Drawing.StringAlignment.Center;
            this.panelTop.StyleMouseDown.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBorder;
            this.panelTop.StyleMouseDown.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedText;
            this.panelTop.StyleMouseOver.Alignment = System.Drawing.StringAlignment.Center;
            this.panelTop.StyleMouseOver.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotBorder;
            this.panelTop.StyleMouseOver.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotText;
            this.panelTop.TabIndex = 133;
            // 
            // cmdDetail
            // 
            this.cmdDetail.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cmdDetail.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right;
            this.cmdDetail.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.cmdDetail.Location = new System.Drawing.Point(141, 24);
            this.cmdDetail.Name = "cmdDetail";
            this.cmdDetail.Size = new System.Drawing.Size(68, 20);
            this.cmdDetail.TabIndex = 15;
            this.cmdDetail.Tag = "0540";
            this.cmdDetail.Text = "Detail";
            // 
            // labelX2
            // 
            // 
            // 
            // 
            this.labelX2.BackgroundStyle.Class = "";
            this.labelX2.Location = new System.Drawing.Point(100, 20);
            this.labelX2.Name = "labelX2";
            this.labelX2.Size = new System.Drawing.Size(168, 29);
            this.labelX2.TabIndex = 51;
            this.labelX2.Tag = "0820";
            this.labelX2.Text = "&User Name or Card No:";
            // 
            // labelX1
            // 
            // 
            // 
            // 
            this.labelX1.BackgroundStyle.Class = "";
            this.labelX1.Location = new System.Drawing.Point(24, 24);
            this.labelX1.Name = "labelX1";
            this.labelX1.Size = new System.Drawing.Size(66, 29);
            this.labelX1.TabIndex = 16;
            this.labelX1.Tag = "2010";
            this.labelX1.Text = "Department:";
            // 
            // cmdSearch
            // 
            this.cmdSearch.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cmdSearch.Location = new System.Drawing.Point(140, 20);
            this.cmdSearch.Name = "cmdSearch";
            this.cmdSearch.Size = new System.Drawing.Size(68, 20);
            this.cmdSearch.TabIndex = 18;
            this.cmdSearch.Tag = "0811";
            this.cmdSearch.Text = "Search:";
            // 
            // txtSearch
            // 
            this.txtSearch.AcceptsReturn = true;
            // 
            // 
            // 
            this.txtSearch.Border.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.txtSearch.Border.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.txtSearch.Border.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.txtSearch.Border.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.txtSearch.Border.Class = "TextBoxBorder";
            this.txtSearch.Location = new System.Drawing.Point(141, 20);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(142, 14);
            this.txtSearch.TabIndex = 5;
            this.txtSearch.WatermarkText = "All users";
            // 
            // comboDepartment
            // 
            this.comboDepartment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboDepartment.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboDepartment.FormattingEnabled = true;
            this.comboDepartment.Location = new System.Drawing.Point(143, 144);
            this.comboDepartment.Name = "comboDepartment";
            this.comboDepartment.Size = new System.Drawing.Size(145, 21);
            this.comboDepartment.Sorted = true;
            this.comboDepartment.TabIndex = 4;
            // 
            // panelUserArea
            // 
            this.panelUserArea.Controls.Add(this.panelLabels);
            this.panelUserArea.Controls.Add(this.panel2);
            this.panelUserArea.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelUserArea.Location = new System.Drawing.Point(0, 128);
            this.panelUserArea.Name = "panelUserArea";
            this.panelUserArea.Size = new System.Drawing.Size(132, 284);
            this.panelUserArea.TabIndex = 45;
            // 
            // panelLabels
            // 
            this.panelLabels.BackColor = System.Drawing.Color.White;
            this.panelLabels.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLabels.Location = new System.Drawing.Point(0, 0);
            this.panelLabels.Name = "panelLabels";
            this.panelLabels.Size = new System.Drawing.Size(132, 267);
            this.panelLabels.TabIndex = 51;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 267);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(132, 17);
            this.panel2.TabIndex = 51;
            this.panel2.Text = "panel2";
            // 
            // expandableSplitterUsers
            // 
            this.expandableSplitterUsers.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterUsers.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterUsers.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.expandableSplitterUsers.ExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterUsers.ExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterUsers.ExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitterUsers.ExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitterUsers.GripDarkColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitterUsers.GripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitterUsers.GripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(121)))), ((int)(((byte)(122)))));
            this.expandableSplitterUsers.GripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitterUsers.HotBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(123)))), ((int)(((byte)(77)))));
            this.expandableSplitterUsers.HotBackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(114)))), ((int)(((byte)(115)))));
            this.expandableSplitterUsers.HotBackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.expandableSplitterUsers.HotBackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.expandableSplitterUsers.HotExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterUsers.HotExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterUsers.HotExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitterUsers.HotExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitterUsers.HotGripDarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(57)))), ((int)(((byte)(19)))));
            this.expandableSplitterUsers.HotGripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitterUsers.HotGripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(121)))), ((int)(((byte)(122)))));
            this.expandableSplitterUsers.HotGripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitterUsers.Location = new System.Drawing.Point(132, 128);
            this.expandableSplitterUsers.Name = "expandableSplitterUsers";
            this.expandableSplitterUsers.Size = new System.Drawing.Size(3, 284);
            this.expandableSplitterUsers.TabIndex = 149;
            this.expandableSplitterUsers.TabStop = false;
            // 
            // timeScroller
            // 
            this.timeScroller.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.timeScroller.LargeChange = 1;
            this.timeScroller.Location = new System.Drawing.Point(147, 397);
            this.timeScroller.Maximum = 24;
            this.timeScroller.Name = "timeScroller";
            this.timeScroller.Size = new System.Drawing.Size(1354, 17);
            this.timeScroller.TabIndex = 153;
            // 
            // userScroller
            // 
            this.userScroller.Dock = System.Windows.Forms.DockStyle.Right;
            this.userScroller.Location = new System.Drawing.Point(1489, 128);
            this.userScroller.Name = "userScroller";
            this.userScroller.Size = new System.Drawing.Size(17, 267);
            this.userScroller.TabIndex = 92;
            // 
            // panelDisplay
            // 
            this.panelDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDisplay.Location = new System.Drawing.Point(147, 128);
            this.panelDisplay.Name = "panelDisplay";
            this.panelDisplay.Size = new System.Drawing.Size(1354, 267);
            this.panelDisplay.TabIndex = 155;
            // 
            // EventTimelineControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelDisplay);
            this.Controls.Add(this.userScroller);
            this.Controls.Add(this.timeScroller);
            this.Controls.Add(this.expandableSplitterUsers);
            this.Controls.Add(this.panelUserArea);
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.expandableSplitterFilter);
            this.Controls.Add(this.panelFilter);
            this.Controls.Add(this.expandableSplitterBottom);
            this.Controls.Add(this.panelDetail);
            this.Controls.Add(this.panelBottom);
            this.Name = "EventTimelineControl";
            this.Size = new System.Drawing.Size(1501, 156);
            this.KeyDown += new KeyEventHandler(this.EventTimelineControl_KeyDown);
            this.MouseMove += new MouseEventHandler(this.EventTimelineControl_MouseMove);
            this.panelBottom.ResumeLayout(false);
            this.panelDetail.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.panelUserArea.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region events

        /// <summary>
        /// Toggles both panels together. Example: with only the filter panel open, the button shows
        /// checked; a click unchecks it and collapses both. The flag stops the ExpandedChanged
        /// handlers from recomputing Checked while the two panels change one after the other.
        /// </summary>
        private void cmdDetail_Click(object sender, EventArgs e)
        {
            cmdDetail.Refresh();

            _updatingDetailButton = true;

            cmdDetail.Checked = !cmdDetail.Checked;
            panelFilter.Expanded = cmdDetail.Checked;
            panelDetail.Expanded = cmdDetail.Checked;

            _updatingDetailButton = false;
        }

        /// <summary>
        /// The detail button shows checked while either panel it opens is expanded; changes made
        /// by the button itself are left alone.
        /// </summary>
        private void UpdateDetailButtonState()
        {
            if (!_updatingDetailButton)
            {
                // Checked while at least one of the two panels is expanded.
                cmdDetail.Checked = panelFilter.Expanded || panelDetail.Expanded;
            }
        }

        /// <summary>Sets up the environment</summary>
        private void EventTimelineControl_Load(object sender, EventArgs e)
        {
            // Restores the saved panel sizes, shows the server name, then turns login config
            // writes back on.
            ApplyLayout();

            // get the name of the server for display
            DataAccess da = new DataAccess();

            serverLabel.Text = da.GetServerName();

            // start off the Idle timer
            _loginConfig.AllowWrite(true);
        }

        private void EventTimelineControl_Disposed(object sender, EventArgs e)
        {
            _dataDocument.Dispose();
        }

        /// <summary>
        /// Negative values are ignored; 0 hides the bar; 1 to 100 show it with that value; above
        /// 100 the bar stays visible with its previous value.
        /// </summary>
        private void SetProgressValue( int value )
        {
            if (value >= 0)
            {
                progressBar.Visible = value > 0;
                if (value <= 100)
                {
                    progressBar.Value = value;
                }
                // else do not change it, as during refreshes we attempt to show more then actual data, so when we reach 100%, remain here
            }
        }

        /// <summary>
        /// Is the canvas displaying the accessElements
        /// </summary>
        /// <returns>CanTrue if drawing the access elements</returns>
        private bool AccessDataIsDisplayed
        {
            get
            {
                // Access data counts as displayed when the detail panel is expanded or the view is
                // in User or Day draw mode. This decides which progress the status bar reports and
                // whether access-load messages appear.
                return ( panelDetail.Expanded ||
                         _viewControl.CurrentDrawMode == DrawMode.User ||
                         _viewControl.CurrentDrawMode == DrawMode.Day );
            }
        }

        #region Sliders & Scroller values & Labels

        /// <summary>
        /// Sets up the maximums for the scoller widgets and the display.
        /// </summary>
        private void InitialiseSlidersAndScrollers()
        {
            // zoomslider
            zoomSlider.Minimum = 1; // small size for incrent/decrement
            zoomSlider.Maximum = 100; // large size for incrernet/decrement

            // userslider
            userScroller.Minimum = 0; // small size for incrent/decrement
            // LargeChange is 12. Maximum follows from the canvas height minus one, or is 0 while
            // the canvas has no height; a 267-pixel canvas gives 266.
            userScroller.LargeChange = 12; // large size for incrernet/decrement
            // set the reasonable value for the minumum size

            userScroller.Maximum = ( _displayControl.Height > 0 ? _displayControl.Height : 1 ) - 1;

            userScroller.SmallChange = 1;

            // timeslider
            timeScroller.Minimum = 1; // small size for incrent/decrement
            // The time scroller spans 1 to 24; InitialiseDateRange places its value within Maximum
            // - LargeChange of this span.
            timeScroller.Maximum = 24; // large size for incrernet/decrement

            // modifies the DisplayControl size and DisplayLabelControl size
            _viewControl.InitialiseToDefaultState(_displayControl.Width); // set default to stop issue on start up
        }

        #endregion

        /// <summary>Keeps the detail panel height within bounds</summary>
        private void panelDetail_SizeChanged(object sender, EventArgs e)
        {
            if ( panelDetail.Expanded )
            {
                // Caps the expanded detail panel at 13% of the control's height, with a 6-pixel
                // floor; a collapsed panel is left alone. If the assignment changes Height,
                // SizeChanged fires again, and the second pass finds the value already in range.
                panelDetail.Height = BoundCheckSize( panelDetail.Height, this.Height, 13, 6 );
            }
        }

        private void panelFilter_SizeChanged( object sender, EventArgs e )
        {
            if ( panelFilter.Expanded )
            {
                panelFilter.Width = BoundCheckSize( panelFilter.Width, this.Width, 13, 6 );
            }
        }

        /// <summary>
        /// The event list has no expanded state, so it is bounded against the control's width on
        /// every resize.
        /// </summary>
        private void panelEvents_SizeChanged( object sender, EventArgs e )
        {
            panelEvents.Width = BoundCheckSize( panelEvents.Width, this.Width, 13, 6 );
        }

        private void panelUserArea_SizeChanged( object sender, EventArgs e )
        {
            panelUserArea.Width = BoundCheckSize(panelUserArea.Width, this.Width, 13, 6);
        }

        private void panelFilter_ExpandedChanged(object sender, ExpandedChangeEventArgs e)
        {
            //disable the splitter when the panel is closed
            this.expandableSplitterFilter.Enabled = panelFilter.Expanded;
            
            // Keeps the detail button in step when a panel is opened or closed directly, for
            // example by clicking its title.
            UpdateDetailButtonState();
        }

        private void panelDetail_ExpandedChanged(object sender, ExpandedChangeEventArgs e)
        {
            //disable the splitter when the panel is closed
            this.expandableSplitterBottom.Enabled = panelDetail.Expanded;

            UpdateDetailButtonState();
        }

        /// <summary>Applies layout changes of the controls based upon values in configuration</summary>
        private void ApplyLayout()
        {
            // These assignments raise the SizeChanged handlers, which clamp only panels expanded
            // at that moment. The detail height is set before its Expanded state, and the filter
            // width after.
            panelDetail.Height = LoginConfig.PanelDetailHeight;
            panelDetail.Expanded = LoginConfig.PanelDetailExpanded;

            panelFilter.Expanded = LoginConfig.PanelFilterExpanded;
            panelFilter.Width = LoginConfig.PanelFilterWidth;

            panelUserArea.Width = LoginConfig.PanelUserWidth;
            panelEvents.Width = LoginConfig.PanelEventsWidth;
        }

        /// <summary>Bounds checking for sizing of controls such that they are not off the screen</summary>
        private int BoundCheckSize( int value, int max, int maxPercent, int minPixels )
        {
            // The upper bound is maxPercent of max under integer division, and the lower bound is
            // minPixels. Example: max 1000 at 13% caps at 130, so 500 returns 130 and 3 returns 6.
            // When the cap is not above minPixels, as with max 40 (cap 5), or max is zero or less,
            // value is returned unchanged.
            int actualMaxPixels = max * maxPercent / 100;
            if ( minPixels < actualMaxPixels )
            {
                if ( max > 0 )
                {
                    if ( value < minPixels )
                    {
                        value = minPixels;
                    }
                    if ( value > actualMaxPixels )
                    {
                        value = actualMaxPixels;
                    }
                }
            }
            return value;
        }

        private void EventTimelineControl_KeyDown( object sender, KeyEventArgs e )
        {
            SetUserLastActive();
        }

        private void EventTimelineControl_MouseMove( object sender, MouseEventArgs e )
        {
            SetUserLastActive();
        }
        #endregion

        #region Disposing

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            // Disposes designer components when called with disposing true; the data document is
            // released separately by the Disposed handler.
            if ( disposing )
            {
                if ( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion
        
        /// <summary>
        /// Designer-created controls, assigned in InitializeComponent; the DotNetBar panels and
        /// splitters provide the collapsible detail and filter areas.
        /// </summary>
        private ControlContainerItem controlContainerItem1;

        private ControlContainerItem controlContainerItem3;

        private ExpandablePanel panelFilter;

        private ExpandableSplitter expandableSplitterBottom;

        private ExpandablePanel panelDetail;

        private System.Windows.Forms.Panel panelDayDetail;

        private ExpandableSplitter expandableSplitterDetail;

        private System.Windows.Forms.Panel panelEvents;

        private PanelEx panelBottom;

        private System.Windows.Forms.VScrollBar userScroller;

        private System.Windows.Forms.HScrollBar timeScroller;

        private ExpandableSplitter expandableSplitterUsers;

        private System.Windows.Forms.Panel panelUserArea;

        private System.Windows.Forms.Panel panelLabels;

        private System.Windows.Forms.Panel panel2;

        private PanelEx panelTop;

        private LabelX labelX2;

        private LabelX labelX1;

        private ButtonX cmdSearch;

        private DevComponents.DotNetBar.Controls.TextBoxX txtSearch;

        private System.Windows.Forms.ComboBox comboDepartment;

        private ExpandableSplitter expandableSplitterFilter;

        private DevComponents.DotNetBar.Controls.ProgressBarX progressBar;

        private LabelX cursorDateLabel;

        private LabelX cursorTimeLabel;

        private DevComponents.DotNetBar.Controls.Slider zoomSlider;

        private LabelX statusLabel;

        private System.Windows.Forms.Panel panelDisplay;

        private DevComponents.DotNetBar.ButtonX cmdDetail;
        
        private LabelX serverLabel;

        private System.ComponentModel.IContainer components;
    }
}
