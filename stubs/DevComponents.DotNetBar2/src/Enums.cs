// Stands in for DevComponents.DotNetBar (DevComponents.DotNetBar2.dll): the enumerations its callers name.
// Only the members the callers use, plus the default a property starts from.
using System;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eBarType { Toolbar, StatusBar }
    [Flags] public enum eBorderSide { None = 0, Left = 1, Right = 2, Top = 4, Bottom = 8, All = Left | Right | Top | Bottom }
    public enum eBorderType { None, SingleLine, Sunken, RaisedInner }
    public enum eButtonColor { Default, OrangeWithBackground }
    public enum eButtonStyle { Default, ImageAndText }
    public enum eCollapseDirection { BottomToTop, RightToLeft }
    public enum eColorSchemePart
    {
        None, BarBackground, BarBackground2, BarDockedBorder, ItemBackground, ItemBorder, ItemHotBackground,
        ItemHotBackground2, ItemHotBorder, ItemHotText, ItemPressedBackground, ItemPressedBackground2,
        ItemPressedBorder, ItemPressedText, ItemText, PanelBackground, PanelBackground2, PanelBorder, PanelText
    }
    public enum eCornerType { Square, Rounded }
    public enum eDotNetBarStyle { Office2003, Office2007, StyleManagerControlled }
    public enum eExplorerBarStockStyle { RoundRectangle }
    public enum eGrabHandleStyle { None }
    public enum eHorizontalItemsAlignment { Left, Right }
    public enum eHotTrackingStyle { Image, Color }
    public enum eItemAlignment { Near, Far, FarLeft }
    public enum eMenuVisibility { VisibleAlways }
    public enum eOrientation { Horizontal, Vertical }
    // Each shortcut carries the key chord it stands for.
    public enum eShortcut { None = 0, CtrlB = Keys.Control | Keys.B, CtrlI = Keys.Control | Keys.I, CtrlU = Keys.Control | Keys.U }
    public enum eStyleBorderType { None, Solid }
    public enum eStyleTextAlignment { Near, Center }
    public enum eTabCloseButtonPosition { Right }
    public enum eTabLayoutType { FixedWithNavigationBox, SingleLineFit }
    public enum eTabStripAlignment { Top, Bottom }
    public enum eTabStripStyle { Metro, Office2007Dock }
    public enum eTooltipColor { Gray, Lemon, Fairfield }
}
