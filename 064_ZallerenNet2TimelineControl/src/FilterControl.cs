/*
 * A colour and visibility panel for a timeline, built from two list views that share one image
 * list of solid colour swatches. The checkbox list holds the non-obsolete time categories, and
 * ticking or unticking an item adds or removes its CategoryId in LoginConfig.VisibleCategories.
 * The second list holds five fixed display colours read from SystemConfig. The change-colour
 * button writes one picked ARGB value into every selected item of both lists, rebuilds the
 * swatches and raises RefreshDisplay so a host can redraw. Key presses and mouse moves on the
 * control are forwarded through its own events.
 */
using DevComponents.DotNetBar;
using Zalleren.Net2.Common;
using Zalleren.Net2.Language;
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;
using System.Reflection;

namespace Zalleren.Net2.Timeline.Control
{
    public class FilterControl : UserControl
    {
        /// <summary>
        /// Raised after a category's visibility is toggled and after a colour is applied, always
        /// with this control as sender and empty EventArgs.
        /// </summary>
        public event EventHandler RefreshDisplay;
        /// <summary>
        /// Forwards the control's own MouseMove with the original sender and MouseEventArgs, typed
        /// here as a plain EventHandler.
        /// </summary>
        public event EventHandler MouseMoveEvent;
        public event EventHandler KeyPressEvent;

        private const string IMAGE_KEY = "ImageKey";
        /// <summary>
        /// Names of the fixed entries in the other-colours list; LoadOtherList and
        /// cmdChangeColour_Click use the same texts as literals, so an entry's text is what maps it
        /// to its SystemConfig field and must match in both places.
        /// </summary>
        private const string MONTH_A_COLOUR = "Month A Colour";
        private const string MONTH_B_COLOUR = "Month B Colour";
        private const string WEEKEND_COLOUR = "Weekend Colour";
        private const string HOLIDAY_BAR_COLOUR = "Holiday Bar";
        private const string BRADFORD_BAR_COLOUR = "Bradford Bar";

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Panel panelBottom;
        private ListViewShowSelection lvOtherColours;
        private System.Windows.Forms.Panel panelButton;
        private DevComponents.DotNetBar.ButtonX cmdChangeColour;
        private DevComponents.DotNetBar.ExpandableSplitter listViewSplitter;
        private ListViewShowSelection lvCategoryColours;

