using System.ComponentModel;

namespace Zalleren.LogCollector.Wizard
{
	/// <summary>
	/// Raised by Back and Next: NewPage holds the type name of the page the wizard goes to; a
	/// handler may name another page or cancel the move.
	/// </summary>
	public class WizardPageEventArgs : CancelEventArgs
	{
		public string NewPage { get; set; }
	}
}
