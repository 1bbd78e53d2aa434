using System.Windows.Forms;
using System.Net.NetworkInformation;
using Zalleren.LogCollector.Wizard;

namespace Zalleren.LogCollector
{
    public partial class CompletePage
        : ExternalWizardPage
    {
        #region Properties



        #endregion

        #region Constructors

        public CompletePage()
            : base()
        {
            this.InitializeComponent();

            Language.LoadStringsFromTag(this);
        }
        #endregion

        #region Private Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                    this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
