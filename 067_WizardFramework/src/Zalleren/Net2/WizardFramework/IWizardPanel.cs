namespace Zalleren.Net2.WizardFramework
{
    /// <summary>
    /// A panel the WizardController shows inside the dialog's UI root.
    /// </summary>
    public interface IWizardPanel
    {
        bool PanelValidate();

        void SetActive();

        bool ShowNavigatePrevious { get; }

        bool ShowNavigateNext { get; }

        bool ShowNavigateFinish { get; }
    }
}
