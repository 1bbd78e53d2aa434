// Stands in for DevComponents.DotNetBar (DevComponents.DotNetBar2.dll): the menu and toolbar items.
// An item is a component; the control hosting it (Bar, ItemPanel, ExplorerBar, RibbonControl, ContextMenuBar)
// shows it as a standard ToolStripItem built by CreateView, and rebuilds its views when the item tree changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>A control that shows items and rebuilds their views when the item tree changes.</summary>
    internal interface IItemHost
    {
        void RebuildItems();
    }

    public class BaseItem : Component
    {
        private string _text;
        private bool _enabled = true, _visible = true;
        private string _tooltip;
        internal ToolStripItem View;

        public BaseItem()
        {
            SubItems = new SubItemsCollection(this);
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public bool BeginGroup { get; set; }
        public bool CanCustomize { get; set; }
        public bool AutoCollapseOnClick { get; set; } = true;
        public eItemAlignment ItemAlignment { get; set; }
        public Cursor Cursor { get; set; }
        public int Width { get; set; }
        public BaseItem Parent { get; internal set; }
        public SubItemsCollection SubItems { get; }
        internal IItemHost Host;

        public virtual string Text
        {
            get => _text;
            set { _text = value; if (View != null) View.Text = value; }
        }

        public bool Enabled
        {
            get => _enabled;
            set { _enabled = value; if (View != null) View.Enabled = value; }
        }

        public bool Visible
        {
            get => _visible;
            set { _visible = value; if (View != null) View.Available = value; }
        }

        public string Tooltip
        {
            get => _tooltip;
            set { _tooltip = value; if (View != null) View.ToolTipText = value; }
        }

        /// <summary>The size the item is shown at (zero before it is shown).</summary>
        public Size Size => View?.Size ?? Size.Empty;

        public event EventHandler Click;
        public event MouseEventHandler MouseMove;

        /// <summary>Closes the open popups of the item and its sub items.</summary>
        public static void CollapseAll(BaseItem item)
        {
            (item.View as ToolStripDropDownItem)?.HideDropDown();
            foreach (BaseItem sub in item.SubItems)
                CollapseAll(sub);
        }

        /// <summary>Called when the item tree below the host changes: the host builds its views again.</summary>
        internal void TreeChanged()
        {
            var root = this;
            while (root.Parent != null)
                root = root.Parent;
            root.Host?.RebuildItems();
        }

        /// <summary>The standard items that show this item (several for a container).</summary>
        internal virtual IEnumerable<ToolStripItem> CreateViews()
        {
            var view = CreateView();
            if (view == null)
                yield break;
            View = view;
            view.Name = Name;
            view.Text = Text;
            view.Enabled = Enabled;
            view.Available = Visible;
            view.ToolTipText = Tooltip;
            view.Tag = this;
            if (ItemAlignment != eItemAlignment.Near)
                view.Alignment = ToolStripItemAlignment.Right;
            view.Click += (s, e) => OnClick(e);
            view.MouseMove += (s, e) => MouseMove?.Invoke(this, e);
            if (BeginGroup)
                yield return new ToolStripSeparator();
            yield return view;
        }

        internal virtual ToolStripItem CreateView() => new ToolStripLabel();

        protected virtual void OnClick(EventArgs e) => Click?.Invoke(this, e);

        /// <summary>Builds the views of a list of items into a standard item collection.</summary>
        internal static void Fill(ToolStripItemCollection target, IEnumerable items)
        {
            target.Clear();
            foreach (BaseItem item in items)
                foreach (var view in item.CreateViews())
                    target.Add(view);
        }
    }

    public class SubItemsCollection : CollectionBase
    {
        private readonly BaseItem _owner;
        private readonly IItemHost _host;

        internal SubItemsCollection(BaseItem owner, IItemHost host = null)
        {
            _owner = owner;
            _host = host;
        }

        public BaseItem this[int index] => (BaseItem)List[index];
        public BaseItem this[string name] => List.Cast<BaseItem>().FirstOrDefault(i => i.Name == name);

        public int Add(BaseItem item) => List.Add(item);
        public void AddRange(BaseItem[] items)
        {
            foreach (var item in items)
                InnerList.Add(item);
            OnChanged(items);
        }
        public void Remove(BaseItem item) => List.Remove(item);
        public bool Contains(BaseItem item) => List.Contains(item);

        protected override void OnInsertComplete(int index, object value) => OnChanged(new[] { (BaseItem)value });
        protected override void OnRemoveComplete(int index, object value) { ((BaseItem)value).Parent = null; OnChanged(new BaseItem[0]); }
        protected override void OnClearComplete() => OnChanged(new BaseItem[0]);

        private void OnChanged(IEnumerable<BaseItem> added)
        {
            foreach (var item in added)
            {
                item.Parent = _owner;
                item.Host = _host;
            }
            if (_owner != null)
                _owner.TreeChanged();
            else
                _host?.RebuildItems();
        }
    }

    /// <summary>Handler of PopupOpen.</summary>
    public class DotNetBarManager
    {
        public delegate void PopupOpenEventHandler(object sender, PopupOpenEventArgs e);
    }

    public class PopupOpenEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
        public bool Handled { get; set; }
        public char KeyChar { get; set; }
    }

    public class ShortcutsCollection : List<eShortcut>
    {
    }

    public class ButtonItem : BaseItem
    {
        private bool _checked;
        private Image _image;
        private Icon _icon;

        public ButtonItem() { }
        public ButtonItem(string name, string text) { Name = name; Text = text; }

        public eButtonStyle ButtonStyle { get; set; }
        public eButtonColor ColorTable { get; set; }
        public eHotTrackingStyle HotTrackingStyle { get; set; }
        public bool AutoExpandOnClick { get; set; }
        public int ImagePaddingHorizontal { get; set; }
        public int ImagePaddingVertical { get; set; }
        public int SubItemsExpandWidth { get; set; }
        public bool ShowSubItems { get; set; } = true;
        public ShortcutsCollection Shortcuts { get; } = new ShortcutsCollection();

        public bool Checked
        {
            get => _checked;
            set { _checked = value; if (View is ToolStripMenuItem m) m.Checked = value; }
        }

        public Image Image
        {
            get => _image;
            set { _image = value; if (View != null) View.Image = ShownImage; }
        }

        public Icon Icon
        {
            get => _icon;
            set { _icon = value; if (View != null) View.Image = ShownImage; }
        }

        private Image ShownImage => _image ?? _icon?.ToBitmap();

        /// <summary>Raised before the sub items drop down; Cancel keeps them closed.</summary>
        public event DotNetBarManager.PopupOpenEventHandler PopupOpen;

        /// <summary>Drops the sub items down at a screen point.</summary>
        public virtual void Popup(Point screenPoint)
        {
            var menu = new ContextMenuStrip();
            Fill(menu.Items, SubItems);
            if (RaisePopupOpen())
                menu.Show(screenPoint);
        }

        internal bool RaisePopupOpen()
        {
            var e = new PopupOpenEventArgs();
            PopupOpen?.Invoke(this, e);
            return !e.Cancel;
        }

        internal override ToolStripItem CreateView()
        {
            var view = new ToolStripMenuItem { Image = ShownImage, Checked = Checked };
            // Only the first shortcut in the collection becomes the menu item's ShortcutKeys; any
            // further ones are ignored in this stub.
            if (Shortcuts.Count > 0)
                view.ShortcutKeys = (Keys)Shortcuts[0];
            if (ShowSubItems && SubItems.Count > 0)
            {
                Fill(view.DropDownItems, SubItems);
                view.DropDown.Opening += (s, e) => e.Cancel = !RaisePopupOpen();
            }
            return view;
        }
    }

    /// <summary>The round application button of a ribbon; its sub items are its menu.</summary>
    public class Office2007StartButton : ButtonItem
    {
    }

    /// <summary>The quick-access customise button of a ribbon; shows nothing here.</summary>
    public class QatCustomizeItem : BaseItem
    {
        internal override IEnumerable<ToolStripItem> CreateViews() { yield break; }
    }

    public class LabelItem : BaseItem
    {
        public eBorderType BorderType { get; set; }

        internal override ToolStripItem CreateView() => new ToolStripLabel();
    }

    /// <summary>Groups its sub items; they are shown in its place.</summary>
    public class ItemContainer : BaseItem
    {
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public eOrientation LayoutOrientation { get; set; }
        public eHorizontalItemsAlignment HorizontalItemAlignment { get; set; }
        public int ItemSpacing { get; set; }
        public Size MinimumSize { get; set; }

        /// <summary>
        /// LayoutOrientation, ItemSpacing, MinimumSize and HorizontalItemAlignment are ignored
        /// here. The sub items run in the host's own direction, whereas the library lays them out
        /// inside the container by these settings.
        /// </summary>
        internal override IEnumerable<ToolStripItem> CreateViews()
        {
            if (BeginGroup)
                yield return new ToolStripSeparator();
            foreach (BaseItem item in SubItems)
                foreach (var view in item.CreateViews())
                    yield return view;
        }
    }

    /// <summary>Shows any control as an item; the control can be replaced while shown.</summary>
    public class ControlContainerItem : BaseItem
    {
        private Control _control;
        private readonly Panel _holder = new Panel { Margin = Padding.Empty };

        public bool AllowItemResize { get; set; }
        public eMenuVisibility MenuVisibility { get; set; }

        public Control Control
        {
            get => _control;
            set
            {
                _control = value;
                _holder.Controls.Clear();
                if (value == null)
                    return;
                _holder.Size = value.Size;
                value.Dock = DockStyle.Fill;
                _holder.Controls.Add(value);
                if (View != null)
                    View.Size = _holder.Size;
            }
        }

        internal override ToolStripItem CreateView()
        {
            _holder.Parent?.Controls.Remove(_holder);
            return new ToolStripControlHost(_holder) { AutoSize = false, Size = _holder.Size };
        }
    }

    public class SliderItem : BaseItem
    {
        private readonly TrackBar _track = new TrackBar { TickStyle = TickStyle.None, AutoSize = false, Height = 22 };

        public SliderItem()
        {
            _track.ValueChanged += (s, e) => ValueChanged?.Invoke(this, e);
        }

        public int Minimum { get => _track.Minimum; set => _track.Minimum = value; }
        public int Maximum { get => _track.Maximum; set => _track.Maximum = value; }
        public int Value { get => _track.Value; set => _track.Value = value; }
        public int Step { get => _track.SmallChange; set => _track.SmallChange = value; }
        /// <summary>
        /// ClickRepeatInterval and TrackMarker are only stored in this stub; the track bar does not
        /// use them.
        /// </summary>
        public int ClickRepeatInterval { get; set; }
        public bool TrackMarker { get; set; }

        public event EventHandler ValueChanged;

        internal override ToolStripItem CreateView()
        {
            _track.Parent?.Controls.Remove(_track);
            // A Width of 0 gives 100 pixels, and any Width over 150 is cut to 150 (200 becomes
            // 150), so the Width that is set is not always the width that is shown.
            return new ToolStripControlHost(_track) { AutoSize = false, Width = Math.Min(Width > 0 ? Width : 100, 150) };
        }
    }

    /// <summary>A combo box shown as an item.</summary>
    public class ComboBoxItem : BaseItem
    {
        public ComboBoxItem()
        {
            ComboBoxEx.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>An entry of another combo box (064's department list), shown by its Text.</summary>
        public ComboBoxItem(string text)
        {
            ComboBoxEx.DropDownStyle = ComboBoxStyle.DropDown;
            Text = text;
        }

        public Controls.ComboBoxEx ComboBoxEx { get; } = new Controls.ComboBoxEx();
        public ComboBox.ObjectCollection Items => ComboBoxEx.Items;
        public int ComboWidth { get => ComboBoxEx.Width; set => ComboBoxEx.Width = value; }
        public int DropDownHeight { get => ComboBoxEx.DropDownHeight; set => ComboBoxEx.DropDownHeight = value; }
        public int DropDownWidth { get => ComboBoxEx.DropDownWidth; set => ComboBoxEx.DropDownWidth = value; }
        public int ItemHeight { get => ComboBoxEx.ItemHeight; set => ComboBoxEx.ItemHeight = value; }
        public int SelectedIndex { get => ComboBoxEx.SelectedIndex; set => ComboBoxEx.SelectedIndex = value; }
        public object SelectedItem { get => ComboBoxEx.SelectedItem; set => ComboBoxEx.SelectedItem = value; }

        public override string Text
        {
            get => ComboBoxEx.Text;
            set => ComboBoxEx.Text = value;
        }

        /// <summary>Fills the list with the installed font families.</summary>
        public bool FontCombo
        {
            get => _fontCombo;
            set
            {
                _fontCombo = value;
                if (value)
                    foreach (var family in FontFamily.Families)
                        Items.Add(family.Name);
            }
        }
        private bool _fontCombo;

        internal override IEnumerable<ToolStripItem> CreateViews()
        {
            ComboBoxEx.Parent?.Controls.Remove(ComboBoxEx);
            var view = new ToolStripControlHost(ComboBoxEx) { Name = Name, Tag = this };
            View = view;
            if (BeginGroup)
                yield return new ToolStripSeparator();
            yield return view;
        }
    }

    /// <summary>A button that picks a colour with the standard colour dialog.</summary>
    public class ColorPickerDropDown : ButtonItem
    {
        public Color SelectedColor { get; set; } = Color.Black;
        public Color HotForeColor { get; set; }

        public event EventHandler SelectedColorChanged;

        /// <summary>
        /// Opens the modal standard colour dialog and ignores screenPoint, whereas the library
        /// drops a colour palette down from the button. SelectedColorChanged fires only when the
        /// dialog ends with OK, and every click of the button opens the dialog again.
        /// </summary>
        public override void Popup(Point screenPoint)
        {
            using (var dialog = new ColorDialog { Color = SelectedColor, FullOpen = true })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                SelectedColor = dialog.Color;
            }
            SelectedColorChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Popup(Cursor.Position);
        }
    }

    /// <summary>A titled group of an ExplorerBar; its sub items are listed under the title.</summary>
    public class ExplorerBarGroupItem : BaseItem
    {
        public ElementStyle BackStyle { get; } = new ElementStyle();
        public ElementStyle TitleStyle { get; } = new ElementStyle();
        public ElementStyle TitleHotStyle { get; } = new ElementStyle();
        public eExplorerBarStockStyle StockStyle { get; set; }
        /// <summary>
        /// Expanded is only read when the ExplorerBar rebuilds, so setting it on a group that is
        /// already shown changes nothing until then; in the library, setting it expands or
        /// collapses the group.
        /// </summary>
        public bool Expanded { get; set; }

        /// <summary>The title is a control of the bar, so a new text rebuilds the bar.</summary>
        public override string Text
        {
            get => base.Text;
            set { base.Text = value; TreeChanged(); }
        }
    }
}
