using System.Windows.Forms;

namespace Zalleren.Net2.WizardFramework
{
    /// <summary>
    /// The dialog a WizardController drives: its three navigation buttons, the control the
    /// panels are shown in, and its visibility.
    /// </summary>
    public interface IWizardDialog
    {
        Control NavigatePrevious { get; }

        Control NavigateNext { get; }

        Control NavigateFinish { get; }

        Control UIRoot { get; }

        bool Display { get; set; }
    }
}
