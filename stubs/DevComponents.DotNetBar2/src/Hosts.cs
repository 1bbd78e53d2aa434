// Stands in for DevComponents.DotNetBar (DevComponents.DotNetBar2.dll): the controls that host items
// (Bar, ItemPanel, ContextMenuBar, ExplorerBar), built on ToolStrip and ContextMenuStrip.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>A tool or status bar showing its items on a ToolStrip.</summary>
    public class Bar : ToolStrip, IItemHost, ISupportInitialize
    {
        public Bar()
        {
            Items = new SubItemsCollection(null, this);
            GripStyle = ToolStripGripStyle.Hidden;
        }

        public new SubItemsCollection Items { get; }
        public eDotNetBarStyle Style { get; set; }
        public eGrabHandleStyle GrabHandleStyle { get; set; }
        public bool IsMaximized { get; set; }
        public bool Stretch { get; set; }

        public eBarType BarType { get; set; }

        public virtual void RebuildItems() => BaseItem.Fill(base.Items, Items);

        public void BeginInit() { }
        public void EndInit() => RebuildItems();
    }

    /// <summary>A panel listing its items, across or down.</summary>
    public class ItemPanel : ToolStrip, IItemHost, ISupportInitialize
    {
        private eOrientation _orientation;

        public ItemPanel()
        {
            Items = new SubItemsCollection(null, this);
            Dock = DockStyle.None;
            AutoSize = false;
            GripStyle = ToolStripGripStyle.Hidden;
            RenderMode = ToolStripRenderMode.System;
        }

        public new SubItemsCollection Items { get; }
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public bool ContainerControlProcessDialogKey { get; set; }
        public string LicenseKey { get; set; }

        public eOrientation LayoutOrientation
        {
            get => _orientation;
            set
            {
                _orientation = value;
                LayoutStyle = value == eOrientation.Vertical ? ToolStripLayoutStyle.VerticalStackWithOverflow : ToolStripLayoutStyle.HorizontalStackWithOverflow;
            }
        }

        public void RebuildItems() => BaseItem.Fill(base.Items, Items);

        public void BeginInit() { }
        public void EndInit() => RebuildItems();
    }

    /// <summary>Holds context menus: SetContextMenuEx makes an item's sub items a control's right-click menu.</summary>
    public class ContextMenuBar : Bar
    {
        public ContextMenuBar()
        {
            Visible = false;
        }

        public override void RebuildItems()
        {
        }

        public void SetContextMenuEx(Control control, BaseItem item)
        {
            var menu = new ContextMenuStrip();
            menu.Opening += (s, e) =>
            {
                BaseItem.Fill(menu.Items, item.SubItems);
                e.Cancel = item is ButtonItem button && !button.RaisePopupOpen() || menu.Items.Count == 0;
            };
            control.ContextMenuStrip = menu;
            control.Disposed += (s, e) => menu.Dispose();
        }
    }

    /// <summary>Groups of items under titles, one under the other.</summary>
    public class ExplorerBar : Panel, IItemHost, ISupportInitialize
    {
        public ExplorerBar()
        {
            Groups = new SubItemsCollection(null, this);
            AutoScroll = true;
        }

        public SubItemsCollection Groups { get; }
        public ElementStyle BackStyle { get; } = new ElementStyle();
        public eExplorerBarStockStyle StockStyle { get; set; }
        /// <summary>
        /// GroupImages, Images, StockStyle and ThemeAware are only stored in this stub, which draws
        /// each group as a bold label over a plain ToolStrip.
        /// </summary>
        public ImageList GroupImages { get; set; }
        public ImageList Images { get; set; }
        public bool ThemeAware { get; set; }

        public void RebuildItems()
        {
            SuspendLayout();
            // The old lists are disposed without their items, whose views are built anew.
            while (Controls.Count > 0)
            {
                var old = Controls[0];
                (old as ToolStrip)?.Items.Clear();
                old.Dispose();
            }
            // Docked controls stack from the last added, so the groups are added last to first.
            for (var i = Groups.Count - 1; i >= 0; i--)
            {
                var group = Groups[i];
                if (!group.Visible)
                    continue;
                var list = new ToolStrip
                {
                    Dock = DockStyle.Top,
                    LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow,
                    GripStyle = ToolStripGripStyle.Hidden,
                    RenderMode = ToolStripRenderMode.System,
                    Visible = ((ExplorerBarGroupItem)group).Expanded
                };
                BaseItem.Fill(list.Items, group.SubItems);
                var title = new Label { Text = group.Text, Dock = DockStyle.Top, Font = new Font(Font, FontStyle.Bold), Height = 22, TextAlign = ContentAlignment.MiddleLeft };
                // Clicking a title only hides or shows the list. The group's Expanded keeps its
                // old value and is read again only on the next rebuild, whereas in the library
                // expanding or collapsing a group changes Expanded.
                title.Click += (s, e) => list.Visible = !list.Visible;
                Controls.Add(list);
                Controls.Add(title);
            }
            ResumeLayout();
        }

        public void BeginInit() { }
        public void EndInit() => RebuildItems();
    }
}
