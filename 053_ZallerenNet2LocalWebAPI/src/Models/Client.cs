namespace Zalleren.Net2.LocalWebApi.Models
{
    /// <summary>
    /// A client (application or licensed reader) allowed to ask for tokens; ClientStore keeps them by ClientId.
    /// </summary>
    public class Client
    {
        public string ClientId { get; set; }

        /// <summary>
        /// A random 32-byte key, Base64 text, made when the client is added.
        /// </summary>
        public string Base64Secret { get; set; }

        public string Name { get; set; }
    }
}
