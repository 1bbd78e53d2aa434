/*
 * Builds the wizard window in code: a fill panel that hosts the current page, and a bottom row of
 * Back, Next and Finish buttons. It then assigns these four controls to the dialog base that
 * drives navigation.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalleren.Net2.Language;
using Zalleren.Net2.WizardFramework;

namespace Zalleren.Net2.Activation.Wizard
{
    /// <summary>
    /// The activation wizard's dialog: the panel area and the Back, Next and Finish buttons the
    /// WizardController drives.
    /// </summary>
    public class ActivationWizard : DesignableWizardDialog
    {
        public ActivationWizard()
        {
            // Right-to-left flow puts the first button added, Finish, at the right edge, with Next
            // and then Back to its left.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
            var finish = new Button { Name = "btnFinish", Text = Lang.LoadString("Finish") };
            var next = new Button { Name = "btnNext", Text = Lang.LoadString("Next") };
            var previous = new Button { Name = "btnPrevious", Text = Lang.LoadString("Back") };
            buttons.Controls.AddRange(new Control[] { finish, next, previous });
            var root = new Panel { Dock = DockStyle.Fill, Name = "pnlUIRoot" };
            // The fill panel is added before the row, so docking places the 40-pixel row first and
            // the panel takes the rest.
            Controls.Add(root);
            Controls.Add(buttons);

            NavigatePreviousControl = previous;
            NavigateNextControl = next;
            NavigateFinishControl = finish;
            UIRootControl = root;

            // 330 is the 290-pixel height of a WizardPageBase plus the 40-pixel button row.
            ClientSize = new Size(528, 330);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = Lang.LoadString(33);
        }
    }
}
