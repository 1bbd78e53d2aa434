#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevComponents.DotNetBar;

using log4net;

#endregion

namespace Zalleren.Net2.CardDesigner
{
    /// <summary>
    /// Hosts the card surface under two docked scroll bars, and maps both bars on a 0 to 250 scale
    /// onto the card offset.
    /// </summary>
    public class PagePanel : UserControl
    {
        #region Fields

        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        private CardVisual _cardPanel;
        private bool _firstLoad;
        private float _zoomScale;
        private Point _origin;

        private IContainer components;
        private HScrollBar hScroll;
        private VScrollBar vScroll;

        #endregion

        #region Constructor

        /// <summary>
        /// The card starts at the work area size at zoom 1. SizeChanged is hooked last, so the size
        /// set by InitializeComponent never counts as the first load.
        /// </summary>
        public PagePanel(CardHandler CardControl, CardMenuBar cardMenuBar)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            _cardPanel = new CardVisual(CardControl, cardMenuBar);
            // Add the _cardPanel to this control
            Controls.Add(_cardPanel);

            // Add the scroll event for the vertical scrollbar
            vScroll.Scroll += vScroll_Scroll;

            // Ensures there is no border around the _cardPanel
            _cardPanel.Style.Border = eBorderType.None;
            // Apply the panel style
            ApplyPanelStyle(_cardPanel);

            // The first size change centres the _cardPanel
            _firstLoad = true;

            // Set the _cardPanel size
            _cardPanel.Width = MainHandler.Config.GetWorkArea().Width;
            // Set the _cardPanel at position (0,0)
            _cardPanel.Location = new Point(0, 0);

            // Add the scroll event for the horizontal scrollbar
            hScroll.Scroll += hScroll_Scroll;

            // Assert a new zoom scale of 1, i.e. 100% scale
            _zoomScale = 1.0f;

            // Set the _cardPanel height
            _cardPanel.Height = MainHandler.Config.GetWorkArea().Height;

            // Add the size change event
            SizeChanged += PagePanel_SizeChanged;
        }

        #endregion

        #region Methods

        public CardVisual GetCardPanel()
        {
            return _cardPanel;
        }

        // Applies the designed style for a panel
        public static void ApplyPanelStyle(PanelEx panel)
        {
            panel.Style.BackColor1.Color = System.Drawing.Color.FromArgb(208, 131, 209);
            panel.Style.BackColor2.Color = System.Drawing.Color.FromArgb(179, 180, 181);
            panel.Style.BorderSide = eBorderSide.All;    // Add a border visible on all sides
            panel.Style.BorderColor.Color = System.Drawing.Color.FromArgb(96, 227, 228);    // Colour of the border
            panel.Style.GradientAngle = 50;  // Direction the colour gradient moves
        }

        // Update the scale of the card design area
        public void SetZoomScale(float newScale)
        {
            // Assign the Width and Height to the new scaled values
            _cardPanel.Width = (int)(newScale * MainHandler.Config.GetWorkArea().Width);

            // Get the x and y coordinates of the form's centre
            var newX = (int)(newScale / _zoomScale * _origin.X);
            // Scales the stored centre point by the ratio of the new zoom to the old one. This
            // must use _zoomScale before it is replaced. For example, origin X 379 going from zoom
            // 1 to zoom 2 gives 758, and with Width 359 the card X becomes -(758 - 179) = -579.
            var newY = (int)(newScale / _zoomScale * _origin.Y);

            // Save the new zoom scale
            _zoomScale = newScale;

            // Set the new height
            _cardPanel.Height = (int)(newScale * MainHandler.Config.GetWorkArea().Height);

            // Update the x and y coordinates for the _cardPanel so that it is centred on the centre of the screen
            _cardPanel.Location = new Point((-1 * (newX - Width / 2)), (-1 * (newY - Height / 2)));

            // Check the _cardPanel is inside the constraints of the window
            CheckPanelInBounds();

            // Update the stored origin
            UpdateOrigin();

            // Update the scroller positions
            UpdateScrollers();
        }

        // Updates the origin of the _cardPanel
        private void UpdateOrigin()
        {
            // The origin is the card point under the view centre, taken from the magnitude of the
            // card offset. For example, Location (-200, -100) in a 359 x 300 view gives (379,
            // 250).
            _origin = new Point(Math.Abs(_cardPanel.Location.X) + Width / 2, Math.Abs(_cardPanel.Location.Y) + Height / 2);
        }

        // Centres the _cardPanel on the first size change, afterwards keeps the stored origin at the centre of the view
        private void PagePanel_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Set only in the constructor, which subscribes after InitializeComponent has
                // sized the control. The first size change after construction centres the card,
                // and every later one keeps its centre point.
                if (_firstLoad)
                {
                    // Centre the _cardPanel on the visible position of the screen
                    _cardPanel.Location = new Point((Width - _cardPanel.Width) / 2,
                                                   (Height - _cardPanel.Height) / 2);
                    _firstLoad = false;
                }
                else
                {
                    // Get the current x and y coordinate of the _cardPanel
                    var current = _cardPanel.Location;

                    // The view centre in card coordinates after the resize. For example, X -200
                    // and Width growing from 359 to 459 gives 429, against a stored 379.
                    var centreX = Math.Abs(current.X) + Width / 2;
                    var centreY = Math.Abs(current.Y) + Height / 2;

                    var dx = centreX - _origin.X;
                    var dy = centreY - _origin.Y;

                    // Shifting by the difference keeps the stored origin under the new centre. In
                    // that example X becomes -150, and -(-150) + 229 = 379.
                    _cardPanel.Location = new Point(_cardPanel.Location.X + dx, _cardPanel.Location.Y + dy);
                }

