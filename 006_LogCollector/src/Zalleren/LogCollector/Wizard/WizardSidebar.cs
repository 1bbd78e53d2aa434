/*
 * Sidebar user control that docks itself, sets control style flags and shows an image from an
 * embedded resource as its background.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;



namespace Zalleren.LogCollector.Wizard
{
	public class WizardSidebar : UserControl
	{
		private Container components;
		public WizardSidebar()
		{
			Dock = (DockStyle)DataAccess.GetInt(43);
			SetStyle((ControlStyles)DataAccess.GetInt(686), DataAccess.GetInt(0) != 0);
			// Bitmap(Type, string) reads a manifest resource scoped to this type's namespace, so
			// the looked-up name must match an embedded resource.
			var bitmap = new Bitmap(GetType(), ResourceLookup.ay(DataAccess.GetInt(730)));
			InitializeComponent();
			BackgroundImage = bitmap;
		}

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
			Name = ResourceLookup.ay(DataAccess.GetInt(731));
			Size = new Size(DataAccess.GetInt(506), DataAccess.GetInt(23));
		}
	}
}
