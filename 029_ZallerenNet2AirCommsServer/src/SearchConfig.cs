using System;
using System.Reflection;
using log4net;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Encapsulates hashtable handling in Nano flash memory.
    /// Hash tables are written in the flash memory region known as "flash_identity".
    /// At a given address and for a given entry size, the hash table will hold
    /// users sorted by information on their card code.
    /// Each entry in a hash table is a linked list, for this reason users may be
    /// ordered by key for performing an ordered search. 
    /// </summary>
    public class SearchConfig
    {
        #region Constructors

        /// <summary>
        /// The hash table base address, entry size and key size describe the flash layout; the
        /// flash memory object is held for later reads.
        /// </summary>
        public SearchConfig(ref Memory flashMem, uint hashStart, byte sizeEntry, byte sizeKey)
        {
            _flashMem = flashMem;
            _hashBaseAddress = hashStart;
            EntrySize = sizeEntry;
            KeySize = sizeKey;
        }

        #endregion

        #region Methods


        /// <summary>
        /// Comparison service for keys. Since byte arrays are passed by reference, 
        /// comparison fuction must reimplemented in this class and the byte arrays
        /// CmbBuffer and DataRead are member variables. the other option was to
        /// pass this two as parameters eachtime it is called.
        /// </summary>
        /// <param name="cmpSize"></param>
        /// <returns></returns>
        public bool Compare(byte cmpSize)
        {
            // Every byte is checked, with no early exit, even after a mismatch.
            var result = true;
            for (int i = 0; i < cmpSize; i += 1)
            {
                // Keys start at offset 4 in both buffers, so each buffer must hold at least 4 +
                // cmpSize bytes.
                if (CmpBuffer[4 + i] != DataRead[4 + i])
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Compute hash table entry address based on a hash code
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        public UInt32 GetHashAddress(UInt16 entry)
        {
            // Each hash slot is a four-byte pointer, e.g. entry 3 with base 0x1000 reads at
            // 0x100C.
            UInt32 hashAddress = (UInt32)(_hashBaseAddress + entry * 4);
            NewHashAddress = hashAddress;

            //Initialize data buffer
            byte[] cmpBuffer = _flashMem.Read(hashAddress, 4);

            //Validate read
            if (cmpBuffer.Length == 4)
            {
                UInt32 address = ToUInt32(cmpBuffer, 0);

                // A slot whose low 24 bits are all ones is empty; NewHashAddress then keeps the
                // slot address so a new entry can be linked there. An occupied slot sets it to the
                // 0x00FFFFFF marker instead.
                if ((address & 0x00FFFFFF) != 0x00FFFFFF)
                {
                    NewHashAddress = 0x00FFFFFF;
                }

                // The raw four-byte value is returned, including the top byte; callers mask it if
                // they only need the 24-bit address.
                return address;
            }

            string msg = string.Format("Tried to read wrong buffer. Length {0}, BaseAddress {1}",
                                     cmpBuffer.Length, 4);
            _logger.ErrorFormat(msg);
            throw new Exception(msg);

        }

        /// <summary>
        /// Little-endian decode: bytes 0x01, 0x02, 0x03, 0x04 give 0x04030201.
        /// </summary>
        private static UInt32 ToUInt32(byte[] value, int offset)
        {
            UInt32 result = 0;

            //Convert matrix to an integer array.
            for (int i = offset + (4 - 1); i >= offset; i -= 1)
            {
                result = result << 8;
                result += value[i];
            }

            return result;

        }


        #endregion

        #region Member Variables

        private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private readonly uint _hashBaseAddress;

        public readonly byte EntrySize;
        public byte KeySize;
        public byte[] CmpBuffer;
        public byte[] DataRead;
        public uint FoundAddress;
        private readonly Memory _flashMem;
        public uint NewHashAddress;

        #endregion

    }
}
