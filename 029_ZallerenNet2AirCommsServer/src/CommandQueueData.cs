/*
 * Pairs an address with a byte payload, both set once by the constructor.
 */
namespace Zalleren.Net2.AirCommsServer
{
    public class CommandQueueData
    {
        public uint Address { get; private set; }
        public byte[] Data { get; private set; }

        public CommandQueueData(uint addr, byte[] dat)
        {
            this.Address = addr;
            this.Data = dat;
        }
    }
}
