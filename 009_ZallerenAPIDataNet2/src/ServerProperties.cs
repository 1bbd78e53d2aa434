/*
 * Server settings: an LCID string, a PIN length and an inactive session timeout.
 */
namespace Zalleren.APIData.Net2
{
    public class ServerProperties
    {
        public string LCID { get; set; }
        public int PINLength { get; set; }
        public int InactiveSessionTimeout { get; set; }
    }
}
