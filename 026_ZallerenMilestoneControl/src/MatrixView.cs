/*
 * Lays out item controls in a grid of slots on a WinForms control, fills empty slots with reusable
 * placeholder picture boxes, and can show one item across the whole area. ChangeView turns
 * GridSize and HotspotViewStyles into a list of slot rectangles and a new VisibleItems array of
 * the same length. Redraw then places each slot's control, or the maximized one, and detaches
 * child controls that are no longer needed. Items holds every added item and routes its click,
 * image and connect events back here, while VisibleItems decides which items occupy which slot.
 * ImageViewerControler keeps the shared playback time, credentials and header flags and pushes
 * them, or recorder, speed and seek commands, to the video items.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace Zalleren.MilestoneControl
{
    /// <summary>
    /// Grid host control: index i in _views and index i in VisibleItems refer to the same slot,
    /// because ChangeView always rebuilds both together.
    /// </summary>
    internal class MatrixView : UserControl
    {
        /// <summary>
        /// Shared logger, written to by the connect-response handler in ImageViewerControler.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Exposed through LiveStream; the connect handler reads the separate flag in
        /// ImageViewerControler, not this one.
        /// </summary>
        private bool _liveStream;
        /// <summary>
        /// Cells per side; ChangeView derives the slot layout from this value and from
        /// _hotspotViewStyles.
        /// </summary>
        private int _gridSize = 3;
        /// <summary>
        /// Pool of placeholder PictureBoxes reused across redraws; the nth empty slot, in slot
        /// order, gets the nth entry, and entries are only ever added to the pool.
        /// </summary>
        private ArrayList _logoImages = new ArrayList();
        /// <summary>
        /// Number of placeholders used in the current redraw pass; reset to zero before each pass
        /// so pool entries from this index on can be detached afterwards.
        /// </summary>
        private int _logoImageListCounter;
        /// <summary>
        /// While false, Redraw does nothing, so batched changes such as AutoSizeGrid avoid
        /// repainting after every step.
        /// </summary>
        private bool _isRefreshing = true;
        /// <summary>
        /// Weak reference so that holding the maximized item here does not keep it alive; a
        /// collected target counts as not maximized.
        /// </summary>
        private WeakReference _maximizedItem;
        /// <summary>
        /// Checked by the double-click handler before it toggles maximize on an item.
        /// </summary>
        private bool _maximizeOnDoubleClick = true;
        /// <summary>
        /// Slot rectangles built by ChangeView, in the same order as the entries of VisibleItems.
        /// </summary>
        private ArrayList _views = new ArrayList();
        private Container components;

        /// <summary>
        /// Every added item, visible or not; created once and never replaced.
        /// </summary>
        private readonly MatrixViewItemCollection _matrixViewItemCollection;
        /// <summary>
        /// Replaced on every ChangeView, which drops all slot assignments.
        /// </summary>
        private VisibleMatrixViewItemCollection _visibleMatrixViewItemCollection;
        private ImageViewerControler _imageViews;
        private HotspotViewStyles _hotspotViewStyles;
        /// <summary>
        /// Backing delegate for ImageReceived; it only fires for images from the selected video
        /// item.
        /// </summary>
        private ImageReceivedEventHandler _onImageReceived;

        public MatrixView()
        {
            InitializeComponent();

            // Ny collection
            _matrixViewItemCollection = new MatrixViewItemCollection(this);
            // Both collections and ImageViews must exist before ChangeView, because ChangeView
            // calls ImageViews.SetHeaderSate, which walks Items.
            _imageViews = new ImageViewerControler(this);
            // Builds the first layout from the default GridSize of 3 and creates the first
            // VisibleItems collection.
            ChangeView();
        }

        public ImageViewerControler ImageViews
        {
            get { return _imageViews; }
        }

        [DefaultValue(true)]
        public bool MaximizeOnDoubleClick
        {
            get { return _maximizeOnDoubleClick; }
            set { _maximizeOnDoubleClick = value; }
        }

        [Browsable(false)]
        public MatrixViewItemCollection Items
        {
            get { return _matrixViewItemCollection; }
        }

        [Browsable(false)]
        public VisibleMatrixViewItemCollection VisibleItems
        {
            get { return _visibleMatrixViewItemCollection; }
        }

        /// <summary>
        /// Items in slots flagged as hotspots, in slot order; an empty hotspot slot adds a null
        /// entry, so the array length equals the number of hotspot slots.
        /// </summary>
        [Browsable(false)]
        public IMatrixViewItem[] HotspotViewItems
        {
            get
            {
                IMatrixViewItem[] items = null;
                IList hotspotViewItems = new ArrayList();

                // Tjek om items indgår i hotspotten
                for (int i = 0; i < _views.Count; i++)
                {
                    View view = _views[i] as View;
                    if (view != null && view.IsHotSpot)
                    {
                        hotspotViewItems.Add(VisibleItems[i]);
                    }
                }

                // Konverter til array
                items = new IMatrixViewItem[hotspotViewItems.Count];
                hotspotViewItems.CopyTo(items, 0);

                return items;
            }
        }

        /// <summary>
        /// Null when nothing is maximized or the weakly held item has been collected; otherwise the
        /// item last passed to Maximize.
        /// </summary>
        [Browsable(false)]
        public IMatrixViewItem MaximizedViewItem
        {
            get
            {
                if ((_maximizedItem == null) || (!_maximizedItem.IsAlive))
                {
                    return null;
                }

                return _maximizedItem.Target as IMatrixViewItem;
            }
        }

        /// <summary>
        /// Setting rebuilds the layout and creates a new, empty VisibleItems, so every slot
        /// assignment is lost and has to be made again.
        /// </summary>
        [DefaultValue(3)]
        public int GridSize
        {
            get { return _gridSize; }
            set
            {
                _gridSize = value;
                ChangeView();
            }
        }

        /// <summary>
        /// Has the same rebuild effect as setting GridSize: the layout is recreated and all slots
        /// are emptied.
        /// </summary>
        [DefaultValue(HotspotViewStyles.None)]
        public HotspotViewStyles HotspotViewStyles
        {
            get { return _hotspotViewStyles; }
            set
            {
                _hotspotViewStyles = value;
                ChangeView();
            }
        }

        /// <summary>
        /// True only while a maximized item is set and still alive; Maximize(item, false) clears
        /// it.
        /// </summary>
        public bool IsMaximized
        {
            get
            {
                if (_maximizedItem == null)
                {
                    return false;
                }

                return _maximizedItem.IsAlive;
            }
        }

        public bool LiveStream
        {
            get { return _liveStream; }
            set { _liveStream = value; }
        }

        /// <summary>
        /// Picks the smallest square grid that holds every item and then fills the slots with Items
        /// in order. Example: 5 items give ceil(sqrt(5)) = 3, a 3x3 grid of 9 slots, with slots 5
        /// to 8 showing placeholders. Exactly 2 items instead get a one-cell grid with DoubleTop,
        /// which means two half-width slots side by side. Each GridSize or HotspotViewStyles
        /// assignment reruns ChangeView and empties VisibleItems, so the copy loop has to run last.
        /// </summary>
        public void AutoSizeGrid()
        {
            // Refreshing, ingen tegning foretages (blink)
            IsRefresing = false;

            // Beregn grid størrelse
            GridSize = (int)Math.Ceiling(Math.Sqrt(Items.Count));

            // To items vises side om side, ellers reset HotspotViewStyles
            if (Items.Count == 2)
            {
                GridSize = 1;
                HotspotViewStyles = HotspotViewStyles.DoubleTop;
            }
            else HotspotViewStyles = HotspotViewStyles.None;

            // Kopier til views
            for (int i = 0; i < Items.Count; i++)
            {
                // Stays within range because every layout chosen here has at least Items.Count
                // slots: G*G >= n for None, and 2 slots for n = 2. Each assignment would normally
                // redraw, but IsRefresing is false at this point.
                VisibleItems[i] = Items[i];
            }

            // Refresh view igen
            IsRefresing = true;
        }

        /// <summary>
        /// Passing false clears the maximized item no matter what viewItem is; passing true
        /// replaces any earlier one. Redraw then switches between the full-area layout and the grid
        /// layout.
        /// </summary>
        public void Maximize(IMatrixViewItem viewItem, bool maximize)
        {
            if (maximize == false) _maximizedItem = null;
            else _maximizedItem = new WeakReference(viewItem);

            Redraw();
        }

        public void Maximize(IMatrixViewItem viewItem)
        {
            Maximize(viewItem, true);
        }

        /// <summary>
        /// Raised through OnImageReceived after ImageViewerControler has kept only the images from
        /// the selected video item.
        /// </summary>
        internal event ImageReceivedEventHandler ImageReceived
        {
            add
            {
                _onImageReceived += value;
            }
            remove
            {
                _onImageReceived -= value;
            }
        }

        /// <summary>
        /// Setting true redraws at once, even if the value was already true; setting false only
        /// suppresses later redraws.
        /// </summary>
        internal bool IsRefresing
        {
            set
            {
                _isRefreshing = value;
                if (value == true)
                {
                    Redraw();
                }
            }
            get { return _isRefreshing; }
        }

        /// <summary>
        /// Rebuilds _views for the current GridSize and HotspotViewStyles, creates a new
        /// VisibleItems with one empty entry per view, reapplies the header flags and redraws. As
        /// used here, the View arguments after the owner are x, y, width and height in cell units,
        /// followed by the hotspot flag. In every style except None, the hotspot views come first.
        /// </summary>
        private void ChangeView()
        {
            _views = new ArrayList();
            _logoImageListCounter = 0;
            // Opret views
            switch (this.HotspotViewStyles)
            {
                // The hotspot spans (G-1)x(G-1) cells at the top left, followed by the right
                // column above the last row and then the full last row, giving 1 + (G-1) + G = 2G
                // views. For G = 3: a 2x2 hotspot, then (2,0), (2,1), (0,2), (1,2), (2,2).
                case HotspotViewStyles.TopLeft:
                    _views.Add(new View(this, 0, 0, GridSize - 1, GridSize - 1, true));
                    for (int i = 0; i < GridSize - 1; i++)
                    {
                        _views.Add(new View(this, GridSize - 1, i, 1, 1, false));
                    }
                    for (int j = 0; j < GridSize; j++)
                    {
                        _views.Add(new View(this, j, GridSize - 1, 1, 1, false));
                    }
                    break;
                // The hotspot starts at column 1, followed by the left column (0,0) to (0,G-2) and
                // then the full last row, again 2G views. For G = 3: hotspot at (1,0), then (0,0),
                // (0,1), (0,2), (1,2), (2,2).
                case HotspotViewStyles.TopRight:
                    _views.Add(new View(this, 1, 0, GridSize - 1, GridSize - 1, true));
                    _views.Add(new View(this, 0, 0, 1, 1, false));
                    for (int i = 1; i < GridSize - 1; i++)
                    {
                        _views.Add(new View(this, 0, i, 1, 1, false));
                    }
                    for (int j = 0; j < GridSize; j++)
                    {
                        _views.Add(new View(this, j, GridSize - 1, 1, 1, false));
                    }
                    break;
                // The hotspot starts at row 1, after the full top row; the right column then runs
                // from row 1 down, giving 1 + G + (G-1) = 2G views. For G = 3: (0,0), (1,0),
                // (2,0), (2,1), (2,2).
                case HotspotViewStyles.BottomLeft:
                    _views.Add(new View(this, 0, 1, GridSize - 1, GridSize - 1, true));
                    for (int i = 0; i < GridSize; i++)
                    {
                        _views.Add(new View(this, i, 0, 1, 1, false));
                    }
                    for (int j = 1; j < GridSize; j++)
                    {
                        _views.Add(new View(this, GridSize - 1, j, 1, 1, false));
                    }
                    break;
                // The hotspot sits at (1,1), after the full top row; the left column then runs
                // from row 1 down, giving 1 + G + 1 + (G-2) = 2G views.
                case HotspotViewStyles.BottomRight:
                    _views.Add(new View(this, 1, 1, GridSize - 1, GridSize - 1, true));
                    for (int i = 0; i < GridSize; i++)
                    {
                        _views.Add(new View(this, i, 0, 1, 1, false));
                    }
                    _views.Add(new View(this, 0, 1, 1, 1, false));
                    for (int i = 2; i < GridSize; i++)
                    {
                        _views.Add(new View(this, 0, i, 1, 1, false));
                    }
                    break;
                // Two equal square hotspots sit side by side across the top half. The lower half
                // gets G/2 rows (integer division) of G cells, and each row is stretched so that
                // the rows together fill exactly G/2.0 cells of height.
                case HotspotViewStyles.DoubleTop:
                    if (GridSize > 1)
                    {
                        _views.Add(new View(this, 0, 0, GridSize / 2.0, GridSize / 2.0, true));
                        _views.Add(new View(this, GridSize / 2.0, 0, GridSize / 2.0, GridSize / 2.0, true));

                        for (int i = 0; i < GridSize / 2; i++)
                        {
                            // Example: G = 3 gives one row of height 1.5 / 1 = 1.5 under two
                            // 1.5x1.5 hotspots, 5 views in all; G = 4 gives two rows of height 1,
                            // 10 views in all.
                            double rowHeight = (GridSize / 2.0) / (GridSize / 2);
                            for (int j = 0; j < GridSize; j++)
                            {
                                _views.Add(new View(this, j, i * rowHeight + GridSize / 2.0, 1, rowHeight, false));
                            }
                        }
                    }
                    else
                    {
                        // With G of 1, as AutoSizeGrid sets for two items, the hotspots become two
                        // half-width, full-height slots side by side.
                        _views.Add(new View(this, 0, 0, GridSize / 2.0, GridSize, true));
                        _views.Add(new View(this, GridSize / 2.0, 0, GridSize / 2.0, GridSize, true));
                    }
                    break;
                // Mirror of DoubleTop: the hotspots fill the bottom half, with the stretched rows
                // above them; G of 1 gives the same side-by-side pair.
                case HotspotViewStyles.DoubleBottom:
                    if (GridSize > 1)
                    {
                        _views.Add(new View(this, 0, GridSize / 2.0, GridSize / 2.0, GridSize / 2.0, true));
                        _views.Add(new View(this, GridSize / 2.0, GridSize / 2.0, GridSize / 2.0, GridSize / 2.0, true));

                        for (int i = 0; i < GridSize / 2; i++)
                        {
                            double rowHeight = (GridSize / 2.0) / (GridSize / 2);
                            for (int j = 0; j < GridSize; j++)
                            {
                                _views.Add(new View(this, j, i * rowHeight, 1, rowHeight, false));
                            }
                        }
                    }
                    else
                    {
                        _views.Add(new View(this, 0, 0, GridSize / 2.0, GridSize, true));
                        _views.Add(new View(this, GridSize / 2.0, 0, GridSize / 2.0, GridSize, true));
                    }
                    break;
                // Two hotspots are stacked in the left half. The right half holds G rows of G/2
                // columns, each widened to columnWidth so together they fill G/2.0 cells. Example:
                // G = 3 gives a single 1.5-wide column of 3 cells, 5 views in all; G = 1 gives two
                // full-width, half-height hotspots stacked.
                case HotspotViewStyles.DoubleLeft:
                    if (GridSize > 1)
                    {
                        _views.Add(new View(this, 0, 0, GridSize / 2.0, GridSize / 2.0, true));
                        _views.Add(new View(this, 0, GridSize / 2.0, GridSize / 2.0, GridSize / 2.0, true));

                        for (int i = 0; i < GridSize; i++)
                        {
                            double columnWidth = (GridSize / 2.0) / (GridSize / 2);
                            for (int j = 0; j < GridSize / 2; j++)
                            {
                                _views.Add(new View(this, j * columnWidth + GridSize / 2.0, i, columnWidth, 1, false));
                            }
                        }
                    }
                    else
                    {
                        _views.Add(new View(this, 0, 0, GridSize, GridSize / 2.0, true));
                        _views.Add(new View(this, 0, GridSize / 2.0, GridSize, GridSize / 2.0, true));
                    }
                    break;
                // Mirror of DoubleLeft: the hotspots fill the right half, and the stretched
                // columns start at x = 0.
                case HotspotViewStyles.DoubleRight:
                    if (GridSize > 1)
                    {
                        _views.Add(new View(this, GridSize / 2.0, 0, GridSize / 2.0, GridSize / 2.0, true));
                        _views.Add(new View(this, GridSize / 2.0, GridSize / 2.0, GridSize / 2.0, GridSize / 2.0, true));

                        for (int i = 0; i < GridSize; i++)
                        {
                            double columnWidth = (GridSize / 2.0) / (GridSize / 2);
                            for (int j = 0; j < GridSize / 2; j++)
                            {
                                _views.Add(new View(this, j * columnWidth, i, columnWidth, 1, false));
                            }
                        }
                    }
                    else
                    {
                        _views.Add(new View(this, 0, 0, GridSize, GridSize / 2.0, true));
                        _views.Add(new View(this, 0, GridSize / 2.0, GridSize, GridSize / 2.0, true));
                    }
                    break;
                // Plain G x G grid filled row by row, so slot index = row * G + column; G = 3
                // gives 9 views.
                case HotspotViewStyles.None:
                    for (int i = 0; i < GridSize; i++)
                    {
                        for (int j = 0; j < GridSize; j++)
                        {
                            _views.Add(new View(this, j, i, 1, 1, false));
                        }
                    }
                    break;

            }
            // Ny collection (med ny størrelse)
            _visibleMatrixViewItemCollection = new VisibleMatrixViewItemCollection(this);

            // Sæt header state
            ImageViews.SetHeaderSate();

            Redraw();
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

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MatrixView
            // 
            this.Name = "MatrixView";
            this.Resize += new System.EventHandler(this.MatrixView_Resize);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Lays out all slots again after every resize.
        /// </summary>
        private void MatrixView_Resize(object sender, EventArgs e)
        {
            Redraw();
        }

        /// <summary>
        /// Does nothing while IsRefresing is false. Otherwise it collects the controls the current
        /// state needs, removes every other child control, and then detaches pooled placeholders
        /// past the number used in this pass. Removed controls are hidden and detached but stay in
        /// Items or in the placeholder pool for later reuse.
        /// </summary>
        private void Redraw()
        {
            IList newControls;
            if (IsRefresing == true)
            {
                this.SuspendLayout();

                // Nulstil billedtæller
                _logoImageListCounter = 0;

                // Hent alle Controls
                newControls = new ArrayList();

                // In maximized mode only the maximized item is listed, so every other child falls
                // to the removal loop below.
                if (MaximizedViewItem == null) RedrawNotMaximized(newControls);
                else RedrawMaximized(newControls);

                // Slet gamle Controls
                for (int i = this.Controls.Count - 1; i >= 0; i--)
                {
                    // The loop runs backwards so that RemoveAt does not shift the indices still to
                    // be visited.
                    Control control = this.Controls[i];
                    if (newControls.Contains(control) == false)
                    {
                        control.Visible = false;
                        this.Controls.RemoveAt(i);
                    }
                }

                // Slet gamle billeder
                for (int i = _logoImageListCounter; i < _logoImages.Count; i++)
                {
                    // Pool entries from _logoImageListCounter on were not used in this pass and
                    // are taken off the control if they are still attached.
                    Control logoImageControl = _logoImages[i] as Control;
                    if (logoImageControl != null)
                    {
                        if (newControls.Contains(logoImageControl) == false)
                        {
                            logoImageControl.Visible = false;
                            this.Controls.Remove(logoImageControl);
                        }
                    }
                }

                // ResumeLayout(true) applies the deferred layout, and Refresh repaints at once.
                this.ResumeLayout(true);
                this.Refresh();
            }
        }

        /// <summary>
        /// Gives every slot a control: the item stored at that VisibleItems index, or the next
        /// pooled placeholder if the slot is empty, with the pool growing on demand. Example: a 3x3
        /// grid with items only in slots 0 and 4 uses placeholders 0 to 6 for the other seven
        /// slots. Occupied slots must hold Control-derived items. Afterwards the method keeps the
        /// selection of video items consistent.
        /// </summary>
        private void RedrawNotMaximized(IList newControls)
        {
            // Tilføj ikke-viste items som et tomt billede
            for (int i = 0; i < _views.Count; i++)
            {
                // Skal der indsættes et billede, i stedet for et item?
                Control slotControl;
                if (VisibleItems[i] == null)
                {
                    // After the increment the counter is one-based, so the pool index is counter -
                    // 1; the pool only grows once every earlier placeholder is already in use in
                    // this pass.
                    _logoImageListCounter++;
                    PictureBox logoImage;
                    if (_logoImages.Count < _logoImageListCounter)
                    {
                        // New placeholders send click and double-click to the same handlers as
                        // items, so clicks on them also raise this control's Click and
                        // DoubleClick.
                        logoImage = new PictureBox();
                        logoImage.Click += new EventHandler(this.MatrixView_Click);
                        logoImage.BackColor = Color.White;
                        logoImage.BorderStyle = BorderStyle.FixedSingle;
                        logoImage.DoubleClick += new EventHandler(this.MatrixView_DoubleClick);
                        logoImage.SizeMode = PictureBoxSizeMode.StretchImage;
                        Assembly.GetExecutingAssembly().GetManifestResourceStream(Assembly.GetExecutingAssembly().GetName().Name + ".mileston.bmp");
                        _logoImages.Add(logoImage);
                    }
                    slotControl = _logoImages[_logoImageListCounter - 1] as Control;
                }
                else slotControl = VisibleItems[i] as Control;

                // View
                View view = _views[i] as View;

                // Opdater position og størrelse
                slotControl.Location = new Point(view.PixelX, view.PixelY);
                slotControl.Size = new Size(view.PixelWidth, view.PixelHeight);
                slotControl.Visible = true;
                // Listed so that Redraw keeps this control attached.
                newControls.Add(slotControl);

                // Tilføj control
                if (this.Controls.Contains(slotControl) == false)
                {
                    this.Controls.Add(slotControl);
                }
            }

            // Vælg ny camera
            VideoViewerMatrixItem newSelectedItemTurnOn = null;
            // Selection pass: the first selected video item stays selected and any later selected
            // ones are cleared; newSelectedItemTurnOff remembers the first video item seen as a
            // fallback.
            VideoViewerMatrixItem newSelectedItemTurnOff = null;
            foreach (IMatrixViewItem matrixViewItem in VisibleItems)
            {
                // Hvis item er af type MilestoneViewer
                VideoViewerMatrixItem milestoneViewer = matrixViewItem as VideoViewerMatrixItem;
                if (milestoneViewer != null)
                {
                    // Slå den nye kamera fra
                    if (newSelectedItemTurnOff == null) newSelectedItemTurnOff = milestoneViewer;

                    if (milestoneViewer.IsSelected == true)
                    {
                        if (newSelectedItemTurnOn == null) newSelectedItemTurnOn = milestoneViewer;
                        else milestoneViewer.IsSelected = false;
                    }
                }

                // Checked on every iteration: if no selected video item has been met yet and
                // ImageViews finds none across all slots, the first video item seen is marked
                // selected.
                if (newSelectedItemTurnOn == null && ImageViews.SelectedItem == null)
                {
                    if (newSelectedItemTurnOff != null) newSelectedItemTurnOff.IsSelected = true;
                }
            }
        }
/// <summary>
/// Stretches the maximized item over the client area inside DockPadding; the item must be a
/// Control. Example: a 400x300 control with 5-pixel padding on every side gives location (5,5) and
/// size 390x290.
/// </summary>
private void RedrawMaximized(IList newControls)
        {
            // Hent maximeret
            Control maximizedControl = MaximizedViewItem as Control;

            // Opdater position og størrelse
            maximizedControl.Location = new Point(this.DockPadding.Left, this.DockPadding.Top);
            maximizedControl.Size = new Size(this.Width - this.DockPadding.Left - this.DockPadding.Right,
                this.Height - this.DockPadding.Top - this.DockPadding.Bottom);
            maximizedControl.Visible = true;
            newControls.Add(maximizedControl);

            // Tilføj control
            if (this.Controls.Contains(maximizedControl) == false) this.Controls.Add(maximizedControl);
        }

        /// <summary>
        /// Handles clicks from items and placeholders. A connected video item becomes the only
        /// selected visible video item, while clicks on unconnected items or placeholders change
        /// nothing. This control's own Click is raised in every case, so callers see clicks on any
        /// slot.
        /// </summary>
        private void MatrixView_Click(object sender, EventArgs e)
        {
            // Hvis item er af type MilestoneViewer
            VideoViewerMatrixItem newSelectedItemTurnOn = sender as VideoViewerMatrixItem;

            if (newSelectedItemTurnOn != null)
            {
                // Hvis item er connectet
                if (newSelectedItemTurnOn.IsConnected == true)
                {
                    // Slå alle cameraer fra
                    foreach (IMatrixViewItem matrixViewItem in VisibleItems)
                    {
                        // Hvis item er af type MilestoneViewer
                        VideoViewerMatrixItem milestoneViewer = matrixViewItem as VideoViewerMatrixItem;
                        if (milestoneViewer != null)
                        {
                            milestoneViewer.IsSelected = false;
                        }
                    }

                    newSelectedItemTurnOn.IsSelected = true;
                }
            }

            OnClick(e);
        }

        /// <summary>
        /// Toggles maximize through the item's IMatrixItemConnecter when MaximizeOnDoubleClick is
        /// set; placeholders are not connecters, so for them only DoubleClick is raised.
        /// </summary>
        private void MatrixView_DoubleClick(object sender, EventArgs e)
        {
            // Vælg ny maximered view item
            if (MaximizeOnDoubleClick == true)
            {
                IMatrixItemConnecter matrixItemConnecter = sender as IMatrixItemConnecter;
                if (matrixItemConnecter != null)
                {
                    // Skift maximeret tilstand for MatrixItem
                    if (matrixItemConnecter.IsMaximized == true)
                    {
                        matrixItemConnecter.Restore();
                    }
                    else
                    {
                        matrixItemConnecter.Maximize();
                    }
                }
            }

            OnDoubleClick(e);
        }

        protected virtual void OnImageReceived(ImageReceivedEventArgs e)
        {
            if (_onImageReceived != null) _onImageReceived(this, e);
        }

        /// <summary>
        /// Holds settings shared by the video items and sends commands out to them. Playback
        /// commands reach only the items currently in slots, while credentials and header flags go
        /// to every item in Items.
        /// </summary>
        internal class ImageViewerControler
        {
            /// <summary>
            /// Read by the connect handler to choose between LiveStart and GoTo; independent of
            /// MatrixView.LiveStream.
            /// </summary>
            private bool _liveStream;
            private MatrixView _matrixView;
            private bool _headerVisible;
            private bool _displayCameraName;
            private bool _displayTimestamp;
            private bool _displayLiveIndicator;
            private String _userName;
            private String _password;
            /// <summary>
            /// Current playback time: it starts at construction time, follows the images from the
            /// selected item, and is where newly connected items seek to outside live mode.
            /// </summary>
            private DateTime _time;

            private ImageViewerControler()
            {
                _headerVisible = true;
                _displayCameraName = true;
                _displayTimestamp = true;
                _displayLiveIndicator = true;
                _time = DateTime.Now;
            }

            internal ImageViewerControler(MatrixView matrixView)
            {
                _headerVisible = true;
                _displayCameraName = true;
                _displayTimestamp = true;
                _displayLiveIndicator = true;
                _time = DateTime.Now;

                _matrixView = matrixView;
            }

            public bool LiveStream
            {
                get { return _liveStream; }
                set { _liveStream = value; }
            }

            public DateTime Time
            {
                get { return _time; }
                set { _time = value; }
            }

            /// <summary>
            /// Sent only to visible video items that report IsConnected; empty slots and other item
            /// types are skipped.
            /// </summary>
            public void Recorder(RecorderCommands command)
            {
                foreach (IMatrixViewItem item in _matrixView.VisibleItems)
                {
                    VideoViewerMatrixItem videoViewerMatrixItem = item as VideoViewerMatrixItem;
                    if (videoViewerMatrixItem != null)
                    {
                        if (videoViewerMatrixItem.IsConnected == true)
                        {
                            videoViewerMatrixItem.Recorder(command);
                        }
                    }
                }
            }

            /// <summary>
            /// Unlike Recorder, sent to every visible video item whether it is connected or not.
            /// </summary>
            public void UpdateSpeed(Double speed, PlayState play)
            {
                foreach (IMatrixViewItem item in _matrixView.VisibleItems)
                {
                    VideoViewerMatrixItem videoViewerMatrixItem = item as VideoViewerMatrixItem;
                    if (videoViewerMatrixItem != null)
                    {
                        videoViewerMatrixItem.UpdateSpeed(speed, play);
                    }
                }
            }

            /// <summary>
            /// Seeks every visible video item; Time is not set here and follows from the next image
            /// of the selected item.
            /// </summary>
            public void GoTo(DateTime time)
            {
                foreach (IMatrixViewItem item in _matrixView.VisibleItems)
                {
                    VideoViewerMatrixItem videoViewerMatrixItem = item as VideoViewerMatrixItem;
                    if (videoViewerMatrixItem != null)
                    {
                        videoViewerMatrixItem.GoTo(time);
                    }
                }
            }

            /// <summary>
            /// Connects visible video items only; as each response arrives,
            /// imageView_ConnectResponseReceived either seeks that item to Time or starts it live.
            /// </summary>
            public void Connect()
            {
                foreach (IMatrixViewItem item in _matrixView.VisibleItems)
                {
                    VideoViewerMatrixItem videoViewerMatrixItem = item as VideoViewerMatrixItem;
                    if (videoViewerMatrixItem != null)
                    {
                        videoViewerMatrixItem.Connect();
                    }
                }
            }

            /// <summary>
            /// Each of the four header setters pushes all four flags to every item through
            /// SetHeaderSate.
            /// </summary>
            public bool HeaderVisible
            {
                get { return _headerVisible; }
                set
                {
                    _headerVisible = value;
                    SetHeaderSate();
                }
            }

            public bool DisplayCameraName
            {
                get { return _displayCameraName; }
                set
                {
                    _displayCameraName = value;
                    SetHeaderSate();
                }
            }

            public bool DisplayTimestamp
            {
                get { return _displayTimestamp; }
                set
                {
                    _displayTimestamp = value;
                    SetHeaderSate();
                }
            }

            public bool DisplayLiveIndicator
            {
                get { return _displayLiveIndicator; }
                set
                {
                    _displayLiveIndicator = value;
                    SetHeaderSate();
                }
            }

            /// <summary>
            /// The getter returns the first selected visible video item, or null. Setting null does
            /// nothing; any other value clears the selection on every visible video item and then
            /// selects that value, even if it is not in a slot.
            /// </summary>
            public VideoViewer SelectedItem
            {
                get
                {
                    VideoViewerMatrixItem selectedMilestoneViewerMatrixItem = null;
                    foreach (IMatrixViewItem matrixViewItem in _matrixView.VisibleItems)
                    {
                        VideoViewerMatrixItem milestoneViewerMatrixItem = matrixViewItem as VideoViewerMatrixItem;
                        if (milestoneViewerMatrixItem != null)
                        {
                            if (milestoneViewerMatrixItem.IsSelected == true)
                            {
                                if (selectedMilestoneViewerMatrixItem == null) selectedMilestoneViewerMatrixItem = milestoneViewerMatrixItem;
                            }
                        }
                    }

                    return selectedMilestoneViewerMatrixItem;
                }
                set
                {
                    if (value != null)
                    {
                        foreach (IMatrixViewItem matrixViewItem in _matrixView.VisibleItems)
                        {
                            VideoViewerMatrixItem milestoneViewerMatrixItem = matrixViewItem as VideoViewerMatrixItem;
                            if (milestoneViewerMatrixItem != null)
                            {
                                milestoneViewerMatrixItem.IsSelected = false;
                            }
                        }

                        value.IsSelected = true;
                    }
                }
            }

            /// <summary>
            /// Applied to every item in Items, overwriting any per-item value; items added later
            /// receive it only if their own value is null.
            /// </summary>
            public String UserName
            {
                get { return _userName; }
                set
                {
                    _userName = value;
                    foreach (IMatrixViewItem matrixViewItem in _matrixView.Items)
                    {
                        VideoViewerMatrixItem milestoneViewer = matrixViewItem as VideoViewerMatrixItem;
                        if (milestoneViewer != null)
                        {
                            milestoneViewer.UserName = _userName;
                        }
                    }
                }
            }

            /// <summary>
            /// Propagated the same way as UserName, to every item and to later items whose own
            /// value is null.
            /// </summary>
            public String Password
            {
                get { return _password; }
                set
                {
                    _password = value;
                    foreach (IMatrixViewItem matrixViewItem in _matrixView.Items)
                    {
                        VideoViewerMatrixItem milestoneViewer = matrixViewItem as VideoViewerMatrixItem;
                        if (milestoneViewer != null)
                        {
                            milestoneViewer.Password = _password;
                        }
                    }
                }
            }

            /// <summary>
            /// Copies the four header flags onto every video item in Items, visible or not; called
            /// after layout and slot changes and by each header setter.
            /// </summary>
            internal void SetHeaderSate()
            {
                foreach (IMatrixViewItem matrixViewItem in _matrixView.Items)
                {
                    VideoViewerMatrixItem milestoneViewer = matrixViewItem as VideoViewerMatrixItem;
                    if (milestoneViewer != null)
                    {
                        milestoneViewer.HeaderVisible = HeaderVisible;
                        milestoneViewer.DisplayTimestamp = DisplayTimestamp;
                        milestoneViewer.DisplayCameraName = DisplayCameraName;
                        milestoneViewer.DisplayLiveIndicator = DisplayLiveIndicator;
                    }
                }
            }

            /// <summary>
            /// Ignores images from any item but the selected one; for the selected item it sets
            /// Time to the image time and re-raises the image through MatrixView.ImageReceived.
            /// </summary>
            internal void imageView_ImageReceived(object sender, ImageReceivedEventArgs e)
            {
                if (sender == SelectedItem)
                {
                    Time = e.Time;
                    _matrixView.OnImageReceived(e);
                }
            }

            /// <summary>
            /// After a successful connect, a non-live item jumps to the shared Time so it lines up
            /// with the other items, and in live mode it starts the live stream instead. Failed
            /// connects and senders of other types are only logged.
            /// </summary>
            internal void imageView_ConnectResponseReceived(object sender, EventArgs e)
            {
                // Jump til position hvis ikke i live tilstand
                _logger.Info("Event modtaget : ConnectResponseReceived");

                VideoViewerMatrixItem item = sender as VideoViewerMatrixItem;
                if (item != null)
                {
                    if (item.IsConnected == true)
                    {
                        // Jump til position
                        if (_liveStream == false)
                        {
                            _logger.Info("Kald : GoTo " + Time);
                            item.GoTo(Time);
                        }
                        else
                        {
                            _logger.Info("Kald : LiveStart");
                            item.LiveStart();
                        }
                    }
                    else
                    {
                        _logger.Info("Afbrudt derfor metode i stuffingStarted");
                    }
                }
                else
                {
                    _logger.Info("NEJ");
                }
            }
        }

        /// <summary>
        /// Master list of items. Adding an item wires it into the control but does not place it in
        /// a slot; callers do that through VisibleItems or AutoSizeGrid.
        /// </summary>
        internal class MatrixViewItemCollection : CollectionBase
        {
            private MatrixView _matrixView;

            internal MatrixViewItemCollection(MatrixView matrixView)
            {
                _matrixView = matrixView;
            }

            /// <summary>
            /// viewItem must implement IMatrixItemConnecter, because its MatrixView is set without
            /// a null check. Control items get the shared click handlers; video items receive the
            /// shared credentials where their own are null and report images and connect responses
            /// to ImageViews. Adding the same item twice stores it twice and attaches its handlers
            /// twice.
            /// </summary>
            public IMatrixViewItem Add(IMatrixViewItem viewItem)
            {
                // Sæt parent properties på den nye item
                IMatrixItemConnecter newMatrixItemConnecter = viewItem as IMatrixItemConnecter;
                newMatrixItemConnecter.MatrixView = _matrixView;

                // Opret event
                if ((newMatrixItemConnecter as Control) != null)
                {
                    (newMatrixItemConnecter as Control).Click +=
                        new EventHandler(_matrixView.MatrixView_Click);
                    (newMatrixItemConnecter as Control).DoubleClick +=
                        new EventHandler(_matrixView.MatrixView_DoubleClick);
                }

                // Få forbindelse til cameraer
                VideoViewerMatrixItem videoViewerMatrixItem = viewItem as VideoViewerMatrixItem;
                if (videoViewerMatrixItem != null)
                {
                    // Sæt brugernavn og password for cameraer
                    if (videoViewerMatrixItem.UserName == null)
                    {
                        videoViewerMatrixItem.UserName = _matrixView.ImageViews.UserName;
                    }
                    if (videoViewerMatrixItem.Password == null)
                    {
                        videoViewerMatrixItem.Password = _matrixView.ImageViews.Password;
                    }
                    videoViewerMatrixItem.ImageReceived += _matrixView.ImageViews.imageView_ImageReceived;
                    videoViewerMatrixItem.ConnectResponseReceived += _matrixView.ImageViews.imageView_ConnectResponseReceived;
                }

                List.Add(viewItem);
                return viewItem;
            }

            public IMatrixViewItem this[int index]
            {
                get { return List[index] as IMatrixViewItem; }
            }

            public bool Contains(IMatrixViewItem viewItem)
            {
                return List.Contains(viewItem);
            }

            /// <summary>
            /// Disposes each disposable item, empties the list, and then empties every slot, which
            /// triggers a redraw; the slot layout itself is kept. Because it hides
            /// CollectionBase.Clear, calling Clear through a CollectionBase reference skips both
            /// the disposal and the slot clearing.
            /// </summary>
            public new void Clear()
            {
                // Slet views
                foreach (IMatrixViewItem item in this)
                {
                    IDisposable matrixViewItem = item as IDisposable;
                    if (matrixViewItem != null) matrixViewItem.Dispose();
                }
                base.Clear();
                _matrixView.VisibleItems.Clear();
            }
        }

        /// <summary>
        /// Fixed-length slot array with one entry per view, where null means the slot is empty.
        /// Count is the number of slots, not of items, and enumeration returns empty slots as
        /// nulls. Items enter only through the indexer, because Add and Insert throw.
        /// </summary>
        internal class VisibleMatrixViewItemCollection : IList
        {
            private MatrixView _matrixView;
            private IMatrixViewItem[] _viewViewItems;

            internal VisibleMatrixViewItemCollection(MatrixView matrixView)
            {
                _matrixView = matrixView;
                // The length is fixed at creation from the current views; a layout change replaces
                // the whole collection.
                _viewViewItems = new IMatrixViewItem[_matrixView._views.Count];
            }

            int IList.Add(object value)
            {
                throw (new NotSupportedException());
            }

            bool IList.Contains(object value)
            {
                return Contains(value as IMatrixViewItem);
            }

            /// <summary>
            /// Compares by reference.
            /// </summary>
            public bool Contains(IMatrixViewItem viewItem)
            {
                for (int i = 0; i < _viewViewItems.Length; i++)
                {
                    if (_viewViewItems[i] == viewItem) return true;
                }

                return false;
            }

            /// <summary>
            /// Empties every slot but keeps the length, then redraws.
            /// </summary>
            public void Clear()
            {
                for (int i = 0; i < _viewViewItems.Length; i++)
                {
                    _viewViewItems[i] = null;
                }
                _matrixView.Redraw();
            }

            int IList.IndexOf(object value)
            {
                return IndexOf(value as IMatrixViewItem);
            }

            public int IndexOf(IMatrixViewItem viewItem)
            {
                for (int i = 0; i < _viewViewItems.Length; i++)
                {
                    if (_viewViewItems[i] == viewItem) return i;
                }

                return -1;
            }

            void IList.Insert(int index, object value)
            {
                throw (new NotSupportedException());
            }

            void IList.Remove(object value)
            {
                Remove(value as IMatrixViewItem);
            }

            /// <summary>
            /// Clears every slot holding the item, then redraws; passing null or an item that is
            /// not in a slot changes nothing but still redraws.
            /// </summary>
            public void Remove(IMatrixViewItem viewItem)
            {
                for (int i = 0; i < _viewViewItems.Length; i++)
                {
                    if (_viewViewItems[i] == viewItem)
                    {
                        _viewViewItems[i] = null;
                    }
                }

                _matrixView.Redraw();
            }

            /// <summary>
            /// Throws IndexOutOfRangeException for an index outside the slot range.
            /// </summary>
            public void RemoveAt(int index)
            {
                _viewViewItems[index] = null;
                _matrixView.Redraw();
            }

            bool IList.IsReadOnly
            {
                get { return true; }
            }

            bool IList.IsFixedSize
            {
                get { return true; }
            }

            object IList.this[int index]
            {
                get { return this[index]; }
                set { this[index] = value as IMatrixViewItem; }
            }

            /// <summary>
            /// Assigning moves the item: Remove first clears any other slot holding it, so an item
            /// occupies at most one slot, and whatever was at index drops out of view but stays in
            /// Items. Example: item A in slot 0 assigned to slot 2 leaves slot 0 empty. Each
            /// assignment redraws twice unless IsRefresing is false.
            /// </summary>
            public IMatrixViewItem this[int index]
            {
                get { return _viewViewItems[index]; }
                set
                {
                    // Fjern value fra tidligere plads
                    Remove(value);

                    // Gem ny value i cameraViews
                    _viewViewItems[index] = value;

                    // Opdater view
                    _matrixView.ImageViews.SetHeaderSate();
                    _matrixView.Redraw();
                }
            }

            void ICollection.CopyTo(Array array, int index)
            {
                throw (new NotSupportedException());
            }

            public Int32 Count
            {
                get { return _viewViewItems.Length; }
            }

            object ICollection.SyncRoot
            {
                get { return _viewViewItems.SyncRoot; }
            }

            bool ICollection.IsSynchronized
            {
                get { return _viewViewItems.IsSynchronized; }
            }

            public IEnumerator GetEnumerator()
            {
                return _viewViewItems.GetEnumerator();
            }
        }

        /// <summary>
        /// Handler type for MatrixView.ImageReceived.
        /// </summary>
        internal delegate void ImageReceivedEventHandler(object sender, ImageReceivedEventArgs e);
    }
}
