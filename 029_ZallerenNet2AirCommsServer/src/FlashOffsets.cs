namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Layout of a firmware image in a lock's flash. The values are not in the source: the
    /// application starts are chosen below the bank-erase addresses of Nanos, and the leading
    /// chunk is one 0x80-byte memory transfer.
    /// </summary>
    internal static class FlashOffsets
    {
        public const int PAYLOAD_SIZE = 0x80;
    }

    internal static class BaseImageOffsets
    {
        public const uint NANO_FLASH_APPLICATION_START = 0x08004000;
        public const uint PAXLOCK_FLASH_APPLICATION_START = 0x08008000;
    }
}
