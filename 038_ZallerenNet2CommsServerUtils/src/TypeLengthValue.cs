namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// Numbers 0 to 2 are general value kinds, and numbers from 21 upward belong to the entry
    /// devices. The values are exchanged with devices, so they must never be renumbered.
    /// </summary>
    public enum TlvType
    {
        Empty = 0,
        BcdInteger = 1,
        Utf8String = 2,

        Net2EntryDeviceId = 21,
        Net2EntryMediaFileId = 22,
        Net2EntryDeviceName = 23,
        Net2EntrySoftButtonOutput = 24,
        Net2EntrySoftButtonTime = 25,

        // The names Net2ExtendedEventHeader decodes by: the general kinds, and the entry fields.
        Unknown = Empty,
        Numeric = BcdInteger,
        Text = Utf8String,
        DeviceId = Net2EntryDeviceId,
        Photo = Net2EntryMediaFileId,
        DeviceName = Net2EntryDeviceName,
        Numeric_3 = 26,
        Numeric_4 = 27,
        Numeric_5 = 28,
        Text_2 = 29,
        // Text fields the comms server (036) reads from extended events; their codes are not in
        // the source.
        AreaName = 30,
        Details = 31,
    }

    /// <summary>
    /// Describes a single record. Length is the size of the value, and ProcessedSize is how much of
    /// the input was consumed, which can be larger than Length.
    /// </summary>
    public struct TypeLengthValue
    {
        public TlvType Type;
        public int Length;
        public int ProcessedSize;
    }
}
