// Stands in for DevComponents.DotNetBar (DevComponents.DotNetBar2.dll): TabControl, TabItem and TabControlPanel.
// The tabs are buttons on a ToolStrip; each tab's attached panel is a child of the control and only the
// selected tab's panel is shown.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public class TabItem : Component
    {
        private string _text;
        private bool _visible = true;
        internal TabControl Owner;

        public TabItem() { }
        public TabItem(IContainer container) => container?.Add(this);

        public string Name { get; set; }
        public object Tag { get; set; }
        public Control AttachedControl { get; set; }

        public string Text
        {
            get => _text;
            set { _text = value; Owner?.RebuildStrip(); }
        }

        public bool Visible
        {
            get => _visible;
            set { _visible = value; Owner?.RebuildStrip(); }
        }

        public event EventHandler Click;

        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The panel a tab shows.</summary>
    public class TabControlPanel : PanelEx
    {
        public TabItem TabItem { get; set; }
    }

    public class TabsCollection : CollectionBase
    {
        private readonly TabControl _owner;

        internal TabsCollection(TabControl owner) => _owner = owner;

        public TabItem this[int index] => (TabItem)List[index];
        public TabItem this[string name] => List.Cast<TabItem>().FirstOrDefault(t => t.Name == name);

        public int Add(TabItem tab) => List.Add(tab);
        public void Remove(TabItem tab) => List.Remove(tab);
        public bool Contains(TabItem tab) => List.Contains(tab);
        public int IndexOf(TabItem tab) => List.IndexOf(tab);
        public void CopyTo(TabItem[] array, int index) => List.CopyTo(array, index);

        protected override void OnInsertComplete(int index, object value)
        {
            ((TabItem)value).Owner = _owner;
            _owner.TabsChanged();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            ((TabItem)value).Owner = null;
            _owner.TabsChanged();
        }

        protected override void OnClearComplete() => _owner.TabsChanged();
    }

    public class TabStripActionEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class TabStrip
    {
        public delegate void UserActionEventHandler(object sender, TabStripActionEventArgs e);
    }

    public class TabControl : Control, ISupportInitialize
    {
        private readonly ToolStrip _strip = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, RenderMode = ToolStripRenderMode.System };
        private TabItem _selected;

        public TabControl()
        {
            // DotNetBar's tab control takes a transparent background, as the designers set it.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            Tabs = new TabsCollection(this);
            Controls.Add(_strip);
        }

        public TabsCollection Tabs { get; }
        public TabColorScheme ColorScheme { get; } = new TabColorScheme();
        public bool AutoCloseTabs { get; set; }
        public bool CanReorderTabs { get; set; }
        public bool CloseButtonOnTabsAlwaysDisplayed { get; set; }
        public bool CloseButtonOnTabsVisible { get; set; }
        public eTabCloseButtonPosition CloseButtonPosition { get; set; }
        public Image TabCloseButtonNormal { get; set; }
        public Font SelectedTabFont { get; set; }
        public eTabStripStyle Style { get; set; }
        public eTabLayoutType TabLayoutType { get; set; }

        public eTabStripAlignment TabAlignment
        {
            get => _strip.Dock == DockStyle.Bottom ? eTabStripAlignment.Bottom : eTabStripAlignment.Top;
            set => _strip.Dock = value == eTabStripAlignment.Bottom ? DockStyle.Bottom : DockStyle.Top;
        }

        public bool TabsVisible
        {
            get => _strip.Visible;
            set => _strip.Visible = value;
        }

        /// <summary>Raised when a tab's close button is pressed; Cancel keeps the tab.</summary>
        public event TabStrip.UserActionEventHandler TabItemClose;
        public event EventHandler SelectedTabChanged;

        public TabItem SelectedTab
        {
            get => _selected;
            set
            {
                if (_selected == value)
                    return;
                _selected = value;
                ShowSelected();
                SelectedTabChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int SelectedTabIndex
        {
            get => _selected == null ? -1 : Tabs.IndexOf(_selected);
            set => SelectedTab = value >= 0 && value < Tabs.Count ? Tabs[value] : null;
        }

        internal void TabsChanged()
        {
            if (_selected != null && !Tabs.Contains(_selected))
                _selected = null;
            if (_selected == null && Tabs.Count > 0)
                _selected = Tabs[0];
            ShowSelected();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control != _strip)
                ShowSelected();
        }

        private void ShowSelected()
        {
            foreach (Control control in Controls)
                if (control != _strip)
                    control.Visible = _selected != null && control == _selected.AttachedControl;
            _selected?.AttachedControl?.BringToFront();
            RebuildStrip();
        }

        internal void RebuildStrip()
        {
            _strip.Items.Clear();
            foreach (TabItem tab in Tabs)
            {
                if (!tab.Visible)
                    continue;
                var button = new ToolStripButton(tab.Text) { Checked = tab == _selected };
                if (tab == _selected && SelectedTabFont != null)
                    button.Font = SelectedTabFont;
                button.Click += (s, e) => { SelectedTab = tab; tab.RaiseClick(); };
                _strip.Items.Add(button);
                // The close button shows on the selected tab, or on every tab when always displayed.
                if (CloseButtonOnTabsVisible && (tab == _selected || CloseButtonOnTabsAlwaysDisplayed))
                {
                    var close = new ToolStripButton("×");
                    close.Click += (s, e) => CloseTab(tab);
                    _strip.Items.Add(close);
                }
            }
        }

        private void CloseTab(TabItem tab)
        {
            var args = new TabStripActionEventArgs();
            TabItemClose?.Invoke(this, args);
            if (args.Cancel || !AutoCloseTabs)
                return;
            var panel = tab.AttachedControl;
            Tabs.Remove(tab);
            if (panel != null)
            {
                Controls.Remove(panel);
                panel.Dispose();
            }
        }

        public void BeginInit() { }
        public void EndInit() => ShowSelected();
    }
}
