using System;
using System.Windows.Forms;
using Xunit;
using Zalleren.Net2.Activation;
using Zalleren.Net2.Activation.Wizard;
using Zalleren.Net2.Utils;
using Zalleren.Net2.WizardFramework;

namespace Zalleren.Net2.Activation.Tests
{
    // The wizard as Net2Activator.RunActivationWizard assembles it on a machine with no product key
    // (HKLM ...\Licence is cleared first), driven through the controller's button handlers.
    public class ActivationWizardTests : IDisposable
    {
        private readonly ActivationWizard _dialog = new ActivationWizard();
        private readonly WizardController _controller = new WizardController { WizardClosingMessage = "" };

        public ActivationWizardTests()
        {
            Licencing.SaveProductKey(string.Empty);
            _controller.SetDialog(_dialog);
            WizardHelper.GetInstance.Net2Activator = new Net2Activator();
            WizardHelper.GetInstance.Controller = _controller;
        }

        public void Dispose() { _dialog.Dispose(); }

        private Control Shown => _dialog.UIRoot.Controls.Count == 1 ? _dialog.UIRoot.Controls[0] : null;

        private static void Type(Control panel, string field, string text) => panel.Controls.Find(field, true)[0].Text = text;

        [Fact]
        public void ProductKeyPage_KeepsNextOffAndStaysPut_ForABadKey()
        {
            WizardHelper.GetInstance.IsMachineWebEnabled = false;
            var productKey = new ProductKeyPanel();
            _controller.AddPanel(productKey);
            _controller.AddPanel(new DisclosurePanel());
            _controller.StartWizard();

            Type(productKey, "tbProductKey", "1234-5678-9012-3");
            Assert.False(_dialog.NavigateNext.Enabled);

            _controller.Wizard_NavigateNext(_dialog.NavigateNext, EventArgs.Empty);
            Assert.Same(productKey, Shown);
            Assert.Null(productKey.NextTargetName);
        }

        [Fact]
        public void DisclosurePage_LeadsToTheFinishStep_AndWithoutAProductKeyBackFindsNoPage()
        {
            var disclosure = new DisclosurePanel();
            _controller.AddPanel(disclosure);
            _controller.StartWizard();

            Assert.True(_dialog.NavigateNext.Enabled);
            Assert.Equal("FinishPanel", disclosure.NextTargetName);

            _controller.Wizard_NavigatePrevious(_dialog.NavigatePrevious, EventArgs.Empty);
            Assert.Same(disclosure, Shown);
        }

        [Fact]
        public void DisclosurePage_StoresTheConsentsOnNext()
        {
            var disclosure = new DisclosurePanel();
            ((CheckBox)disclosure.Controls.Find("chkDisplayBuyTokensLink", true)[0]).Checked = false;

            Assert.True(disclosure.PanelValidate());
            Assert.False(ActivationInfo.GetInstance.Details.BuyTokenUrlReq);
            Assert.True(ActivationInfo.GetInstance.Details.HasGivenDisclosureConsent);
        }

        [Fact]
        public void OfflinePage_IsBuiltWithoutInternet_AndEachStepsLinkCoversTheTextBetweenItsMarkers()
        {
            WizardHelper.GetInstance.IsMachineWebEnabled = false;
            _controller.AddPanel(new ProductKeyPanel());
            var offline = new OfflineActivationPanel();
            _controller.AddPanel(offline);
            _controller.AddPanel(new FinishPanel());
            _controller.StartWizard();

            // The string table's text for each step is its key between the markers "[*" and "*]".
            for (int step = 1; step <= 3; step++)
            {
                var link = (LinkLabel)offline.Controls.Find("lnkInstructions" + step, true)[0];
                string between = "L_OFFLINE_ACTIVATION_INSTRUCTIONS_STEP_" + step;
                Assert.Equal(between, link.Text);
                Assert.Equal(between, link.Text.Substring(link.LinkArea.Start, link.LinkArea.Length));
                Assert.Equal(between, link.Links[0].LinkData);
            }
        }

        [Theory]
        [InlineData("not-a-key")]
        [InlineData("")]
        public void InstallerKeyFormat_RefusesAnythingButAGuid(string key)
        {
            Assert.False(new Net2Activator().IsInstallerKeyFormatValid(key));
        }

        [Fact]
        public void Activation_IsRefusedOfflineAndByTheActivationServer()
        {
            var activator = new Net2Activator();
            string installerKey = Guid.NewGuid().ToString().ToUpper();

            Assert.True(activator.IsInstallerKeyFormatValid(installerKey));
            Assert.False(activator.ActivateSoftwareWithActivationKey("AAAAAAAA-BBBBBBBB-CCCCCCCC-DDDD", installerKey));
            Assert.False(activator.ActivateSoftwareWithInstallerKey(installerKey));
            Assert.False(activator.IsSoftwareActivated());
            Assert.True(activator.HasEvaluationPeriodExpired());
        }
    }
}
