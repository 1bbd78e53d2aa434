using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;
using log4net;

namespace Zalleren.Net2.Comms.N2CE
{
    public partial class N2CEWrapper : IN2CE
    {
        /// <summary>
        /// Pack = 1 keeps the fields back to back with no padding, so the layout matches the native
        /// struct: 4 + 4 + 8 = 16 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct TinitVect
        {
            [MarshalAs(UnmanagedType.U4)]
            public uint serial;
            [MarshalAs(UnmanagedType.U4)]
            public uint fixedPart;
            [MarshalAs(UnmanagedType.U8)]
            public UInt64 sequence;
        };

        /// <summary>
        /// Packed layout of 4 (type) + 16 (key) + 16 (vector) = 36 bytes. Any field or size change
        /// here must match the native struct exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct Tencrypt
        {
            [MarshalAs(UnmanagedType.U4)]
            public EkeyType type;
            /// <summary>
            /// The marshaller copies exactly 16 bytes, so key must be a 16-byte array before any
            /// call that passes this struct.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.U1)]
            public byte[] key;
            [MarshalAs(UnmanagedType.Struct)]
            public TinitVect InitialVector;
        };

        /// <summary>
        /// Sent as a 4-byte value. NET2_PANEL is 0 and NET2_SERVER is 1, so the order of these
        /// members must not change.
        /// </summary>
        public enum EkeyType : int
        {
             NET2_PANEL    // Network 2 Panel
            ,NET2_SERVER   // Network 2 Server
        };

