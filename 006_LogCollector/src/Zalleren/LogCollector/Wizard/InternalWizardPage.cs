namespace Zalleren.LogCollector.Wizard
{
	/// <summary>
	/// A wizard page with a banner across its top.
	/// </summary>
	public class InternalWizardPage : WizardPage
	{
		protected WizardBanner Banner;

		public InternalWizardPage()
		{
			Banner = new WizardBanner();
			Controls.Add(Banner);
		}
	}
}
