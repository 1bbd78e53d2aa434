/*
 * A base panel for wizard pages that can be edited in the designer. The designer-visible Navigate
 * properties and the hidden ShowNavigate properties read and write the same three flags.
 * WizardController.RefreshNavigation reads those flags to enable the Previous, Next and Finish
 * controls.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace Zalleren.Net2.WizardFramework
{
    public class DesignablePanel : UserControl, IWizardPanel
    {
        /// <summary>
        /// All three flags start false, so a panel that sets nothing is shown with every navigation
        /// control disabled.
        /// </summary>
        protected bool prev = false;
        protected bool next = false;
        protected bool finish = false;

        public DesignablePanel() : base()
        {
        }

        /// <summary>
        /// WizardController calls this on Next before moving on; returning false keeps the current
        /// panel on screen.
        /// </summary>
        public virtual bool PanelValidate() { return true; }

        /// <summary>
        /// InitPanel calls this after the panel is docked and added to the dialog's UI root.
        /// </summary>
        public virtual void SetActive() { }

        [Browsable(false)]
        public virtual bool ShowNavigatePrevious { get { return prev; } }

        [Browsable(false)]
        public virtual bool ShowNavigateNext { get { return next; } }

        [Browsable(false)]
        public virtual bool ShowNavigateFinish { get { return finish; } }

        [Browsable(true), Category("Wizard"), Description("Determines if the Previous button is activated when this panel is displayed")]
        public virtual bool NavigatePrevious { get { return prev; } set { prev = value; } }

        [Browsable(true), Category("Wizard"), Description("Determines if the Next button is activated when this panel is displayed")]
        public virtual bool NavigateNext { get { return next; } set { next = value; } }

        [Browsable(true), Category("Wizard"), Description("Determines if the Finish button is activated when this panel is displayed")]
        public virtual bool NavigateFinish { get { return finish; } set { finish = value; } }

    }
}
