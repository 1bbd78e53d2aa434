/*
 * Internal holder that pairs an XmlMessage with a LoginResult, both settable.
 */
namespace Zalleren.Net2.Net2SvrComms.Models
{
    internal class ClientLoginResult
    {
        internal XmlMessage XmlMessage { get; set; }

        internal LoginResult LoginResult { get; set; }
    }
}