        /// <summary>
        /// Handlers are attached only after InitializeComponent, because the list views and button
        /// fields are null until it runs.
        /// </summary>
        public FilterControl()
        {
            try
            {
                InitializeComponent();
                lvOtherColours.Click += new EventHandler(lvColours_Click);
                Load += new EventHandler(FilterControl_Load);
                lvCategoryColours.ItemChecked += new ItemCheckedEventHandler(lvCategoryColours_ItemChecked);
                Language.LoadStringsFromTag(this);
                this.SizeChanged += new EventHandler(FilterControl_SizeChanged);
                cmdChangeColour.Click += new EventHandler(cmdChangeColour_Click);
                lvCategoryColours.Click += new EventHandler(lvColours_Click);
            }
            catch (Exception ex)
            {
                // A failure here is logged and swallowed, so the control can still be shown with
                // only some handlers attached.
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Runs on the control's Load event: categories are loaded first and swatches built, and
        /// the bottom panel then shrinks to the button panel's height.
        /// </summary>
        private void FilterControl_Load(object sender, EventArgs e)
        {
            try
            {
                // With the other-colours list and the splitter hidden, making panelBottom as tall
                // as panelButton (30 in the designer) leaves only the button strip visible below
                // the category list.
                lvOtherColours.Visible = false;
                LoadCategoryList();
                lvOtherColours.Refresh();
                listViewSplitter.Visible = false;
                UpdateImageList();
                panelBottom.Height = panelButton.Height;
                LoadOtherList();
                lvCategoryColours.Refresh();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private void FilterControl_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the single column 20 pixels narrower than its list, for example a 159-wide
            // list gets a 139-wide column; the count check skips lists whose column is not yet
            // created.
            if (lvCategoryColours.Columns.Count > 0)
            {
                lvCategoryColours.Columns[0].Width = lvCategoryColours.Width - 20;
            }
            if (lvOtherColours.Columns.Count > 0)
            {
                lvOtherColours.Columns[0].Width = lvOtherColours.Width - 20;
            }
        }

        private void lvColours_Click(object sender, EventArgs e)
        {
            // The button is enabled when either list has at least one selected item.
            cmdChangeColour.Enabled = lvCategoryColours.SelectedIndices.Count > 0 || lvOtherColours.SelectedIndices.Count > 0;
        }

        /// <summary>
        /// Each item's Tag is expected to be a TimeCategory, as set by LoadCategoryList.
        /// </summary>
        private void lvCategoryColours_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            ListViewItem item = e.Item;
            if (item != null)
            {
                TimeCategory timeCategory = item.Tag as TimeCategory;
                if (item.Checked)
                {
                    // The Contains check keeps VisibleCategories free of duplicate IDs, and
                    // removal is only attempted for an ID that is present.
                    if (!EventTimelineControl.LoginConfig.VisibleCategories.Contains(timeCategory.CategoryId))
                    {
                        EventTimelineControl.LoginConfig.VisibleCategories.Add(timeCategory.CategoryId);
                    }
                }
                else if (EventTimelineControl.LoginConfig.VisibleCategories.Contains(timeCategory.CategoryId))
                {
                    EventTimelineControl.LoginConfig.VisibleCategories.Remove(timeCategory.CategoryId);
                }
                RaiseRefreshDisplay();
            }
        }

        /// <summary>
        /// A new ColorDialog is shown on each click; if the user cancels, nothing changes and no
        /// event is raised.
        /// </summary>
        private void cmdChangeColour_Click(object sender, EventArgs e)
        {
            try
            {
                ColorDialog colorDialog = new ColorDialog();
                if (colorDialog.ShowDialog() == DialogResult.OK)
                {
                    Color color = colorDialog.Color;
                    // The colour is stored as a single ARGB integer, alpha included, the same form
                    // GetImage reads back.
                    int colourArgb = color.ToArgb();
                    // Every selected category item is read through its TimeCategory Tag, and the
                    // new colour is written straight onto that object.
                    foreach (TimeCategory item in lvCategoryColours.SelectedItems.Cast<ListViewItem>().Select((ListViewItem listViewItem) => listViewItem.Tag as TimeCategory))
                    {
                        item.ColorARGB = colourArgb;
                    }
                    foreach (ListViewItem selectedItem in lvOtherColours.SelectedItems)
                    {
                        // The item text picks which SystemConfig colour field is written; text
                        // matching none of the five names only has its Tag updated.
                        string text = selectedItem.Text;
                        if (!(text == "Month A Colour"))
                        {
                            if (!(text == "Month B Colour"))
                            {
                                if (!(text == "Weekend Colour"))
                                {
                                    if (!(text == "Holiday Bar"))
                                    {
                                        if (text == "Bradford Bar")
                                        {
                                            EventTimelineControl.SystemConfig.BradfordBarColour = colourArgb;
                                        }
                                    }
                                    else
                                    {
                                        EventTimelineControl.SystemConfig.HolidayBarColour = colourArgb;
                                    }
                                }
                                else
                                {
                                    EventTimelineControl.SystemConfig.WeekendColour = colourArgb;
                                }
                            }
                            else
                            {
                                EventTimelineControl.SystemConfig.MonthBColour = colourArgb;
                            }
                        }
                        else
                        {
                            EventTimelineControl.SystemConfig.MonthAColour = colourArgb;
                        }
                        // The Tag is updated as well because UpdateImageList draws the swatches of
                        // the other-colours list from Tag, not from SystemConfig.
                        selectedItem.Tag = colourArgb;
                    }
                    // Swatches are rebuilt before both lists repaint and before the host is told
                    // to redraw, so each sees the new colour.
                    UpdateImageList();
                    lvCategoryColours.Refresh();
                    lvOtherColours.Refresh();
                    RaiseRefreshDisplay();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private void RaiseRefreshDisplay()
        {
            // The null check skips raising when nothing has subscribed.
            if (this.RefreshDisplay != null)
            {
                this.RefreshDisplay(this, new EventArgs());
            }
        }

        /// <summary>
        /// Clears the shared image list and re-adds one swatch per item in both lists, keyed by
        /// "ImageKey" plus the category ID (ID 7 gives "ImageKey7") or plus the item text
        /// ("ImageKeyHoliday Bar").
        /// </summary>
        private void UpdateImageList()
        {
            Image image = default(Image);
            imageList.Images.Clear();
            foreach (ListViewItem categoryItem in lvCategoryColours.Items)
            {
                TimeCategory timeCategory = categoryItem.Tag as TimeCategory;
                Image categoryImage = GetImage(timeCategory.ColorARGB);
                imageList.Images.Add("ImageKey" + timeCategory.CategoryId.ToString(), categoryImage);
                categoryItem.ImageKey = "ImageKey" + timeCategory.CategoryId.ToString();
            }
            foreach (ListViewItem otherItem in lvOtherColours.Items)
            {
                // The unboxing cast requires every other-colours item to carry an int Tag, or an
                // InvalidCastException is thrown.
                image = GetImage((int)otherItem.Tag);
                imageList.Images.Add("ImageKey" + otherItem.Text, image);
                otherItem.ImageKey = "ImageKey" + otherItem.Text;
            }
        }

        /// <summary>
        /// Forces exactly one column, then appends the five fixed entries, each tagged with its
        /// current ARGB value from SystemConfig; a second call would append them again.
        /// </summary>
        private void LoadOtherList()
        {
            ListViewItem[] items = default(ListViewItem[]);
            if (lvOtherColours.Columns.Count != 1)
            {
                lvOtherColours.Columns.Clear();
                lvOtherColours.Columns.Add("");
            }
            lvOtherColours.SmallImageList = imageList;
            items = new ListViewItem[5]
            {
                new ListViewItem
                {
                    Text = "Month A Colour",
                    Tag = EventTimelineControl.SystemConfig.MonthAColour
                },
                new ListViewItem
                {
                    Text = "Month B Colour",
                    Tag = EventTimelineControl.SystemConfig.MonthBColour
                },
                new ListViewItem
                {
                    Text = "Weekend Colour",
                    Tag = EventTimelineControl.SystemConfig.WeekendColour
                },
                new ListViewItem
                {
                    Text = "Bradford Bar",
                    Tag = EventTimelineControl.SystemConfig.BradfordBarColour
                },
                new ListViewItem
                {
                    Text = "Holiday Bar",
                    Tag = EventTimelineControl.SystemConfig.HolidayBarColour
                }
            };
            lvOtherColours.Columns[0].Text = "{L:ListViewOther}";
            lvOtherColours.Items.AddRange(items);
        }

        /// <summary>
        /// Reads the category table through DataAccess and passes it to
        /// SystemConfig.ResolveCategories before TimeCategoryList is read, then adds one checkbox
        /// item per category not marked Obsolete.
        /// </summary>
        private void LoadCategoryList()
        {
            DataAccess dataAccess = new DataAccess();
            if (lvCategoryColours.Columns.Count != 1)
            {
                lvCategoryColours.Columns.Clear();
                lvCategoryColours.Columns.Add("");
            }
            lvCategoryColours.SmallImageList = imageList;
            DataTable categories = dataAccess.GetCategories();
            EventTimelineControl.SystemConfig.ResolveCategories(categories);
            foreach (ListViewItem item in from tc in EventTimelineControl.SystemConfig.TimeCategoryList
                                          where !tc.Obsolete
                                          select new ListViewItem
                                          {
                                              // An item starts ticked when its CategoryId is
                                              // already in the login's visible set.
                                              Checked = EventTimelineControl.LoginConfig.VisibleCategories.Contains(tc.CategoryId),
                                              Text = tc.Name,
                                              Tag = tc
                                          })
            {
                lvCategoryColours.Items.Add(item);
            }
            // Clearing the selection and disabling the button leave the button state matching an
            // empty selection.
            lvCategoryColours.SelectedItems.Clear();
            cmdChangeColour.Enabled = false;
        }

        /// <summary>
        /// Returns a 157 by 157 bitmap filled with a single colour, the same size as the image
        /// list's ImageSize.
        /// </summary>
        private Image GetImage(int colourARGB)
        {
            Bitmap bitmap = new Bitmap(157, 157);
            Graphics.FromImage(bitmap).FillRectangle(new SolidBrush(Color.FromArgb(colourARGB)), new Rectangle(0, 0, 157, 157));
            return bitmap;
        }

        private void FilterControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            this.KeyPressEvent?.Invoke(sender, e);
        }

        private void FilterControl_MouseMove(object sender, MouseEventArgs e)
        {
            this.MouseMoveEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// components holds the image list, so disposing it also frees the swatch bitmaps the image
        /// list holds.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up the layout: the category list fills the space left above a bottom-docked
        /// splitter and a bottom panel that holds the other-colours list and the button strip.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.panelBottom = new System.Windows.Forms.Panel();
            this.panelButton = new System.Windows.Forms.Panel();
            this.cmdChangeColour = new DevComponents.DotNetBar.ButtonX();
            this.listViewSplitter = new DevComponents.DotNetBar.ExpandableSplitter();
            this.lvCategoryColours = new ListViewShowSelection();
            this.lvOtherColours = new ListViewShowSelection();
            this.panelBottom.SuspendLayout();
            this.panelButton.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new System.Drawing.Size(157, 157);
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.lvOtherColours);
            this.panelBottom.Controls.Add(this.panelButton);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 169);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(159, 192);
            this.panelBottom.TabIndex = 161;
            // 
            // panelButton
            // 
            this.panelButton.BackColor = System.Drawing.Color.White;
            this.panelButton.Controls.Add(this.cmdChangeColour);
            this.panelButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButton.Location = new System.Drawing.Point(0, 162);
            this.panelButton.Name = "panelButton";
            this.panelButton.Size = new System.Drawing.Size(159, 30);
            this.panelButton.TabIndex = 163;
            // 
            // cmdChangeColour
            // 
            this.cmdChangeColour.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cmdChangeColour.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdChangeColour.Location = new System.Drawing.Point(81, 4);
            this.cmdChangeColour.Name = "cmdChangeColour";
            this.cmdChangeColour.Size = new System.Drawing.Size(75, 23);
            this.cmdChangeColour.TabIndex = 93;
            this.cmdChangeColour.Tag = "";
            this.cmdChangeColour.Text = "";
            // 
            // listViewSplitter
            // 
            this.listViewSplitter.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(130)))), ((int)(((byte)(205)))));
            this.listViewSplitter.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.listViewSplitter.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.listViewSplitter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.listViewSplitter.ExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(130)))), ((int)(((byte)(205)))));
            this.listViewSplitter.ExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.listViewSplitter.ExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.listViewSplitter.ExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.listViewSplitter.GripDarkColor = System.Drawing.SystemColors.ControlText;
            this.listViewSplitter.GripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.listViewSplitter.GripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(119)))), ((int)(((byte)(120)))));
            this.listViewSplitter.GripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.None;
            this.listViewSplitter.HotBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(121)))), ((int)(((byte)(75)))));
            this.listViewSplitter.HotBackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(122)))), ((int)(((byte)(123)))));
            this.listViewSplitter.HotBackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.listViewSplitter.HotBackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.listViewSplitter.HotExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(130)))), ((int)(((byte)(205)))));
            this.listViewSplitter.HotExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.listViewSplitter.HotExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.listViewSplitter.HotExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.listViewSplitter.HotGripDarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(130)))), ((int)(((byte)(205)))));
            this.listViewSplitter.HotGripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.listViewSplitter.HotGripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(118)))), ((int)(((byte)(119)))), ((int)(((byte)(120)))));
            this.listViewSplitter.HotGripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.None;
            this.listViewSplitter.Location = new System.Drawing.Point(0, 166);
            this.listViewSplitter.Name = "listViewSplitter";
            this.listViewSplitter.Size = new System.Drawing.Size(159, 3);
            this.listViewSplitter.TabIndex = 132;
            this.listViewSplitter.TabStop = false;
            // 
            // lvCategoryColours
            // 
            this.lvCategoryColours.Border.Class = "ListViewBorder";
            this.lvCategoryColours.CheckBoxes = true;
            this.lvCategoryColours.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvCategoryColours.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvCategoryColours.Location = new System.Drawing.Point(0, 0);
            this.lvCategoryColours.Name = "lvCategoryColours";
            this.lvCategoryColours.Size = new System.Drawing.Size(159, 166);
            this.lvCategoryColours.TabIndex = 167;
            this.lvCategoryColours.UseCompatibleStateImageBehavior = false;
            this.lvCategoryColours.View = System.Windows.Forms.View.Details;
            // 
            // lvOtherColours
            // 
            this.lvOtherColours.Border.Class = "ListViewBorder";
            this.lvOtherColours.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvOtherColours.Location = new System.Drawing.Point(0, 0);
            this.lvOtherColours.Name = "lvOtherColours";
            this.lvOtherColours.Size = new System.Drawing.Size(159, 162);
            this.lvOtherColours.TabIndex = 168;
            this.lvOtherColours.UseCompatibleStateImageBehavior = false;
            this.lvOtherColours.View = System.Windows.Forms.View.Details;
            // 
            // FilterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvCategoryColours);
            this.Controls.Add(this.listViewSplitter);
            this.Controls.Add(this.panelBottom);
            this.Name = "FilterControl";
            this.Size = new System.Drawing.Size(159, 181);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FilterControl_KeyPress);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FilterControl_MouseMove);
            this.panelBottom.ResumeLayout(false);
            this.panelButton.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
