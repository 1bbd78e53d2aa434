// Stands in for DevComponents.DotNetBar (DevComponents.DotNetBar2.dll): the ribbon (RibbonControl, RibbonTabItem,
// RibbonPanel, Office2007RibbonForm). The quick-access items and the ribbon tabs are shown on one ToolStrip;
// the selected tab's panel fills the rest of the ribbon.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public class Office2007RibbonForm : Form
    {
    }

    /// <summary>The panel shown under a ribbon tab.</summary>
    public class RibbonPanel : Panel
    {
    }

    public class RibbonTabItem
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }
        public bool Visible { get; set; } = true;
        internal RibbonControl Owner;
        private RibbonPanel _panel;

        public RibbonPanel Panel
        {
            get => _panel;
            set { _panel = value; Owner?.ShowSelected(); }
        }
    }

    public class RibbonControl : Control, IItemHost
    {
        private readonly ToolStrip _strip = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        private readonly List<RibbonTabItem> _tabs = new List<RibbonTabItem>();
        private RibbonTabItem _selected;

        public RibbonControl()
        {
            QuickToolbarItems = new SubItemsCollection(null, this);
            Controls.Add(_strip);
        }

        public SubItemsCollection QuickToolbarItems { get; }
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public Font CaptionFont { get; set; }
        public bool CaptionVisible { get; set; }
        public Font KeyTipsFont { get; set; }
        public eDotNetBarStyle Style { get; set; }
        public int TabGroupHeight { get; set; }

        public event EventHandler SelectedRibbonTabChanged;

        public RibbonTabItem SelectedRibbonTabItem
        {
            get => _selected;
            set
            {
                if (_selected == value)
                    return;
                _selected = value;
                SelectedRibbonTabChanged?.Invoke(this, EventArgs.Empty);
                ShowSelected();
            }
        }

        /// <summary>Adds a tab without selecting it.</summary>
        public RibbonTabItem CreateRibbonTab(string text, string name)
        {
            var tab = new RibbonTabItem { Text = text, Name = name, Owner = this };
            _tabs.Add(tab);
            RebuildItems();
            return tab;
        }

        public void SelectFirstVisibleRibbonTab() => SelectedRibbonTabItem = _tabs.Find(t => t.Visible);

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is RibbonPanel)
                ShowSelected();
        }

        internal void ShowSelected()
        {
            foreach (Control control in Controls)
                if (control is RibbonPanel panel)
                {
                    panel.Visible = _selected != null && panel == _selected.Panel;
                    if (panel.Visible)
                    {
                        panel.Dock = DockStyle.Fill;
                        panel.BringToFront();
                    }
                }
            RebuildItems();
        }

        public void RebuildItems()
        {
            BaseItem.Fill(_strip.Items, QuickToolbarItems);
            foreach (var tab in _tabs)
            {
                if (!tab.Visible)
                    continue;
                var button = new ToolStripButton(tab.Text) { Checked = tab == _selected };
                button.Click += (s, e) => SelectedRibbonTabItem = tab;
                _strip.Items.Add(button);
            }
        }
    }
}
