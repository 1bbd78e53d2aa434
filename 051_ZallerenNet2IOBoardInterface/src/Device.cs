using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.IOBoardInterface
{
    /// <summary>
    /// Base of every device: the details IDevice exposes, and the device type that IPDevice.Type
    /// reads and writes.
    /// </summary>
    public abstract class Device : IDevice
    {
        /// <summary>
        /// Input and output levels of a board as its replies carry them: bit 0 is the level, and
        /// bits 1-2 flag the transitions seen since the last poll (0x02 a press, 0x04 a release).
        /// </summary>
        public class eDevice
        {
            public enum INPUTStates : byte
            {
                INPUT_OFF = 0,
                INPUT_ON = 1,
                INPUT_RELEASE_PRESS = 0x02,
                INPUT_PRESS_RELEASE = 0x06,
                /// <summary>Number of inputs: the 4 bytes of the input part of a reply</summary>
                INPUT_MAX = 4
            }

            public enum OUTPUTStates : byte
            {
                OUTPUT_OFF = 0,
                OUTPUT_ON = 1
            }
        }

        protected DeviceType m_Type;
        protected string _firmwareVersion;
        protected uint _boardRevision;

        public bool IsEnabled { get; protected set; } = true;
        public string Name { get; set; }
        public string UniqueID { get; protected set; }
        public string Tag { get; set; }
        public uint PCBRevision { get { return _boardRevision; } }
        public string FirmwareVersion { get { return _firmwareVersion; } set { _firmwareVersion = value; } }
        public string ProductionDate { get; protected set; } = string.Empty;
    }
}