                // Check the _cardPanel is in the bounds
                CheckPanelInBounds();

                // Update the scrollers
                UpdateScrollers();

                // Its new origin is here
                UpdateOrigin();
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failed resize leaves the layout as it
                // stood.
                _logger.Error(ex);
            }
        }

        // Updates the scroll buttons to where they should be based on the card position
        private void UpdateScrollers()
        {
            // Get the difference between the two widths
            var horizontal = Width - _cardPanel.Width;

            // Set the horizontal scroller position w.r.t. the _cardPanel position
            hScroll.Value = horizontal == 0 ? 0 : (250) * _cardPanel.Location.X / horizontal;

            // Check the _cardPanel is smaller than the designer window
            if (Width < _cardPanel.Width)
                hScroll.Enabled = true;
            else
                hScroll.Enabled = false;

            // Get the difference between the two heights
            var vertical = Height - _cardPanel.Height;

            // Set the vertical scroller position w.r.t. the _cardPanel position
            vScroll.Value = vertical == 0 ? 0 : (250) * _cardPanel.Location.Y / vertical;

            // Check the _cardPanel is smaller than the designer window
            if (Height < _cardPanel.Height)
                vScroll.Enabled = true;
            else
                vScroll.Enabled = false;
        }

        // Makes sure the _cardPanel is in the bounds of the paging panel
        private void CheckPanelInBounds()
        {
            try
            {
                // Works out if the _cardPanel is too close to the right edge
                var horizontal = Width - _cardPanel.Width;

                // Get the _cardPanel current location
                var current = _cardPanel.Location;

                // Check the _cardPanel is wider than the designer window
                if (Width < _cardPanel.Width)
                {
                    // Fix the problem where the _cardPanel disappears behind the visible window
                    if (current.X < horizontal)
                        _cardPanel.Location = new Point(horizontal, _cardPanel.Location.Y);

                    // When the card is wider than the view, X ends in the range from Width - card
                    // width to 0. When it is narrower, X is only kept from going negative.
                    if (_cardPanel.Location.X > 0)
                        _cardPanel.Location = new Point(0, _cardPanel.Location.Y);
                }
                else
                {
                    // Fix the problem where the card disappears behind the visible window
                    if (_cardPanel.Location.X < 0)
                        _cardPanel.Location = new Point(0, current.Y);
                }

                // Get the difference in height
                var vertical = Height - _cardPanel.Height;

                // Get the _cardPanel location after the horizontal check
                current = _cardPanel.Location;

                // Check the _cardPanel is taller than the designer window
                if (Height < _cardPanel.Height)
                {
                    // Fix the problem where the _cardPanel disappears behind the visible window
                    if (current.Y < vertical)
                        _cardPanel.Location = new Point(current.X, vertical);

                    // current was re-read after the horizontal clamp, so using current.X keeps
                    // that clamp's result.
                    if (_cardPanel.Location.Y > 0)
                        _cardPanel.Location = new Point(current.X, 0);
                }
                else
                {
                    // Fix the problem where the card disappears behind the window
                    if (_cardPanel.Location.Y < 0)
                        _cardPanel.Location = new Point(current.X, 0);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        // Controls the vertical scrollbar to update the _cardPanel position
        private void vScroll_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                // Only update the position if the scrollbar is active
                if (Height < _cardPanel.Height)
                {
                    // Maps the scroll value onto the card offset, from 0 at value 0 down to Height
                    // - card height at value 250. For example, with Height 300, card height 800
                    // and value 125, the offset is -500 * 125 / 250 = -250.
                    var yCoord = (((Height - _cardPanel.Height) * vScroll.Value) / 250);
                    _cardPanel.Location = new Point(_cardPanel.Location.X, yCoord);
                }

                // The origin is refreshed even when the bar is inactive, so later resizes start
                // from the present location.
                UpdateOrigin();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        // Controls the horizontal scrollbar to update the _cardPanel position
        private void hScroll_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                // Only update the position if the scrollbar is active
                if (Width < _cardPanel.Width)
                {
                    // Same mapping as the vertical bar: value 0 gives X 0 and value 250 gives
                    // Width - card width, so the card's right edge meets the view's right edge.
                    var xCoord = (((Width - _cardPanel.Width) * hScroll.Value) / 250);
                    _cardPanel.Location = new Point(xCoord, _cardPanel.Location.Y);
                }

                // Refreshed here for the same reason as after a vertical scroll.
                UpdateOrigin();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            hScroll = new HScrollBar();
            vScroll = new VScrollBar();
            SuspendLayout();
            // 
            // hScroll
            // 
            hScroll.Dock = DockStyle.Bottom;
            hScroll.Location = new Point(0, 283);
            hScroll.Name = "hScroll";
            hScroll.Size = new Size(359, 17);
            hScroll.TabIndex = 0;
            hScroll.Maximum = 250 + hScroll.LargeChange - 1;
            // 
            // vScroll
            // 
            vScroll.Dock = DockStyle.Right;
            vScroll.Location = new Point(342, 0);
            vScroll.Name = "vScroll";
            vScroll.Size = new Size(17, 283);
            vScroll.TabIndex = 1;
            vScroll.Maximum = 250 + vScroll.LargeChange - 1;
            // 
            // PagePanel
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(vScroll);
            Controls.Add(hScroll);
            Margin = new Padding(2, 2, 2, 2);
            Name = "PagePanel";
            Size = new Size(359, 300);
            ResumeLayout(false);
        }

        #endregion
    }
}
