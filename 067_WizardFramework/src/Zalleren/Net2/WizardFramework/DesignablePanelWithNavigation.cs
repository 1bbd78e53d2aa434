/*
 * Adds named navigation to the designable panel. PanelName, NextTargetName and PreviousTargetName
 * hold names that WizardController resolves through its name map, so it jumps between panels by
 * name instead of by list position. Setting either target turns on SupportNamedNavigation. The
 * Previous and Next controls are then enabled exactly when their target is set, replacing the
 * designer flags.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace Zalleren.Net2.WizardFramework
{
    public class DesignablePanelWithNavigation : DesignablePanel, IWizardNavigation
    {
        public DesignablePanelWithNavigation() : base()
        {
        }

        /// <summary>
        /// AddPanel registers this name in WizardController's name map, and a second panel with the
        /// same name makes AddPanel throw.
        /// </summary>
        protected string name = null;
        protected string nextPanel = null;
        protected string prevPanel = null;

        [Browsable(false)]
        public virtual bool SupportNamedNavigation { get { return nextPanel != null || prevPanel != null; } }

        [Browsable(false)]
        public virtual string NavigateName { get { return name; } }

        [Browsable(false)]
        public virtual string NavigatePreviousTarget { get { return prevPanel; } }

        [Browsable(false)]
        public virtual string NavigateNextTarget { get { return nextPanel; } }

        [Browsable(true), Category("Wizard"), Description("Sets the name of this wizard panel for navigation purposes.  Each panel" +
           "within a WizardController must have a unique name.")]
        public virtual string PanelName { get { return name; } set { name = value; } }

        [Browsable(true), Category("Wizard"), Description("Sets the name of the next panel in the series.  This property, if set, enables" +
            "the SupportNamedNavigation feature and the display of the Next button within" +
            "a WizardDialog")]
        public virtual string NextTargetName { get { return nextPanel; } set { nextPanel = value; } }

        [Browsable(true), Category("Wizard"), Description("Sets the name of the previous panel in the series.  This property, if set, enables" +
            "the SupportNamedNavigation feature and the display of the Previous button within" +
            "a WizardDialog")]
        public virtual string PreviousTargetName { get { return prevPanel; } set { prevPanel = value; } }

        /// <summary>
        /// Previous is enabled only when PreviousTargetName holds a name; null disables it.
        /// </summary>
        [Browsable(false)]
        public override bool ShowNavigatePrevious { get { return prevPanel != null; } }

        [Browsable(false)]
        public override bool ShowNavigateNext { get { return nextPanel != null; } }

        //  suppress these panel properties the standard override ones are being used
        [Browsable(false)]
        public override bool NavigatePrevious { get { return ShowNavigatePrevious; } set { } }

        /// <summary>
        /// These setters discard any value, so designer settings cannot disagree with the targets;
        /// NavigateFinish is not overridden and still uses the finish flag.
        /// </summary>
        [Browsable(false)]
        public override bool NavigateNext { get { return ShowNavigateNext; } set { } }
    }
}
