using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalleren.Net2.WizardFramework;

namespace Zalleren.Net2.Activation.Wizard
{
    /// <summary>
    /// Base of the activation wizard's panels: a title above the client area the panels fill, with
    /// named navigation from DesignablePanelWithNavigation.
    /// </summary>
    public class WizardPageBase : DesignablePanelWithNavigation
    {
        private readonly Label lblScreenTitle;

        protected internal Panel ClientAreaPanel;

        public WizardPageBase()
        {
            lblScreenTitle = new Label { Dock = DockStyle.Top, Height = 32, Font = new Font("Arial", 12F, FontStyle.Bold), Name = "lblScreenTitle" };
            ClientAreaPanel = new Panel { Dock = DockStyle.Fill, Name = "ClientAreaPanel" };
            Controls.Add(ClientAreaPanel);
            Controls.Add(lblScreenTitle);
            Size = new Size(528, 290);
        }

        [Browsable(true), Category("Wizard")]
        public string ScreenTitle
        {
            get { return lblScreenTitle.Text; }
            set { lblScreenTitle.Text = value; }
        }
    }
}
