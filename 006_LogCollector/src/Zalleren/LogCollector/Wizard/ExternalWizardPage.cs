using System.Windows.Forms;

namespace Zalleren.LogCollector.Wizard
{
	/// <summary>
	/// A wizard page (welcome, complete) with a picture sidebar down its left side.
	/// </summary>
	public class ExternalWizardPage : WizardPage
	{
		protected WizardSidebar Sidebar;

		public ExternalWizardPage()
		{
			Sidebar = new WizardSidebar();
			Sidebar.Dock = DockStyle.Left;
			Controls.Add(Sidebar);
		}
	}
}
