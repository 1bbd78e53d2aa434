using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zalleren.Net2.WizardFramework
{
    /// <summary>
    /// The wizard controller is an application context that employs a IWizardDialog
    /// that has navigation buttons and a UI root in which to display the panels.
    /// </summary>
    public class WizardController : ApplicationContext
    {
        /// <summary>
        /// Contains the index within the wizardPanels ArrayList which indicates the
        /// currently displayed panel.
        /// </summary>
        private int wizardIndex = -1;

        /// <summary>
        /// Tests for wizard completion.
        /// </summary>
        private bool complete = false;

        /// <summary>
        /// A list of IWizardPanels to display within the UI root.
        /// </summary>
        private ArrayList wizardPanels = new ArrayList();

        /// <summary>
        /// Holds a reference to the IWizardDialog being used.
        /// </summary>
        private IWizardDialog wizardDialog = null;

        /// <summary>
        /// A map between the panel name and index within the wizardPanels ArrayList.
        /// </summary>
        private Hashtable nameMap = new Hashtable();

        public WizardController()
        {
        }

        /// <summary>
        /// Sets the dialog that is being used for navigation.  Must be a valid IWizardDialog
        /// and must support navigation events.
        /// </summary>
        /// <param name="dialog">The dialog to use.</param>
        public void SetDialog(Form dialog)
        {
            // All four controls are checked before anything is stored or hooked, so a rejected
            // dialog leaves the controller unchanged.
            if (dialog is IWizardDialog wd)
            {
                if (wd.NavigatePrevious == null)
                    throw new Exception("Dialog previous navigation control is required");
                if (wd.NavigateNext == null)
                    throw new Exception("Dialog next navigation control is required");
                if (wd.NavigateFinish == null)
                    throw new Exception("Dialog finish navigation control is required");
                if (wd.UIRoot == null)
                    throw new Exception("Dialog UI root control is required");
            }
            else
                throw new Exception("Dialog does not implement a known wizard dialog interface");

            wizardDialog = wd;

            wizardDialog.NavigateNext.Click += new EventHandler(Wizard_NavigateNext);
            wizardDialog.NavigateFinish.Click += new EventHandler(Wizard_NavigateFinish);
            wizardDialog.NavigatePrevious.Click += new EventHandler(Wizard_NavigatePrevious);
            // Closing comes from the Form itself. Closing the window any other way goes through
            // the same confirmation as Finish, and answering No keeps it open.
            dialog.Closing += new CancelEventHandler(Wizard_Closing);
        }

        /// <summary>
        /// Returns the set of assigned panels.
        /// </summary>
        public ArrayList Panels
        {
            get { return wizardPanels; }
        }

        /// <summary>
        /// Adds a panel to the wizard.
        /// </summary>
        /// <param name="pnl">The IWizardPanel to add.</param>
        public void AddPanel(Control pnl)
        {
            IWizardPanel panel = pnl as IWizardPanel;
            IWizardNavigation nav = pnl as IWizardNavigation;

            // Any Control that does not implement IWizardPanel is rejected. IWizardNavigation is
            // optional.
            if (panel == null)
                throw new Exception("Unknown wizard panel type");

            if (nav != null)
            {
                // The name is the Hashtable key, so it must be non-null, since Hashtable throws on
                // a null key, and unique among added panels. This check runs first, so a rejected
                // panel is added to neither collection.
                if (nameMap.ContainsKey(nav.NavigateName))
                    throw new Exception("Duplicate navigation name specified");

                // The value stored is the panel object itself, not an index. Navigation finds its
                // position with IndexOf.
                this.nameMap.Add(nav.NavigateName, nav);
            }

            wizardPanels.Add(panel);
        }

        /// <summary>
        /// Returns the test condition that indicates whether or not the wizard
        /// is complete.
        /// </summary>
        public bool Complete
        {
            get { return complete; }
        }

        /// <summary>
        /// Returns a bool indicating whether or not the caller should exit the wizard.
        /// </summary>
        /// <returns>True if the wizard can be exited.</returns>
        private bool CanExitWizard()
        {
            // Only an exact "" skips the prompt. Any other value, null included, shows the Yes/No
            // box, and only Yes allows the exit.
            return WizardClosingMessage == "" ||
                   MessageBox.Show(WizardClosingMessage, WizardTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        /// <summary>
        /// Called when the wizard can be exited.
        /// </summary>
        private void FinishCleanup()
        {
            // The dialog is hidden rather than closed, so finishing from the button does not raise
            // Closing and ask the user a second time. ExitThread ends the message loop this
            // context runs.
            this.wizardDialog.UIRoot.Controls.Clear();
            this.ExitThread();
            this.wizardDialog.Display = false;
            this.complete = true;
        }

        /// <summary>
        /// Gets or sets the message to display when the user attempts to close
        /// the wizard.  If the message is "" then the wizard closes without prompting
        /// the user.
        /// </summary>
        public string WizardClosingMessage { get; set; }
        public string WizardTitle { get; set; }

        /// <summary>
        /// Event listener for when the dialog is attempted to be closed.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        public void Wizard_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = !CanExitWizard();
            
            if (! e.Cancel) FinishCleanup();
        }

        /// <summary>
        /// Event listener for when a "finish" type navigation event is received.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        public void Wizard_NavigateFinish(object sender, System.EventArgs e)
        {
            if (CanExitWizard())
                FinishCleanup();
        }

        /// <summary>
        /// Event listener for when a "next panel" type navigation event is received.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        public void Wizard_NavigateNext(object sender, System.EventArgs e)
        {
            // A panel that fails validation stays shown, and the index is unchanged.
            if (!((IWizardPanel)wizardPanels[wizardIndex]).PanelValidate())
                return;

            IWizardNavigation nav = wizardPanels[wizardIndex] as IWizardNavigation;
            int previousIndex = wizardIndex;

            // With named navigation the list order is ignored. An unknown target name sets the
            // index to Count, which the check below treats as running past the last panel.
            if ((nav != null) && nav.SupportNamedNavigation)
            {
                if (nameMap.ContainsKey(nav.NavigateNextTarget))
                    wizardIndex = wizardPanels.IndexOf(nameMap[nav.NavigateNextTarget]);
                else
                    wizardIndex = wizardPanels.Count;
            }
            else
                wizardIndex++;

            // An index equal to Count means there is no next panel, so Next acts as Finish. For
            // example, with three panels, Next on index 2 gives 3, which goes to the finish path
            // with its confirmation.
            if (wizardIndex == wizardPanels.Count)
            {
                wizardIndex = previousIndex;
                this.Wizard_NavigateFinish(sender, e);
            }
            else if (wizardPanels[wizardIndex] is Control control)
                InitPanel(control);
        }

        /// <summary>
        /// Event listener for when a "previous panel" type navigation event is received.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        public void Wizard_NavigatePrevious(object sender, System.EventArgs e)
        {
            // Going back runs no validation.
            IWizardNavigation nav = wizardPanels[wizardIndex] as IWizardNavigation;

            if ((nav != null) && nav.SupportNamedNavigation)
            {
                // An unknown previous target leaves the current panel shown.
                if (nameMap.ContainsKey(nav.NavigatePreviousTarget))
                    wizardIndex = wizardPanels.IndexOf(nameMap[nav.NavigatePreviousTarget]);
                else
                    return;
            }
            else
            {
                // In linear mode the first panel has no predecessor, so the index stays 0.
                if (wizardIndex > 0)
                    wizardIndex--;
                else
                    return;
            }

            if (wizardPanels[wizardIndex] is Control control)
                InitPanel(control);
        }

        /// <summary>
        /// Begins the wizard panel navigation.
        /// </summary>
        public void StartWizard()
        {
            if (wizardPanels.Count == 0)
                throw new Exception("No wizard panels have been added");

            // A controller that has finished cannot restart. One that was started but not finished
            // can, and it begins again from the first panel.
            if (wizardIndex != -1)
            {
                if (this.complete)
                    throw new Exception("Wizard execution has been completed; unable to re-execute, construct new WizardController");
            }

            this.complete = false;

            Control initControl = null;
            // Assigns 0 inside the condition. The Count test always holds after the empty check
            // above.
            if ((wizardIndex = 0) < wizardPanels.Count && (initControl = wizardPanels[wizardIndex] as Control) != null)
                InitPanel(initControl);

            // Requires SetDialog to have been called. The first panel is placed before the dialog
            // becomes visible.
            wizardDialog.Display = true;
        }

        /// <summary>
        /// Does panel position and navigation visibility updates.
        /// </summary>
        /// <param name="wizardPanel">The panel (a control) to initialize.</param>
        private void InitPanel(Control wizardPanel)
        {
            // The buttons are set before the swap, and SetActive runs only once the panel is
            // inside the UI root.
            wizardPanel.Dock = DockStyle.Fill;

            RefreshNavigation(wizardPanel);
            
            // Clear detaches the previous panel without disposing it, so a panel revisited through
            // Previous keeps its state.
            wizardDialog.UIRoot.Controls.Clear();
            wizardDialog.UIRoot.Controls.Add(wizardPanel);
            ((IWizardPanel)wizardPanel).SetActive();
        }

        /// <summary>
        /// Enables or disables navigation buttons to support the current panel.
        /// </summary>
        /// <param name="wizardPanel">The panel (a control) to init navigation for.</param>
        public void RefreshNavigation(Control wizardPanel)
        {
            // Throws InvalidCastException for a control that is not an IWizardPanel. Call this
            // again if a panel's Show values change while it is displayed.
            IWizardPanel panelInterface = (IWizardPanel)wizardPanel;

            wizardDialog.NavigatePrevious.Enabled = panelInterface.ShowNavigatePrevious;
            wizardDialog.NavigateNext.Enabled = panelInterface.ShowNavigateNext;
            wizardDialog.NavigateFinish.Enabled = panelInterface.ShowNavigateFinish;
        }
    }
}
