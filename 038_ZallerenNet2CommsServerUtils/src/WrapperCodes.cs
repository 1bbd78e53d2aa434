namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// Codes passed to the packet encryption wrapper (N2CE).
    /// </summary>
    public static class WrapperCodes
    {
        public enum PacketProtocolType : uint
        {
            PACKET_TYPE_OVER_RS485
        }
    }
}
