/*
 * Carries one INet2Notify payload to handlers of the Net2EventHandler delegate, storing it exactly
 * as passed, including null.
 */
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServerUtils
{
    public delegate void Net2EventHandler(object sender, Net2EventArgs e);

    public class Net2EventArgs
    {
        private INet2Notify _notifyData;

        public Net2EventArgs(INet2Notify data)
        {
            NotifyData = data;
        }

        public INet2Notify NotifyData
        {
            get
            {
                return _notifyData;
            }
            // This public setter lets any code holding the object replace the payload after
            // construction.
            set
            {
                _notifyData = value;
            }
        }
    }
}
