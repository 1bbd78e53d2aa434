namespace Zalleren.Net2.Comms.N2CE
{
    public static class INC
    {
        /// <summary>
        /// The size EncryptPacket grows a packet to before the native call's length is applied.
        /// </summary>
        public const int MAX_PACKET_SIZE = 1500;
    }
}
