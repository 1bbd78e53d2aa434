using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using log4net;

namespace Zalleren.Net2.Timeline.Control
{
    public partial class DayEventListControl : UserControl
    {
        #region Local Variables

        /// <summary>
        /// Logger for this class
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The day of data currently displayed in the list
        /// </summary>
        private UserDay _displayedDay;

        /// <summary>
        /// Interal Copy of the data that is currently displayed, use to identify when a redraw is required.
        /// </summary>
        private readonly SelectData _displayedSelectData;

        /// <summary>
        /// When True the mouse click handler will report the selected items.
        /// </summary>
        private bool _enableSelectionReporting;
        #endregion

        /// <summary>
        /// Action to report that the data as changed to the option selected in the user controls
        /// </summary>
        public event EventHandler ActiveDayRefreshEvent;

        /// <summary>
        /// Reports mouse moves over the control
        /// </summary>
        public event EventHandler MouseMoveEvent;

        #region Constructors and Destructors

        public DayEventListControl()
        {
            try
            {
                InitializeComponent();

                lvDataDisplay.ItemSelectionChanged += lvDataDisplay_ItemSelectionChanged;

                _enableSelectionReporting = false;

                _displayedDay = null;
                // Created once and only its fields change later, so it holds what is currently
                // drawn across all days.
                _displayedSelectData = new SelectData();
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        #endregion

        #region Boiler Plate Code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

        private ColumnHeader AddColumn(string columnName)
        {
            return lvDataDisplay.Columns.Add(columnName);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.lvDataDisplay = new Zalleren.Net2.Timeline.Control.ListViewShowSelection();

            this.panel1.SuspendLayout();
            this.SuspendLayout();

            this.panel1.Controls.Add(this.lvDataDisplay);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(365, 254);
            this.panel1.TabIndex = 3;

            // 
            // lvDataDisplay
            // 
            this.lvDataDisplay.Border.Class = "ListViewBorder";
            this.lvDataDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvDataDisplay.FullRowSelect = true;
            this.lvDataDisplay.Location = new System.Drawing.Point(0, 0);
            this.lvDataDisplay.Name = "lvDataDisplay";
            this.lvDataDisplay.Size = new System.Drawing.Size(365, 254);
            this.lvDataDisplay.TabIndex = 0;
            this.lvDataDisplay.UseCompatibleStateImageBehavior = false;
            this.lvDataDisplay.View = System.Windows.Forms.View.Details;
            // 
            // DayEventListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "DayEventListControl";
            this.Size = new System.Drawing.Size(365, 254);
            this.MouseMove += DayEventListControl_MouseMove;
            
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private Panel panel1;
        private ListViewShowSelection lvDataDisplay;
        private IContainer components;

        #endregion

        /// <summary>
        /// Based on displayed information, make the control display the content for the active day.
        /// </summary>
        /// <param name="activeDay"></param>
        public void SetActiveDay(UserDay activeDay)
        {
            // A full rebuild is needed only for a different day object or a changed display type;
            // a change of keys alone just reselects.
            if ((null != activeDay) &&
                (!ReferenceEquals(activeDay, _displayedDay) ||
                (activeDay.SelectData.DisplayDataType != _displayedSelectData.DisplayDataType)))
            {
                //refresh the display
                RebuildList(activeDay);
            }

            // Runs after a possible rebuild, which emptied the stored keys, so a rebuilt list gets
            // its selection back whenever the day holds keys.
            if ((null != activeDay) &&
                (activeDay.SelectData.SelectKeys != _displayedSelectData.SelectKeys))
            {
                ReselectList(activeDay);
            }
        }

        /// <summary>
        /// Rebuild the display items and clear the selected items.
        /// </summary>
        /// <param name="activeDay"></param>
        private void RebuildList(UserDay activeDay)
        {
            lvDataDisplay.Columns.Clear();
            var listData = activeDay.GetListData();

            if (listData.Length > 0)
            {
                //create the columns that are needed
                var listNames = listData[0].GetListNames();
                foreach (var columnHeader in listNames.Select(AddColumn))
                {
                    // Splits the width, less 20 pixels, evenly across the columns, e.g. a width of
                    // 365 with 3 columns gives (365 - 20) / 3 = 115 pixels each.
                    columnHeader.Width = (Width - 20) / listNames.Length;
                }

                // Items are cleared only when there are rows, so an empty day removes the columns
                // but leaves the old items in place.
                lvDataDisplay.Items.Clear();
                foreach (var displayObjectData in listData)
                {
                    var listValues = displayObjectData.GetListValues();

                    // The first value is the key used in the selection string, the second is the
                    // first column text, and the rest become sub-items, so every row needs at
                    // least two values.
                    var tag = listValues[0];
                    var item = lvDataDisplay.Items.Add(tag, listValues[1], null);
                    item.Tag = tag;

                    for (var index = 2; index < listValues.Length; index++)
                    {
                        var subItem = new ListViewItem.ListViewSubItem {Text = listValues[index]};
                        item.SubItems.Add(subItem);
                    }
                }
            }

            _displayedDay = activeDay;

            // Rebuilding drops every item, so the stored keys are emptied to show that nothing is
            // highlighted; any non-empty key set then differs and SetActiveDay reselects.
            _displayedSelectData.SelectKeys = string.Empty;
            _displayedSelectData.DisplayDataType = activeDay.SelectData.DisplayDataType;
        }

        /// <summary>
        /// Cycles through the control and highlights the specified items.
        /// </summary>
        /// <param name="activeDay"></param>
        private void ReselectList(UserDay activeDay)
        {
            // Reporting is off while the selection is set from code, so the ItemSelectionChanged
            // events raised here are not echoed back as user changes.
            _enableSelectionReporting = false;
            lvDataDisplay.SelectedItems.Clear();

            // Selection keys are each item's tag wrapped as "<tag>" and concatenated, so the
            // wrapping stops one tag matching inside another, e.g. "<12>" does not match tag "1".
            var itemsWithTags =
                from ListViewItem item in lvDataDisplay.Items
                where (activeDay.SelectData.SelectKeys.Contains("<" + item.Tag + ">"))
                select item;

            foreach (var listViewItem in itemsWithTags)
            {
                listViewItem.Selected = true;
                listViewItem.EnsureVisible();
            }

            _displayedSelectData.SelectKeys = activeDay.SelectData.SelectKeys;
            // Reporting stays off from construction until the first reselect, so user clicks
            // before then are not reported.
            _enableSelectionReporting = true;
        }

        /// <summary>
        /// Redirect Events form the ListView
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void lvDataDisplay_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            try
            {
                if (!_enableSelectionReporting)
                    return;

                var stringBuilder = new StringBuilder();
                if (_displayedDay == null)
                    return;

                //collect the keys of the selected items
                foreach (ListViewItem springboardListViewItem in lvDataDisplay.Items)
                {
                    if (springboardListViewItem.Selected)
                    {
                        stringBuilder.Append("<");
                        stringBuilder.Append(springboardListViewItem.Tag);
                        stringBuilder.Append(">");
                    }
                    else
                    {
                        springboardListViewItem.BackColor = Color.White;
                    }
                }

                //report that the active data has been changed
                _displayedDay.SelectData.SelectKeys = stringBuilder.ToString();
                if (ActiveDayRefreshEvent != null)
                {
                    ActiveDayRefreshEvent(_displayedDay, new EventArgs());
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
            }
        }

        private void DayEventListControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Raised without a null check, so a move with no subscriber throws.
            MouseMoveEvent(sender, e);
        }
    }

}
