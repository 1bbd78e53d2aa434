using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zalleren.LogCollector.Wizard
{
	/// <summary>
	/// A page of the WizardSheet. The sheet raises SetActive when the page is shown and
	/// WizardBack/WizardNext when the buttons are pressed.
	/// </summary>
	public class WizardPage : UserControl
	{
		public event CancelEventHandler SetActive;

		public event EventHandler<WizardPageEventArgs> WizardBack;

		public event EventHandler<WizardPageEventArgs> WizardNext;

		protected WizardSheet GetWizard()
		{
			return (WizardSheet)ParentForm;
		}

		protected void SetWizardButtons(WizardButtons buttons)
		{
			GetWizard().SetWizardButtons(buttons);
		}

		protected void PressButton(WizardButtons buttons)
		{
			GetWizard().PressButton(buttons);
		}

		internal void OnSetActive(CancelEventArgs e)
		{
			SetActive?.Invoke(this, e);
		}

		internal void OnWizardBack(WizardPageEventArgs e)
		{
			WizardBack?.Invoke(this, e);
		}

		internal void OnWizardNext(WizardPageEventArgs e)
		{
			WizardNext?.Invoke(this, e);
		}
	}
}
