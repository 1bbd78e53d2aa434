using System;

namespace Zalleren.Net2.Utils.UsbReaderSupport
{
    /// <summary>
    /// A token read by the desktop (USB) reader. The token type is kept as its number, as the
    /// reader reports it.
    /// </summary>
    public class Net2TokenReadEventArgs : EventArgs
    {
        public int TokenId { get; private set; }
        public int TypeOfToken { get; private set; }
        public int? WiegandId { get; private set; }

        public Net2TokenReadEventArgs(int tokenId, Enum typeOfToken, int? wiegandId)
        {
            TokenId = tokenId;
            TypeOfToken = Convert.ToInt32(typeOfToken);
            WiegandId = wiegandId;
        }
    }
}
