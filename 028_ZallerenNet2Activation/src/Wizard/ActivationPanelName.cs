namespace Zalleren.Net2.Activation.Wizard
{
    /// <summary>
    /// Navigation names of the activation wizard's panels (each panel's Name). A name no added panel
    /// carries makes the controller finish on Next and stay put on Previous. Disclosure names the
    /// step the disclosure panel leads to.
    /// </summary>
    public static class ActivationPanelName
    {
        public const string Welcome = "WelcomePanel";
        public const string ProductKey = "ProductKeyPanel";
        public const string CustomizeProduct = "ProductKeyPanel";
        public const string InstallerKey = "NewInstallerPanel";
        public const string Disclosure = "FinishPanel";
        public const string DonePageName = "DonePanel";
    }
}
