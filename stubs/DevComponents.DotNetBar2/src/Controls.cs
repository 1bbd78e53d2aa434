// Stands in for DevComponents.DotNetBar (DevComponents.DotNetBar2.dll): the plain controls (PanelEx, ButtonX,
// LabelX, ExpandablePanel, ExpandableSplitter) and the SuperTooltip, each on its standard WinForms counterpart.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>A panel painted from its Style, with its text drawn in it.</summary>
    public class PanelEx : Panel
    {
        public PanelEx()
        {
            // No double buffer: Mono finalizes an undisposed buffer after the display has closed and fails.
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public ItemStyle Style { get; } = new ItemStyle();
        public ItemStyle StyleMouseDown { get; } = new ItemStyle();
        public ItemStyle StyleMouseOver { get; } = new ItemStyle();
        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }

        [Browsable(true)]
        public override string Text
        {
            get => base.Text;
            set { base.Text = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            Style.PaintBackground(e.Graphics, ClientRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Style.PaintText(e.Graphics, ClientRectangle, Text, Font, ForeColor);
        }
    }

    public class ButtonX : Button
    {
        /// <summary>
        /// Checked is only stored in this stub and nothing draws the button as checked, whereas the
        /// library's ButtonX shows its checked state.
        /// </summary>
        public bool Checked { get; set; }
        public eButtonColor ColorTable { get; set; }
        public eDotNetBarStyle Style { get; set; }
    }

    public class LabelX : Label
    {
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public eBorderType BorderType { get; set; }

        public StringAlignment TextAlignment
        {
            get => (StringAlignment)((int)Math.Log((int)TextAlign & 0x7, 2));
            set => TextAlign = Align(value, TextLineAlignment);
        }

        public StringAlignment TextLineAlignment
        {
            get => (int)TextAlign >= 0x100 ? StringAlignment.Far : (int)TextAlign >= 0x10 ? StringAlignment.Center : StringAlignment.Near;
            set => TextAlign = Align(TextAlignment, value);
        }

        // ContentAlignment is one bit per cell: columns 1, 2, 4 in rows shifted by 0, 4 and 8 bits.
        private static ContentAlignment Align(StringAlignment horizontal, StringAlignment vertical) =>
            (ContentAlignment)((1 << (int)horizontal) << (4 * (int)vertical));
    }

    public class ExpandedChangeEventArgs : EventArgs
    {
    }

    public delegate void ExpandedChangeEventHandler(object sender, ExpandedChangeEventArgs e);

    /// <summary>A panel with a title bar; clicking the title collapses it to the title and back.</summary>
    public class ExpandablePanel : PanelEx
    {
        private readonly Label _title = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(Control.DefaultFont, FontStyle.Bold) };
        private bool _expanded = true;
        private Size _expandedSize;

        public ExpandablePanel()
        {
            _title.Click += (s, e) => { if (ExpandOnTitleClick) Expanded = !Expanded; };
            Controls.Add(_title);
        }

        public ItemStyle TitleStyle { get; } = new ItemStyle();
        public ItemStyle TitleStyleMouseDown { get; } = new ItemStyle();
        public ItemStyle TitleStyleMouseOver { get; } = new ItemStyle();
        public eCollapseDirection CollapseDirection { get; set; }
        public bool ExpandOnTitleClick { get; set; }

        public string TitleText
        {
            get => _title.Text;
            set => _title.Text = value;
        }

        public event ExpandedChangeEventHandler ExpandedChanged;

        public bool Expanded
        {
            get => _expanded;
            set
            {
                if (_expanded == value)
                    return;
                _expanded = value;
                if (!value)
                {
                    _expandedSize = Size;
                    if (CollapseDirection == eCollapseDirection.BottomToTop)
                        Height = _title.Height;
                    else
                        Width = _title.Height;
                }
                else if (_expandedSize != Size.Empty)
                    Size = _expandedSize;
                foreach (Control control in Controls)
                    if (control != _title)
                        control.Visible = value;
                ExpandedChanged?.Invoke(this, new ExpandedChangeEventArgs());
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // The title stays docked first, above the panel's own controls.
            _title.SendToBack();
        }
    }

    /// <summary>A splitter; the colours are kept, not drawn.</summary>
    public class ExpandableSplitter : Splitter
    {
        public Color BackColor2 { get; set; }
        public eColorSchemePart BackColor2SchemePart { get; set; }
        public eColorSchemePart BackColorSchemePart { get; set; }
        public Color ExpandFillColor { get; set; }
        public eColorSchemePart ExpandFillColorSchemePart { get; set; }
        public Color ExpandLineColor { get; set; }
        public eColorSchemePart ExpandLineColorSchemePart { get; set; }
        public Color GripDarkColor { get; set; }
        public eColorSchemePart GripDarkColorSchemePart { get; set; }
        public Color GripLightColor { get; set; }
        public eColorSchemePart GripLightColorSchemePart { get; set; }
        public Color HotBackColor { get; set; }
        public Color HotBackColor2 { get; set; }
        public eColorSchemePart HotBackColor2SchemePart { get; set; }
        public eColorSchemePart HotBackColorSchemePart { get; set; }
        public Color HotExpandFillColor { get; set; }
        public eColorSchemePart HotExpandFillColorSchemePart { get; set; }
        public Color HotExpandLineColor { get; set; }
        public eColorSchemePart HotExpandLineColorSchemePart { get; set; }
        public Color HotGripDarkColor { get; set; }
        public eColorSchemePart HotGripDarkColorSchemePart { get; set; }
        public Color HotGripLightColor { get; set; }
        public eColorSchemePart HotGripLightColorSchemePart { get; set; }
    }

    public class SuperTooltipInfo
    {
        public SuperTooltipInfo() { }

        /// <summary>
        /// bodyImage and footerImage are dropped in this stub, while the library's SuperTooltipInfo
        /// keeps them as its body and footer images.
        /// </summary>
        public SuperTooltipInfo(string headerText, string footerText, string bodyText, Image bodyImage, Image footerImage, eTooltipColor color)
        {
            HeaderText = headerText;
            FooterText = footerText;
            BodyText = bodyText;
            Color = color;
        }

        public string HeaderText { get; set; }
        public string BodyText { get; set; }
        public string FooterText { get; set; }
        public eTooltipColor Color { get; set; }
        /// <summary>
        /// CustomSize is stored but never applied in this stub; the library sizes the tooltip by it
        /// when it is set.
        /// </summary>
        public Size CustomSize { get; set; }

        /// <summary>
        /// Header, body and footer become one plain text block joined by line breaks, whereas the
        /// library draws them as separate parts of a styled tooltip.
        /// </summary>
        internal string Joined => string.Join(Environment.NewLine, new[] { HeaderText, BodyText, FooterText }).Trim();
    }

    /// <summary>Tooltips for controls and items, on the standard ToolTip.</summary>
    public class SuperTooltip : Component
    {
        private readonly ToolTip _tip = new ToolTip();
        private readonly Dictionary<object, SuperTooltipInfo> _infos = new Dictionary<object, SuperTooltipInfo>();
        private Control _shownOn;
        private bool _enabled = true;

        public string LicenseKey { get; set; }
        public Font DefaultFont { get; set; } = Control.DefaultFont;
        /// <summary>
        /// PositionBelowControl, CheckTooltipPosition and DefaultFont are only stored in this stub:
        /// ShowTooltip always puts the text 16 pixels below the given point in the standard font,
        /// whereas the library uses these settings to place and draw the tooltip.
        /// </summary>
        public bool PositionBelowControl { get; set; } = true;
        public bool CheckTooltipPosition { get; set; } = true;
        public bool IsTooltipVisible => _shownOn != null;

        /// <summary>When off, tooltips show only through ShowTooltip.</summary>
        public bool Enabled
        {
            get => _enabled;
            set { _enabled = value; _tip.Active = value; }
        }

        /// <summary>Gives a control or item its tooltip; null removes it.</summary>
        public void SetSuperTooltip(IComponent component, SuperTooltipInfo info)
        {
            if (info == null)
                _infos.Remove(component);
            else
                _infos[component] = info;
            var text = info?.Joined;
            if (component is Control control)
                _tip.SetToolTip(control, text);
            else if (component is BaseItem item)
                item.Tooltip = text;
        }

        public void ShowTooltip(object component) =>
            ShowTooltip(component, Cursor.Position);

        public void ShowTooltip(object component, Point screenLocation)
        {
            if (!_infos.TryGetValue(component, out var info))
                return;
            var control = component as Control ?? (component as BaseItem)?.View?.Owner;
            if (control == null || !control.IsHandleCreated)
                return;
            HideTooltip();
            _shownOn = control;
            var show = new ToolTip();
            show.Show(info.Joined, control, control.PointToClient(screenLocation + new Size(0, 16)));
            _shown = show;
        }
        private ToolTip _shown;

        public void HideTooltip()
        {
            if (_shownOn != null && _shown != null)
            {
                _shown.Hide(_shownOn);
                _shown.Dispose();
            }
            _shown = null;
            _shownOn = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                HideTooltip();
                _tip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

namespace DevComponents.DotNetBar.Controls
{
    public class ComboBoxEx : ComboBox
    {
    }

    public class TextBoxX : TextBox
    {
        public ElementStyle Border { get; } = new ElementStyle();
        /// <summary>
        /// The watermark is stored but never drawn in this stub, whereas the library's TextBoxX
        /// shows it while the box is empty.
        /// </summary>
        public string WatermarkText { get; set; }
    }

    public class Slider : TrackBar
    {
        public Slider()
        {
            TickStyle = TickStyle.None;
        }

        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
    }

    public class GroupPanel : GroupBox
    {
        public ElementStyle Style { get; } = new ElementStyle();
        public ElementStyle StyleMouseDown { get; } = new ElementStyle();
        public ElementStyle StyleMouseOver { get; } = new ElementStyle();
        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
    }

    public class ProgressBarX : ProgressBar
    {
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
    }

    public class ListViewEx : ListView
    {
        public ElementStyle Border { get; } = new ElementStyle();
    }
}

namespace DevComponents.Editors
{
    /// <summary>An entry of a ComboBoxEx, shown by its text.</summary>
    public class ComboItem
    {
        public string Text { get; set; }
        public override string ToString() => Text;
    }
}
