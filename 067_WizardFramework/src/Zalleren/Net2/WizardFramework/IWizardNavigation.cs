namespace Zalleren.Net2.WizardFramework
{
    /// <summary>
    /// A panel that names itself and the panels before and after it, so the controller can
    /// navigate by name instead of list order.
    /// </summary>
    public interface IWizardNavigation
    {
        bool SupportNamedNavigation { get; }

        string NavigateName { get; }

        string NavigatePreviousTarget { get; }

        string NavigateNextTarget { get; }
    }
}
