/*
 * A combo box that lists five pen dash styles by name and draws each entry as a two-pixel black
 * line in that style. Its layout handler rebuilds the list on every layout pass and keeps the
 * current choice when it is still listed, while drawing parses each item's text back into a
 * DashStyle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevComponents.DotNetBar.Controls;

namespace Zalleren.Net2.CardDesigner
{
	internal class ComboLineStyle : ComboBoxEx
	{
		private static readonly log4net.ILog _logger = log4net.LogManager
			.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public ComboLineStyle()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			// OwnerDrawFixed makes OnDrawItem paint every entry, so entries show as lines instead
			// of text.
			this.DrawMode = DrawMode.OwnerDrawFixed;
			this.DoubleBuffered = true;
			InitializeComponent();
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			string item = "";
			DashStyle style = DashStyle.Solid;
			// Index -1 means no item to draw, and text that is not a DashStyle name also leaves
			// the default Solid.
			if ((!(e.Index == -1)))
			{
				item = Items[e.Index].ToString();
				if (((System.Enum.IsDefined(typeof(DashStyle), item) == true)))
				{
					style = (DashStyle)(System.Enum.Parse(typeof(DashStyle), item));
				}
			}
			Pen p = new Pen(Brushes.Black);
			Rectangle b = e.Bounds;
			e.DrawBackground();
			p.Width = 2;
			p.DashStyle = style;
			// The line spans the full width at mid-height, so bounds with Top 20 and Height 15
			// draw at y = 27.
			e.Graphics.DrawLine(p, new Point(b.Left, (b.Top + b.Height / 2)),
				new Point(b.Right, (b.Top + b.Height / 2)));
			e.DrawFocusRectangle();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Layout += new LayoutEventHandler(ComboLineStyle_Layout);
			this.ResumeLayout(false);
		}

		private void ComboLineStyle_Layout(object sender, LayoutEventArgs e)
		{
			object selected = this.SelectedItem;
			// Clearing drops the selection, so the previous item is saved first and reselected if
			// an equal name such as "Dash" is added back.
			this.Items.Clear();
			this.Items.Add(((DashStyle)DashStyle.Solid).ToString());
			this.Items.Add(((DashStyle)DashStyle.Dot).ToString());
			this.Items.Add(((DashStyle)DashStyle.Dash).ToString());
			this.Items.Add(((DashStyle)DashStyle.DashDot).ToString());
			this.Items.Add(((DashStyle)DashStyle.DashDotDot).ToString());
			if (selected != null && this.Items.Contains(selected))
			{
				this.SelectedItem = selected;
			}
		}
	}
}
