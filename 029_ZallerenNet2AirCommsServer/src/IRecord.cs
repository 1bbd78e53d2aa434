/*
 * Defines a record that converts to and from a byte array and reports its RecordType.
 */
using System;

namespace Zalleren.Net2.AirCommsServer
{
    public interface IRecord
    {
        void SetFromByteArray(Byte[] value);
        Byte[] ToByteArray();
        RecordType Type { get; }

    }
}
