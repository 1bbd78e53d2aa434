namespace Zalleren.Net2.CommsServerUtils
{
    public partial class Net2ExtendedEventHeader
    {
        /// <summary>
        /// Reads the collected payload as type-length-value records and keeps each value by its
        /// type. Each extension carries hex digits (one per byte of DataPayloadInHex); two digits,
        /// high first, make one byte. A record is a type byte, a length byte and that many value
        /// bytes; an Empty type or a record running past the payload ends the data.
        /// </summary>
        private void ProcessExtendedEvents()
        {
            byte[] data = new byte[_hexMessage.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (byte)((_hexMessage[2 * i] << 4) | (_hexMessage[2 * i + 1] & 0xF));
            }

            int offset = 0;
            while (offset + 2 <= data.Length)
            {
                TypeLengthValue tlv = new TypeLengthValue
                {
                    Type = (TlvType)data[offset],
                    Length = data[offset + 1],
                    ProcessedSize = 2 + data[offset + 1]
                };

                if (tlv.Type == TlvType.Empty || offset + tlv.ProcessedSize > data.Length)
                {
                    break;
                }

                byte[] value = new byte[tlv.Length];
                System.Array.Copy(data, offset + 2, value, 0, tlv.Length);
                _dataDictionary[tlv.Type] = value;
                offset += tlv.ProcessedSize;
            }
        }
    }
}
