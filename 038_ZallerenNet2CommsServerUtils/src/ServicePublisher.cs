namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// The answering side of ServiceLocator: a reply starts with the 16 bytes of the service GUID.
    /// </summary>
    public sealed class ServicePublisher
    {
        public const int GUID_LEN = 16;

        private ServicePublisher()
        {
        }
    }
}
