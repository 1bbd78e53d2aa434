/*
 * A wizard form that can be edited in the designer. The designer assigns the Previous, Next and
 * Finish controls and the panel container through the Wizard-category properties, and the hidden
 * read-only properties expose the same fields to WizardController. SetDialog throws if any of the
 * four is null and then hooks the Click events of the three navigation controls, so all must be
 * assigned before it is called.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace Zalleren.Net2.WizardFramework
{
    public class DesignableWizardDialog : Form, IWizardDialog
    {
        protected Control previousButton;
        protected Control nextButton;
        protected Control finishButton;
        /// <summary>
        /// WizardController clears this container and adds the active panel to it, docked to Fill.
        /// </summary>
        protected Control uiRoot;

        public DesignableWizardDialog() : base()
        {
        }

        [Browsable(false)]
        public virtual Control NavigatePrevious { get { return previousButton; } }

        [Browsable(false)]
        public virtual Control NavigateNext { get { return nextButton; } }

        [Browsable(false)]
        public virtual Control NavigateFinish { get { return finishButton; } }

        [Browsable(false)]
        public virtual Control UIRoot { get { return uiRoot; } }

        /// <summary>
        /// Maps to Visible: StartWizard sets it true and FinishCleanup sets it false.
        /// </summary>
        [Browsable(false)] public virtual bool Display { get => Visible; set => Visible = value; }

        [Browsable(true), Category("Wizard"), Description("Set the control used for previous panel navigation")]
        public virtual Control NavigatePreviousControl { get { return previousButton; } set { previousButton = value; } }

        [Browsable(true), Category("Wizard"), Description("Set the control used for previous panel navigation")]
        public virtual Control NavigateNextControl { get { return nextButton; } set { nextButton = value; } }

        [Browsable(true), Category("Wizard"), Description("Set the control used for previous panel navigation")]
        public virtual Control NavigateFinishControl { get { return finishButton; } set { finishButton = value; } }

        [Browsable(true), Category("Wizard"), Description("Sets the control where all panels will be displayed")]
        public virtual Control UIRootControl { get { return uiRoot; } set { uiRoot = value; } }
    }
}
