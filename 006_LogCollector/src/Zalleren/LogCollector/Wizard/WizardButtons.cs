using System;

namespace Zalleren.LogCollector.Wizard
{
	/// <summary>
	/// The wizard buttons a page enables; pages combine them, e.g. Back | Next.
	/// </summary>
	[Flags]
	public enum WizardButtons
	{
		None = 0,
		Back = 1,
		Next = 2
	}
}
