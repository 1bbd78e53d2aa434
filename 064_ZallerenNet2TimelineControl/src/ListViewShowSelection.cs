/*
 * Recolors list rows as their selection changes: a selected item and all of its subitems turn a
 * fixed light gray, and a deselected one returns to white.
 */
using DevComponents.DotNetBar.Controls;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Zalleren.Net2.Timeline.Control
{
    public class ListViewShowSelection : ListViewEx
    {
        protected override void OnItemSelectionChanged(ListViewItemSelectionChangedEventArgs e)
        {
            // The base call raises ItemSelectionChanged, so handlers run before the recoloring
            // below.
            base.OnItemSelectionChanged(e);
            Color item = Color.FromArgb(170, 171, 172);
            if (!e.Item.Selected)
            {
                e.Item.BackColor = Color.White;
                // Subitems get their own color too, so the row stays uniform even when
                // UseItemStyleForSubItems is false.
                foreach (ListViewItem.ListViewSubItem subItem in e.Item.SubItems)
                {
                    subItem.BackColor = Color.White;
                }
            }
            else
            {
                e.Item.BackColor = item;
                foreach (ListViewItem.ListViewSubItem listViewSubItem in e.Item.SubItems)
                {
                    listViewSubItem.BackColor = item;
                }
            }
        }
    }
}
