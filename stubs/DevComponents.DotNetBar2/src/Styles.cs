// Stands in for DevComponents.DotNetBar (DevComponents.DotNetBar2.dll): the style objects the designer code sets.
// PanelEx, ExpandablePanel and the tab panels paint from ItemStyle; the other style values are only kept.
using System.Collections.Generic;
using System.Drawing;

namespace DevComponents.DotNetBar
{
    /// <summary>A colour given directly or by a colour-scheme part.</summary>
    public class ItemStyleColor
    {
        public Color Color { get; set; } = Color.Empty;
        public eColorSchemePart ColorSchemePart { get; set; }
    }

    /// <summary>Look of a panel: background gradient, border and text.</summary>
    public class ItemStyle
    {
        public ItemStyleColor BackColor1 { get; } = new ItemStyleColor();
        public ItemStyleColor BackColor2 { get; } = new ItemStyleColor();
        public ItemStyleColor BorderColor { get; } = new ItemStyleColor();
        public ItemStyleColor ForeColor { get; } = new ItemStyleColor();
        public StringAlignment Alignment { get; set; }
        public eBorderType Border { get; set; }
        public eBorderSide BorderSide { get; set; } = eBorderSide.All;
        public int BorderWidth { get; set; } = 1;
        public int GradientAngle { get; set; }
        public Image BackgroundImage { get; set; }

        internal void PaintBackground(Graphics g, Rectangle r)
        {
            if (r.Width <= 0 || r.Height <= 0)
                return;
            // Only the direct Color is painted. A colour given only by ColorSchemePart fills
            // nothing here, whereas DotNetBar takes that colour from its current colour scheme.
            var c1 = BackColor1.Color;
            var c2 = BackColor2.Color.IsEmpty ? c1 : BackColor2.Color;
            if (!c1.IsEmpty)
                using (var b = new System.Drawing.Drawing2D.LinearGradientBrush(r, c1, c2, GradientAngle))
                    g.FillRectangle(b, r);
            if (BackgroundImage != null)
                g.DrawImage(BackgroundImage, r);
            if (Border != eBorderType.None)
                using (var p = new Pen(BorderColor.Color.IsEmpty ? SystemColors.ControlDark : BorderColor.Color, BorderWidth))
                {
                    if ((BorderSide & eBorderSide.Left) != 0) g.DrawLine(p, r.Left, r.Top, r.Left, r.Bottom - 1);
                    if ((BorderSide & eBorderSide.Right) != 0) g.DrawLine(p, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
                    if ((BorderSide & eBorderSide.Top) != 0) g.DrawLine(p, r.Left, r.Top, r.Right - 1, r.Top);
                    if ((BorderSide & eBorderSide.Bottom) != 0) g.DrawLine(p, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
                }
        }

        internal void PaintText(Graphics g, Rectangle r, string text, Font font, Color fallback)
        {
            if (string.IsNullOrEmpty(text))
                return;
            using (var b = new SolidBrush(ForeColor.Color.IsEmpty ? fallback : ForeColor.Color))
            using (var f = new StringFormat { Alignment = Alignment, LineAlignment = StringAlignment.Center })
                g.DrawString(text, font, b, r, f);
        }
    }

    /// <summary>Look of an element (backgrounds of bars, labels, item groups); the values are kept, not drawn.</summary>
    public class ElementStyle
    {
        public string Class { get; set; } = "";
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public int BackColorGradientAngle { get; set; }
        public eColorSchemePart BackColorSchemePart { get; set; }
        public eColorSchemePart BackColor2SchemePart { get; set; }
        public Color BorderColor { get; set; }
        public eColorSchemePart BorderColorSchemePart { get; set; }
        public eStyleBorderType BorderBottom { get; set; }
        public eStyleBorderType BorderLeft { get; set; }
        public eStyleBorderType BorderRight { get; set; }
        public eStyleBorderType BorderTop { get; set; }
        public int BorderBottomWidth { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderRightWidth { get; set; }
        public int BorderTopWidth { get; set; }
        public int CornerDiameter { get; set; }
        public eCornerType CornerType { get; set; }
        public eCornerType CornerTypeTopLeft { get; set; }
        public eCornerType CornerTypeTopRight { get; set; }
        public int PaddingBottom { get; set; }
        public int PaddingLeft { get; set; }
        public int PaddingRight { get; set; }
        public int PaddingTop { get; set; }
        public Color TextColor { get; set; }
        public eColorSchemePart TextColorSchemePart { get; set; }
        public eStyleTextAlignment TextAlignment { get; set; }
        public eStyleTextAlignment TextLineAlignment { get; set; }
    }

    /// <summary>One stop of a tab background gradient.</summary>
    public class BackgroundColorBlend
    {
        public BackgroundColorBlend(Color color, float position) { Color = color; Position = position; }
        public Color Color { get; set; }
        public float Position { get; set; }
    }

    /// <summary>Colours of a tab strip; kept, not drawn.</summary>
    public class TabColorScheme
    {
        public Color TabBackground2 { get; set; }
        public Color TabPanelBackground { get; set; }
        public List<BackgroundColorBlend> TabItemBackgroundColorBlend { get; } = new List<BackgroundColorBlend>();
        public List<BackgroundColorBlend> TabItemHotBackgroundColorBlend { get; } = new List<BackgroundColorBlend>();
        public List<BackgroundColorBlend> TabItemSelectedBackgroundColorBlend { get; } = new List<BackgroundColorBlend>();
    }
}