        /// <summary>
        /// Creates the initialisation vector for this instance
        /// </summary>
        /// <param name="serial">Panel Serial Number</param>
        /// <returns></returns>
        [DllImport("N2CELib.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "msgEncrypt_init")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool msgEncrypt_init(ref Tencrypt enc, UInt32 serial);

        /// <summary>
        /// Test if a packet is encrypted or not
        /// </summary>
        /// <param name="packet">encrypted packet</param>
        /// <returns>true if encrypted, false if not</returns>
        [DllImport("N2CELib.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "msgEncrypt_isEncrypted")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool msgEncrypt_isEncrypted(
            Byte[] packet
            );


        /// <summary>
        ///  Encrypt a packet of bytes.
        /// </summary>
        /// <param name="enc">Encryption state to encrypt packet with</param>
        /// <param name="src">Entire Packet to Encrypt</param>
        /// <param name="srcLen">Length of data to encode</param>
        /// <param name="encryptLen">Length of encrypted data</param>
        /// <returns></returns>
        [DllImport("N2CELib.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "msgEncrypt_encryptPacket")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool msgEncrypt_encryptPacket(ref Tencrypt enc,
                                    byte[] src,
                                    UInt32 srcLen,
                                    ref UInt32 encryptLen);


        /// <summary>
        ///  Decrypt a packet of bytes.
        /// </summary>
        /// <param name="enc">Encryption state to decrypt packet with</param>
        /// <param name="src">packet to decrypt</param>
        /// <param name="srcLen">length of the valid data within the packet</param>
        /// <param name="decryptLen">Length of decrypted data</param>
        /// <returns>false if decryption fails</returns>
        [DllImport("N2CELib.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "msgEncrypt_decryptPacket")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool msgEncrypt_decryptPacket(ref Tencrypt enc
                                                          ,byte[] src
                                                          ,UInt32 srcLen
                                                          ,ref UInt32 decryptLen);
        /// <summary>
        /// Set the Key for Session Use
        /// </summary>
        /// <param name="enc">Encryption state to store the key in</param>
        /// <param name="type">Key type</param>
        /// <param name="key">Session key</param>
        /// <returns></returns>
        [DllImport("N2CELib.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "msgEncrypt_setKey")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool msgEncrypt_setKey(ref Tencrypt enc, EkeyType type, byte[] key);

        /// <summary>
        ///  Encrypt a message of bytes.
        /// </summary>
        /// <param name="enc">Encryption state to encrypt message with</param>
        /// <param name="src">Entire Message to Encrypt</param>
        /// <param name="srcLen">Length of data to encode</param>
        /// <param name="encryptLen">Length of encrypted data</param>
        /// <returns></returns>
        [DllImport("N2CELib.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "msgEncrypt_encrypt")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool msgEncrypt_encrypt(ref Tencrypt enc,
                                    byte[] src,
                                    UInt32 srcLen,
                                    ref UInt32 encryptLen);


        /// <summary>
        ///  Decrypt a message of bytes.
        /// </summary>
        /// <param name="enc">Encryption state to decrypt message with</param>
        /// <param name="src">message to decrypt</param>
        /// <param name="srcLen">length of the valid data within the message</param>
        /// <param name="decryptLen">Length of decrypted data</param>
        /// <returns>false if decryption fails</returns>
        [DllImport("N2CELib.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "msgEncrypt_decrypt")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool msgEncrypt_decrypt(ref Tencrypt enc
                                                          , byte[] src
                                                          , UInt32 srcLen
                                                          , ref UInt32 decryptLen);




        /// <summary>
        /// The key buffer is allocated before msgEncrypt_init so the struct marshals with a full
        /// 16-byte key. This path makes no caller check and ignores the result of init.
        /// </summary>
        public N2CEWrapper(UInt32 serial = 0)
        {
            m_enc = new Tencrypt();
            m_enc.key = new byte[16]; //16 * T(byte)
            msgEncrypt_init(ref m_enc, serial);
        }

        public bool Init(UInt32 serial)
        {
            bool retVal = false;

            // Takes the text after the last CSCommon in the calling assembly's full name and
            // compares it with CSPubToken. A caller that does not match is logged and gets false,
            // and the native state is left untouched.
            string fullname = Assembly.GetCallingAssembly().FullName;
            if (fullname.Substring(fullname.LastIndexOf(CSCommon) + CSCommon.Length).Equals(CSPubToken) == false)
                _logger.Error(Message);
            else
                retVal = msgEncrypt_init(ref m_enc, serial);

            return retVal;
        }

        /// <summary>
        /// Only SetKey changes this. A refused caller leaves it as it was, and a failed native call
        /// sets it to false.
        /// </summary>
        public bool IsKeySet { get; private set; }

        /// <summary>
        /// Tests to see if the packet is encrypted.
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool IsEncrypted(ref Byte[] msg)
        {
            bool retVal = false;
            string fullname = Assembly.GetCallingAssembly().FullName;
            if (fullname.Substring(fullname.LastIndexOf(CSCommon) + CSCommon.Length).Equals(CSPubToken) == false)
                _logger.Error(Message);
            else
                retVal = msgEncrypt_isEncrypted(msg);

            return retVal;
        }

        /// <summary>
        /// Set the Key for Session Use
        /// </summary>
        /// <param name="key">Session key</param>
        /// <returns></returns>
        public bool SetKey(ref Byte[] key)
        {
            bool retVal = false;

            string fullname = Assembly.GetCallingAssembly().FullName;
            if (fullname.Substring(fullname.LastIndexOf(CSCommon) + CSCommon.Length).Equals(CSPubToken) == false)
                _logger.Error(Message);
            else
            {
                // The key type is always NET2_PANEL here, whatever kind of peer the session is
                // with.
                retVal = msgEncrypt_setKey(ref m_enc, EkeyType.NET2_PANEL, key);
                this.IsKeySet = retVal;
            }
            return retVal;
        }

        public bool EncryptPacket(ref Byte[] packet, ref UInt32 encLen)
        {
            bool retVal = false;

            string fullname = Assembly.GetCallingAssembly().FullName;
            if (fullname.Substring(fullname.LastIndexOf(CSCommon) + CSCommon.Length).Equals(CSPubToken) == false)
                _logger.Error(Message);
            else
            {
                try
                {
                    // The whole array is handed over as the source length, so the packet must hold
                    // only the bytes to encrypt. A null packet throws inside the try, and the
                    // method returns false.
                    UInt32 srcLen = Convert.ToUInt32(packet.Length);

                    // Array.Resize copies into a new array. Any bytes beyond the original length
                    // are zero.
                    Array.Resize(ref packet, Math.Max(packet.Length, INC.MAX_PACKET_SIZE)); // Increase the size of the array to be encrypted

                    // On return, encLen holds the encrypted length that the array is trimmed or
                    // extended to below.
                    retVal = msgEncrypt_encryptPacket(ref m_enc, packet, srcLen, ref encLen);

                    // The packet now has exactly encLen bytes. The checksum and end marker are
                    // added after this.
                    Array.Resize(ref packet, Convert.ToInt32(encLen)); // Make output array size and reset encLen

                    // The caller receives a packet encLen + 5 bytes long, while encLen itself does
                    // not include those 5 bytes.
                    AddCheckSumAndETX(ref packet);

                    return retVal;
                }
                catch (Exception ex)
                {
                    _logger.Error("Decrypt Packet Error", ex);
                }
            }
            return retVal;
        }

        public bool DecryptPacket(ref Byte[] packet, ref UInt32 decLen)
        {
            bool retVal = false;

            string fullname = Assembly.GetCallingAssembly().FullName;
            if (fullname.Substring(fullname.LastIndexOf(CSCommon) + CSCommon.Length).Equals(CSPubToken) == false)
                _logger.Error(Message);
            else
            {
                try
                {
                    UInt32 srcLen = Convert.ToUInt32(packet.Length);

                    // The array is resized to decLen even when this returns false, so the caller
                    // should check the result before using the packet.
                    retVal = msgEncrypt_decryptPacket(ref m_enc, packet, srcLen, ref decLen);

                    Array.Resize(ref packet, Convert.ToInt32(decLen));

                    return retVal;
                }
                catch (Exception ex)
                {
                    _logger.Error("Decrypt Packet Error", ex);
                }
            }
            return retVal;
        }


        public bool EncryptMsg(ref Byte[] packet, ref UInt32 encLen)
        {
            bool retVal = false;

            string fullname = Assembly.GetCallingAssembly().FullName;
            if (fullname.Substring(fullname.LastIndexOf(CSCommon) + CSCommon.Length).Equals(CSPubToken) == false)
                _logger.Error(Message);
            else
            {
                try
                {
                    UInt32 srcLen = Convert.ToUInt32(packet.Length);

                    // The array grows to MAX_PACKET_SIZE here, and unlike EncryptPacket, no
                    // checksum or end marker is added.
                    Array.Resize(ref packet, Math.Max(packet.Length, Zalleren.Net2.Comms.N2CE.INC.MAX_PACKET_SIZE)); // Increase the size of the array to be encrypted

                    retVal = msgEncrypt_encrypt(ref m_enc, packet, srcLen, ref encLen);

                    Array.Resize(ref packet, Convert.ToInt32(encLen)); // Make output array size and reset encLen

                    return retVal;
                }
                catch (Exception ex)
                {
                    _logger.Error("Encrypt Message Error", ex);
                }
            }

            return retVal;
        }

        public bool DecryptMessage(ref Byte[] packet, ref UInt32 decLen)
        {
            bool retVal = false;

            string fullname = Assembly.GetCallingAssembly().FullName;
            if (fullname.Substring(fullname.LastIndexOf(CSCommon) + CSCommon.Length).Equals(CSPubToken) == false)
                _logger.Error(Message);
            else
            {
                try
                {
                    UInt32 srcLen = Convert.ToUInt32(packet.Length);

                    // As with packets, the array is resized to decLen whatever the native result
                    // is.
                    retVal = msgEncrypt_decrypt(ref m_enc, packet, srcLen, ref decLen);

                    Array.Resize(ref packet, Convert.ToInt32(decLen));
                    return retVal;
                }
                catch (Exception ex)
                {
                    _logger.Error("Decrypt Message Error", ex);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Replaces inMsg with a new array 5 bytes longer. The checksum goes at the old length,
        /// 0xFF goes after it, and the last three bytes stay zero.
        /// </summary>
        private void AddCheckSumAndETX(ref Byte[] inMsg)
        {
            byte[] outArray;
            int inLen = inMsg.Length;

            short sum = 0;


            // The sum starts at index 1, so byte 0 is not counted. For example, bytes 02 10 20
            // give 0x10 + 0x20 = 0x30.
            for (int i = 1; i < inLen; i += 1)
            {
                sum += inMsg[i];
            }

            outArray = new byte[inMsg.Length + 5];

            inMsg.CopyTo(outArray, 0);

            // Only the low byte of the sum is stored. For example, a sum of 0x1234 gives 0x34.
            outArray[inMsg.Length] = (byte)(sum % 256);
            outArray[inMsg.Length + 1] = 0xFF;

            // Because inMsg is passed by ref, the caller's array reference now points to the
            // longer array.
            inMsg = outArray;

            return;
        }

        private N2CEWrapper.Tencrypt m_enc;
        private static readonly ILog _logger = LogManager.GetLogger (MethodBase.GetCurrentMethod().DeclaringType);
    }
}
