using System;

namespace Zalleren.Net2.Comms.N2CE
{
    /// <summary>
    /// The packet encryption of one controller, as the comms server (036) and the message list
    /// (038) use it.
    /// </summary>
    public interface IN2CE
    {
        bool IsKeySet { get; }

        bool SetKey(ref Byte[] key);

        bool IsEncrypted(ref Byte[] msg);

        bool EncryptPacket(ref Byte[] packet, ref UInt32 encLen);

        bool DecryptPacket(ref Byte[] packet, ref UInt32 decLen);
    }
}
