/*
 * Keeps a file-backed local copy of one memory of a device reached over an air channel, and pushes
 * edits from that copy to the device. The image file holds a 4-byte CRC, a 4-byte heap pointer and
 * then the raw bytes, and a separate 4-byte session file holds the device-side heap pointer. The
 * Write methods change MemImage, and while a session is open they also queue each change;
 * EndSessionAndSendToDevice encodes that queue, sends it in 25-byte packets, then advances and
 * saves the session pointer and patches the image file. WriteImageToNano and
 * WriteApplicationImageToDevice copy whole ranges instead, recording progress in side files so an
 * interrupted transfer can resume. Addresses sent to the device carry flag bits in their top
 * nibble, and these are masked off when indexing MemImage.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using Zalleren.Net2.Utils;
using UnitUtils = Zalleren.Net2.Utils;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// This class holds the local copy of device memory.
    /// When editing operations are performed these are done to a local copy - which is the
    /// written back to the device.  The copy is held in a file.
    /// </summary>
    public class Memory
    {
        #region Fields

        public const uint UserHash = 0x00000;
        public const uint CardHash = 0x01000;
        public const uint PinHash = 0x02000;
        public const uint CodeHash = 0x03000;
        public const uint TimezoneHash = 0x04000;
        /// <summary>
        /// STARTOfHeap bounds the data memory's session heap, so a batch that would pass it
        /// restarts at 0. It is also the lowest image heap pointer a data image may load with, and
        /// it ends the range that VerifyImage compares for data memory.
        /// </summary>
        public const uint STARTOfHeap = 0x05000;
        /// <summary>
        /// App memory's variable area runs from 0x22 up to EepromImageLength (0x515E), which is
        /// 0x513C bytes. The app CRC, the app heap pointers, whole-image writes and verify all use
        /// this range.
        /// </summary>
        public const uint EepromVariableSTART = 0x22;
        public const uint EepromImageLength = 0x515E;
        /// <summary>
        /// Suffixes appended to the image file name for the resume files of the firmware transfers;
        /// DeleteFirmwareProgressHistory removes both.
        /// </summary>
        public const string FirmwareMainProgressFileSuffix = ".firmware";
        public const string FirmwareFirstBlockProgressFileSuffix = ".firmwareFirstBlock";

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly int _memorySize;
        private readonly string _memoryName;
        /// <summary>
        /// Shared by every instance and set once by the static constructor; each instance's file
        /// names are built from it.
        /// </summary>
        private static readonly string _filePath;
        /// <summary>
        /// CRC of the image as last computed, written at the start of the image file. _crcOldBlock
        /// holds the value it replaced on the last save, and _oldCrcValidCount lets IsThisCrcValid
        /// accept that old value only once.
        /// </summary>
        private uint _crcActiveBlock = 0;
        private uint _crcOldBlock = 0;
        private UInt16 _oldCrcValidCount = 0;
        /// <summary>
        /// Flag bits in the top nibble of a device address, masked off with 0x0fffffff or
        /// 0x00ffffff when MemImage is indexed. Example: WriteImageToNano sends data offset 0x1234
        /// as FlashCommand | READ + 0x1234 = 0x50001234.
        /// </summary>
        public const uint FlashCommand = 0x10000000;
        public const uint READ = 0x40000000;
        private readonly MEMTYPE _memType;
        private IAirChannel _airChannel;
        private readonly byte[] _macAddress;
        /// <summary>
        /// When true, EndSessionAndSendToDevice sends nothing to the device and only updates the
        /// local files.
        /// </summary>
        private bool _writeImageNotSession;
        /// <summary>
        /// Holds each Write made while a session is active, in order, with its flagged address.
        /// EndSessionAndSendToDevice drains it, and STARTSession and InvalidateSession empty it.
        /// </summary>
        private readonly Queue<CommandQueueData> _commandQueue;
        private readonly string _fileNameImage;
        private readonly string _fileNameSession;
        /// <summary>
        /// Backing field for ImageHeapPointer, the pointer stored in the image file header. It is
        /// kept apart from SessionHeapPointer, which lives in the session file.
        /// </summary>
        private uint _imageHeapPointer;
        /// <summary>
        /// Of these fifteen bytes only the first seven are copied, into bytes 8 to 14 of each
        /// session header.
        /// </summary>
        private readonly byte[] _nanoHdr = new byte[] { 0x00, 0x00, 0x00, 0x40, 0x21, 0x00, 0x00, 0x00, 0x10, 0x10, 0x00, 0xf3, 0x00, 0x00, 0x00 };

        #endregion Fields

        #region Static

        /// <summary>
        /// Remove any abortive save files that might have been left from a previous session of the
        /// air tools.
        /// </summary>
        static Memory()
        {
            // Runs once before first use. Any .sav file left in the folder is deleted, including
            // the dumps written by DumpMemory and VerifyImage, so those dumps last only until the
            // next process start.
            _filePath = Path.Combine(UnitUtils.RegistryFunctions.ReadDataPathFromRegistry(), "AirTools");
            if (Directory.Exists(_filePath))
            {
                string[] files = Directory.GetFiles(_filePath, "*.sav");
                for (int n = 0; n < files.Length; n++)
                {
                    File.Delete(files[n]);
                }
            }
        }

        #endregion Static

        /// <summary>
        /// The local copy of one memory of a lock, kept in the AirTools folder as
        /// &lt;serial&gt;_&lt;type&gt;.img with its session file .ses, loaded at once (ImageCorrupt tells
        /// whether it loaded). The size is given in 4 KB sectors, as the tables at the foot of the
        /// flash are laid out 0x1000 apart (the unit is not in the source).
        /// </summary>
        public Memory(IAirChannel airChannel, ulong macAddress, MEMTYPE memType, int sizeInSectors)
        {
            _airChannel = airChannel;
            _memType = memType;
            // Example: 21 sectors give 21 * 0x1000 = 0x15000 bytes.
            _memorySize = sizeInSectors * 0x1000;
            _macAddress = new byte[8];
            // Splits the 64-bit address least significant byte first, so 0x0011223344556677 gives
            // 0x77, 0x66 and so on down to 0x00 in bytes 0 to 7. Every message sent over the air
            // channel is addressed with this array.
            for (var i = 0; i < 8; i++)
            {
                _macAddress[i] = Convert.ToByte(macAddress >> 8 * i & 255uL);
            }
            SerialNumber = Zalleren.Net2.CommsServerUtils.EUI64MAC.MacAddressToSerialNumber(macAddress);
            _memoryName = SerialNumber + "_" + memType;
            _commandQueue = new Queue<CommandQueueData>();
            // Creates the shared folder when it is missing and does nothing when it already
            // exists.
            Directory.CreateDirectory(_filePath);
            _fileNameImage = Path.Combine(_filePath, _memoryName + ".img");
            _fileNameSession = Path.Combine(_filePath, _memoryName + ".ses");
            // Loads the files at construction. When they are missing or fail their checks,
            // ImageCorrupt is set and MemImage stays null, and Write and the transfers need
            // MemImage, which CreateImage can build.
            FillMemoryArraysAndOpenFiles();
        }

        #region Public Properties

        /// <summary>
        /// Null until LoadImage or CreateImage fills it, and null again after ReleaseMemory; when
        /// set, its length is the memory size.
        /// </summary>
        public byte[] MemImage { get; private set; }
        /// <summary>
        /// Set by any failed load, out-of-range access or rejected write, and cleared only when
        /// FillMemoryArraysAndOpenFiles starts.
        /// </summary>
        public bool ImageCorrupt { get; private set; }
        /// <summary>
        /// True between STARTSession and either EndSessionAndSendToDevice or InvalidateSession;
        /// only during that time does Write queue changes.
        /// </summary>
        public bool SessionActive { get; private set; }
        /// <summary>
        /// Settable from outside but readable only here. It is loaded from and saved to the session
        /// file, and EndSessionAndSendToDevice advances it past each batch it places on the device.
        /// </summary>
        public uint SessionHeapPointer { private get; set; }
        /// <summary>
        /// When set, EraseBlockCheck sends no erase commands, and WriteImageToNano skips app chunks
        /// that hold only 0xFF.
        /// </summary>
        public bool MemoryErased { get; set; }

        public uint ImageHeapPointer
        {
            get { return _imageHeapPointer; }
            set
            {
                // Only data memory changes are logged; the value is stored for either memory type.
                if (_memType == MEMTYPE.MEMTYPE_DATA)
                {
                    _logger.DebugFormat("Attempting to update image heap pointer of the data struct in memory to {0} for Controller with serial number {1}.", value.ToString("x"), SerialNumber);
                }
                _imageHeapPointer = value;
            }
        }

        public uint SerialNumber { get; private set; }

        #endregion Public Properties

        #region Public Methods

        public uint CrcActiveBlock
        {
            get { return _crcActiveBlock; }
        }

        /// <summary>
        /// For data memory the CRC covers every byte but the last 16. For app memory it covers only
        /// 0x22 up to 0x515E, so bytes outside that range never change the CRC. LoadImage accepts
        /// the file only when this value matches the CRC stored in the file header.
        /// </summary>
        private uint CalcCrcImage()
        {
            return UnitUtils.Crc32.GetCrc32((_memType == MEMTYPE.MEMTYPE_DATA) ?
                    new ArraySegment<byte>(MemImage, 0, MemImage.Length - 0x10) :
                    new ArraySegment<byte>(MemImage, Convert.ToInt32(EepromVariableSTART), Convert.ToInt32(EepromImageLength - EepromVariableSTART)));
        }

        /// <summary>
        /// Succeeds only when MemImage was null, the image file loads with a matching CRC, a data
        /// memory's heap pointer is at least STARTOfHeap, and the session file holds exactly four
        /// bytes. Every failure path sets ImageCorrupt and drops MemImage.
        /// </summary>
        public bool FillMemoryArraysAndOpenFiles()
        {
            ImageCorrupt = false;

            // Calling this again on a loaded instance is treated as corruption and releases the
            // image.
            if (MemImage == null)
            {
                if (LoadImage())
                {
                    // CreateImage sets a data heap pointer of STARTOfHeap, so a smaller value
                    // cannot come from a valid image.
                    if ((_memType == MEMTYPE.MEMTYPE_DATA) && (_imageHeapPointer < Memory.STARTOfHeap))
                    {
                        _logger.ErrorFormat("Crc is okay but the heap pointer for Controller with serial number {0} is corrupt, {1}. Mark as corrupt.", this.SerialNumber, ImageHeapPointer);
                        ReleaseMemory();
                        ImageCorrupt = true;
                        return false;
                    }
                    ImageCorrupt = false;
                    if (!LoadSession())
                    {
                        _logger.ErrorFormat("Crc is okay but no session was found for Controller with serial number {0}. Mark as corrupt.", this.SerialNumber);
                        ReleaseMemory();
                        ImageCorrupt = true;
                    }
                }
                else
                {
                    _logger.ErrorFormat("Crc is corrupt for Controller with serial number {0}. Mark as corrupt.", this.SerialNumber);
                    ImageCorrupt = true;
                    ReleaseMemory();
                }
            }
            else
            {
                _logger.ErrorFormat("Memory image is already loaded for Controller with serial number {0}. Mark as corrupt.", this.SerialNumber);
                ImageCorrupt = true;
                ReleaseMemory();
            }

            return (!ImageCorrupt);
        }

        /// <summary>
        /// After this, Write, GetShort and the transfers fail until MemImage is loaded or created
        /// again.
        /// </summary>
        public void ReleaseMemory()
        {
            MemImage = null;
        }

        /// <summary>
        /// Replaces the channel used by every later device message.
        /// </summary>
        public IAirChannel UseAirChannel
        {
            set { _airChannel = value; }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Reads a 4-byte CRC, a 4-byte image heap pointer, and then up to the memory size in raw
        /// bytes. It returns true only on a CRC match. On a mismatch MemImage stays filled, and the
        /// caller releases it.
        /// </summary>
        private bool LoadImage()
        {
            BinaryReader binReaderImage = null;
            var isCrcCorrect = false;

            try
            {
                // Allocated before the file is opened, so a missing or unreadable file sets it
                // back to null in the catch.
                MemImage = new byte[_memorySize];
                binReaderImage = new BinaryReader(File.Open(_fileNameImage, FileMode.Open));
                _crcActiveBlock = binReaderImage.ReadUInt32();

                ImageHeapPointer = binReaderImage.ReadUInt32();
                // Reads at most the memory size; a shorter file leaves the rest of the array zero.
                binReaderImage.Read(MemImage, 0, _memorySize);
                binReaderImage.Close();

                if (_crcActiveBlock != CalcCrcImage())
                {
                    _logger.ErrorFormat("Crc is corrupt for Controller with serial number {0}. Mark as corrupt.", SerialNumber);
                }
                else
                {
                    isCrcCorrect = true;
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Failed loading memory image for Controller with serial number {0}, {1}", SerialNumber, ex);
                MemImage = null;
            }

            return isCrcCorrect;
        }

        /// <summary>
        /// Accepts the session file only when it is exactly four bytes long, which is the single
        /// SessionHeapPointer that SaveSession writes. Any other length, or a failure to open the
        /// file, returns false.
        /// </summary>
        private bool LoadSession()
        {
            var success = false;

            try
            {
                var session = new BinaryReader(File.Open(_fileNameSession, FileMode.Open));

                if (session.BaseStream.Length == 4)
                {
                    SessionHeapPointer = session.ReadUInt32();
                    session.Close();
                    success = true;
                }
                else
                {
                    session.Close();
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Failed loading session for Controller with serial number {0}, {1}", SerialNumber, ex);
            }

            return success;
        }

        /// <summary>
        /// Builds a fresh image filled with 0xFF, the value Write accepts any data-memory byte
        /// over, and writes both files. For data memory the heap pointers start at STARTOfHeap
        /// (image) and 0 (session); for app memory both start at 0x22. Any failure is logged and
        /// rethrown as IOException.
        /// </summary>
        public void CreateImage()
        {
            try
            {
                MemImage = new byte[_memorySize];
                for (var n = 0; n < MemImage.Length; n++)
                    MemImage[n] = 0xFF;

                // Clears the previous CRC together with the image.
                _crcOldBlock = 0;
                _crcActiveBlock = CalcCrcImage();

                ImageHeapPointer = _memType == MEMTYPE.MEMTYPE_DATA ? STARTOfHeap : EepromVariableSTART;

                // FileMode.Create replaces any existing image file.
                var memoryImageWriter = new BinaryWriter(File.Open(_fileNameImage, FileMode.Create));

                memoryImageWriter.Seek(0, SeekOrigin.Begin);
                memoryImageWriter.Write(_crcActiveBlock);
                memoryImageWriter.Write(ImageHeapPointer);
                memoryImageWriter.Write(MemImage);
                memoryImageWriter.Close();

                SessionHeapPointer = _memType == MEMTYPE.MEMTYPE_DATA ? 0 : EepromVariableSTART;

                SaveSession();
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to create or save memory image", ex);
                throw new System.IO.IOException("Failed to save memory image", ex);
            }
        }

        /// <summary>
        /// Patches the image file in place: it refreshes the CRC and heap pointer header, then
        /// writes only the bytes that each queued change touched. Each address is masked to 24 bits
        /// and shifted past the 8-byte header, so a change queued at 0x40001234 lands at file
        /// offset 0x123C. MemImage must already hold the changes, since the CRC is computed from
        /// it.
        /// </summary>
        private void SaveImage(CommandQueueData[] memoryChanges)
        {
            var binaryWriterImage = default(BinaryWriter);

            try
            {
                // The replaced CRC is kept so that a device still reporting it is accepted once by
                // IsThisCrcValid.
                _crcOldBlock = _crcActiveBlock;

                binaryWriterImage = new BinaryWriter(File.Open(_fileNameImage, FileMode.Open));

                binaryWriterImage.Seek(0, SeekOrigin.Begin);

                //update crc
                _crcActiveBlock = CalcCrcImage();
                binaryWriterImage.Write(_crcActiveBlock);

                binaryWriterImage.Write(ImageHeapPointer);
                // A new pair of CRCs gives the old one a fresh single use.
                _oldCrcValidCount = 0;

                for (int count = 0; count < memoryChanges.Length; count++)
                {
                    binaryWriterImage.Seek((int)(memoryChanges[count].Address & 0x00ffffff) + 8, SeekOrigin.Begin);
                    binaryWriterImage.Write(memoryChanges[count].Data);
                }

                binaryWriterImage.Close();
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to save memory image", ex);
                throw new System.IO.IOException("Failed to save memory image", ex);
            }
        }

        /// <summary>
        /// Rewrites the whole image file from MemImage and recomputes the CRC, so the file and the
        /// CRC that WriteImageToNano records match the image being sent.
        /// </summary>
        private void SaveImage()
        {
            var binaryWriterImage = default(BinaryWriter);

            try
            {
                _crcOldBlock = _crcActiveBlock;

                _crcActiveBlock = CalcCrcImage();

                binaryWriterImage = new BinaryWriter(File.Open(_fileNameImage, FileMode.Create));
                binaryWriterImage.Seek(0, SeekOrigin.Begin);

                binaryWriterImage.Write(_crcActiveBlock);
                binaryWriterImage.Write(ImageHeapPointer);
                binaryWriterImage.Write(MemImage);
                binaryWriterImage.Close();

                _oldCrcValidCount = 0;
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to save memory image", ex);
                throw new System.IO.IOException("Failed to save memory image", ex);
            }
        }

        /// <summary>
        /// Writes the four-byte SessionHeapPointer, truncating an existing file or creating a new
        /// one; LoadSession accepts only this length.
        /// </summary>
        private void SaveSession()
        {
            try
            {
                BinaryWriter session;

                if (File.Exists(_fileNameSession))
                {
                    session = new BinaryWriter(File.Open(_fileNameSession, FileMode.Truncate));
                }
                else
                {
                    session = new BinaryWriter(File.Open(_fileNameSession, FileMode.CreateNew));
                }
                _logger.InfoFormat("Updating {0} memory for Controller with serial number {1} with heap pointer {2}.",
                    _memType == MEMTYPE.MEMTYPE_DATA ? "data" : "app",
                    SerialNumber,
                    SessionHeapPointer);
                session.Write(SessionHeapPointer);
                session.Close();
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to save memory session", ex);
                throw new System.IO.IOException("Failed to save memory session", ex);
            }
        }

        /// <summary>
        /// Accepts the current CRC every time, but the previous CRC only once after each save. The
        /// first match raises _oldCrcValidCount, and the next call that misses the current CRC
        /// clears the old value and returns false. Example: after a save changes A to B, calls with
        /// A then A return true then false, while B stays true.
        /// </summary>
        public bool IsThisCrcValid(uint testCrc)
        {
            if (_crcActiveBlock == testCrc)
            {
                // A match on the current CRC retires the old one.
                _crcOldBlock = 0;
                return true;
            }

            if (_oldCrcValidCount > 0)
            {
                _crcOldBlock = 0;
                _oldCrcValidCount = 0;
                return false;
            }

            if (_crcOldBlock == testCrc)
            {
                _oldCrcValidCount++;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the heap pointer, then the CRC, then the image to a new file named with the
        /// current tick count. Unlike the image file, the heap pointer comes before the CRC here.
        /// </summary>
        public void DebugDumpFile()
        {
            var fileName = _fileNameImage + "_DEBUG_DUMP_" + DateTime.Now.Ticks.ToString();
            _logger.InfoFormat("Dumping memory backup for Controller with serial number {0}", SerialNumber);
            try
            {
                var backupImageWriter = new BinaryWriter(File.Open(fileName, FileMode.Create));
                backupImageWriter.Write(ImageHeapPointer);
                backupImageWriter.Write(CrcActiveBlock);
                backupImageWriter.Write(MemImage);
                backupImageWriter.Close();
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to save backup of memory image", ex);
                throw new System.IO.IOException("Failed to save backup of memory image", ex);
            }
        }

        /// <summary>
        /// Uses the same layout as DebugDumpFile, heap pointer before CRC, but always writes to one
        /// _BACKUP file that each call overwrites.
        /// </summary>
        public void DebugSaveBackupImage()
        {
            var fileName = _fileNameImage + "_BACKUP";

            try
            {
                var backupImageWriter = new BinaryWriter(File.Open(fileName, FileMode.Create));
                backupImageWriter.Write(ImageHeapPointer);
                backupImageWriter.Write(CrcActiveBlock);
                backupImageWriter.Write(MemImage);
                backupImageWriter.Close();
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to save backup of memory image", ex);
                throw new System.IO.IOException("Failed to save backup of memory image", ex);
            }
        }

        /// <summary>
        /// Copies the image to the device in packets of at most 25 data bytes, each prefixed by a
        /// 4-byte device address and a length byte. Data memory is sent from 0 up to the image heap
        /// pointer, app memory from 0x22 up to 0x515E. The progress file holds the next offset at
        /// byte 0, the image CRC at byte 4 and an erase position at byte 8, so a retry with the
        /// same CRC resumes where the last one stopped. It returns false on a send failure, and
        /// also when the offset reaches the memory size, after deleting the progress files.
        /// </summary>
        public bool WriteImageToNano()
        {
            //first 4 bytes of msg = data start addr, 5th byte holds length of payload
            byte[] msg = new byte[30];
            BinaryWriter folderBackstep;
            uint nanoBlock = FlashCommand;
            int nanoOffset;
            uint eraseBlock;

            // Refreshes the file and CRC first; the CRC recorded in the progress file is what
            // tells a later call that it is resuming the same image.
            SaveImage();

            string fileName = _fileNameImage + FirmwareMainProgressFileSuffix;
            if (File.Exists(fileName))
            {
                _logger.InfoFormat("Resuming firmware update using progress history file {0}", fileName);
                BinaryReader previousFlashBackstep = new BinaryReader(File.Open(fileName, FileMode.Open));
                nanoOffset = previousFlashBackstep.ReadInt32();
                var crcId = previousFlashBackstep.ReadUInt32();
                eraseBlock = previousFlashBackstep.ReadUInt32();
                previousFlashBackstep.Close();
                folderBackstep = new BinaryWriter(File.Open(fileName, FileMode.Open));
                // A different CRC means the image changed since the progress was saved, so the
                // transfer restarts from the beginning and the record is rewritten.
                if (crcId != CrcActiveBlock)
                {
                    nanoOffset = 0;

                    if (_memType == MEMTYPE.MEMTYPE_APP)
                    {
                        nanoOffset = (int)EepromVariableSTART;
                    }
                    eraseBlock = 0;
                    folderBackstep.Seek(0, SeekOrigin.Begin);
                    folderBackstep.Write(nanoOffset);
                    folderBackstep.Write(CrcActiveBlock);
                    folderBackstep.Write(eraseBlock);
                    folderBackstep.Flush();
                }
            }
            else
            {
                _logger.InfoFormat("Starting new firmware update using progress history file {0}", fileName);
                folderBackstep = new BinaryWriter(File.Open(fileName, FileMode.CreateNew));
                nanoOffset = 0;

                if (_memType == MEMTYPE.MEMTYPE_APP)
                {
                    nanoOffset = (int)EepromVariableSTART;
                }
                eraseBlock = 0;

                folderBackstep.Write(nanoOffset);
                folderBackstep.Write(CrcActiveBlock);
                folderBackstep.Write(eraseBlock);
            }

            try
            {
                int nanoPendingBlock;

                if (_memType == MEMTYPE.MEMTYPE_DATA)
                {
                    nanoBlock |= READ;
                    // Example: a heap pointer of 0x5000 with nothing sent yet leaves 20480 bytes,
                    // sent as 819 full packets and one of 5 bytes.
                    nanoPendingBlock = (int)(ImageHeapPointer & 0x0fffffff) - nanoOffset;
                }
                else
                {
                    // Example: a fresh app transfer leaves 0x515E - 0x22 = 20796 bytes, sent as
                    // 831 full packets and one of 21 bytes.
                    nanoPendingBlock = (int)EepromImageLength - nanoOffset;
                }

                // Adds the offset under the flag bits, so the low bits of nanoBlock serve as both
                // the device address and the MemImage index.
                nanoBlock += (uint)nanoOffset;

                while (nanoPendingBlock > 0)
                {
                    if (nanoOffset >= _memorySize)
                    {
                        _logger.InfoFormat("WriteImageToNano - write complete for Controller with serial number {0}", SerialNumber);
                        folderBackstep.Close();
                        DeleteFirmwareProgressHistory();
                        return false;
                    }

                    _logger.InfoFormat("WriteImageToNano - about to write to nano addr [{0}] [{1}] bytes for Controller with serial number {2}", nanoBlock, nanoPendingBlock, SerialNumber);
                    // Only the last packet is shorter; msg is shrunk once to 5 plus the remaining
                    // count and keeps that size.
                    if (nanoPendingBlock < 25)
                    {
                        Array.Resize(ref msg, 5 + nanoPendingBlock);  //4addr + 1len + Xbytes to write
                    }

                    Array.Copy(ConvertUtil.ToByteArray(nanoBlock), 0, msg, 0, 4);
                    msg[4] = (byte)(msg.Length - 5);
                    // Masking off the flag bits turns the device address into the index of the
                    // same bytes in MemImage.
                    Array.Copy(MemImage, (int)(nanoBlock & 0x0fffffff), msg, 5, msg.Length - 5);

                    // For data memory, a 4 KB block is erased before the first packet that starts
                    // at it or crosses into it, unless MemoryErased is set.
                    if (_memType == MEMTYPE.MEMTYPE_DATA)
                    {
                        if (!EraseBlockCheck((int)nanoBlock, msg.Length - 5))
                        {
                            folderBackstep.Close();
                            return false;
                        }
                    }

                    // A packet of only 0xFF bytes is skipped for data memory, and for app memory
                    // when MemoryErased is set; a skipped packet still counts as written.
                    var blockErased = true;
                    for (var n = 5; n < msg.Length; n++)
                    {
                        if (msg[n] != 0xFF)
                        {
                            blockErased = false;
                            break;
                        }
                    }

                    var written = false;
                    if (!blockErased || (_memType == MEMTYPE.MEMTYPE_APP && !MemoryErased))
                    {
                        if (_airChannel.SendMessageCrc32(_macAddress, BOARD_CMD.CMD_ADDR, msg))
                        {
                            if (_airChannel.LastError == 0x00)
                            {
                                written = true;
                            }
                        }
                    }
                    else
                    {
                        written = true;
                        _logger.InfoFormat("Skipping to program app header so it is written last for [{0}]", SerialNumber);
                    }

                    if (written)
                    {
                        // Advancing by 25 is exact for every packet but the last, after which the
                        // loop ends.
                        nanoBlock += 25;
                        folderBackstep.Seek(0, SeekOrigin.Begin);
                        nanoOffset += msg.Length - 5;
                        // Only the offset at byte 0 is rewritten for each packet; the CRC and
                        // erase fields stay as written at the start.
                        folderBackstep.Write(nanoOffset);        //most be in difference record so can restart from that location
                        nanoPendingBlock -= (msg.Length - 5);
                    }
                    else
                    {
                        folderBackstep.Close();
                        _logger.ErrorFormat("Failed to program the data to the memory in the device for [{0}]", SerialNumber);
                        // On a timeout the .transferStatus file is deleted, but the .firmware
                        // progress file stays, so the next call resumes from the recorded offset.
                        if (_airChannel.LastError == Constants.RESPONSE_TIMEOUT)
                        {
                            _logger.ErrorFormat("Will remove a possibly corrupt state file to wrie everything again due to timeout while communicating with controller with serial number {0}", SerialNumber);
                            DeleteImageTransferStatusFile();
                        }

                        return false;
                    }
                }

                // After the copy, data memory checks erase positions in steps of 51 while they are
                // below STARTOfHeap. Each position is saved at byte 8 before its check, so a
                // resumed call reads it back and continues from there.
                if (_memType == MEMTYPE.MEMTYPE_DATA)
                {
                    if (eraseBlock == 0)
                    {
                        eraseBlock = nanoBlock + 51 & 0xfffff000;
                    }

                    while (eraseBlock < STARTOfHeap)
                    {
                        folderBackstep.Seek(8, SeekOrigin.Begin);
                        folderBackstep.Write(eraseBlock);

                        _logger.WarnFormat("Writing block at {0}, not first data block with an active entry.", (STARTOfHeap - eraseBlock) / 51);
                        if (!EraseBlockCheck((int)eraseBlock, msg.Length - 5))
                        {
                            folderBackstep.Flush();
                            folderBackstep.Close();
                            return false;
                        }
                        eraseBlock += 51;
                    }
                }

                folderBackstep.Flush();
                folderBackstep.Close();
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("Can't write image to Controller.", ex);
            }
            return false;
        }

        /// <summary>
        /// Writes into MemImage and, during a session, queues the change for the device. For data
        /// memory each byte may only clear bits: old AND new must equal new, so 0xFF to 0x3C passes
        /// but 0x0F to 0xF0 fails. An out-of-range or bit-setting write marks the image corrupt and
        /// returns false, and bytes copied before the failing one stay changed.
        /// </summary>
        public bool Write(uint address, byte[] data)
        {
            uint originalAddress = address;

            if (_memType == MEMTYPE.MEMTYPE_DATA)
            {
                // For data memory the queued address carries READ; the index below masks it off,
                // and SaveImage masks it off again when patching the file.
                address = address | READ;
            }

            for (int count = 0; count < data.Length; count++)
            {
                // The whole range, using the unflagged address, is checked against the image
                // length on every byte.
                if ((originalAddress + data.Length) > MemImage.Length)
                {
                    _logger.Error("Writing memory location out of range");
                    ImageCorrupt = true;
                    return false;
                }

                if (_memType == MEMTYPE.MEMTYPE_DATA && ((MemImage[originalAddress + count] & data[count]) != data[count]))
                {
                    _logger.ErrorFormat("Trying to write data without memory being erased (old {0:x2}  new{1:x2} addr={2:x8})", MemImage[originalAddress + count], data[count], originalAddress + count);
                    _logger.Error("Writing memory location out of range");
                    ImageCorrupt = true;
                    return false;
                }

                MemImage[(address & 0x00ffffff) + count] = data[count];
            }

            if (SessionActive)
            {
                // Outside a session only MemImage changes; nothing is queued and the image file is
                // not updated.
                _commandQueue.Enqueue(new CommandQueueData(address, data));
            }
            return true;
        }

        /// <summary>
        /// Opens a session only if none is active, clearing any earlier queued changes. A second
        /// call returns false and leaves the running session and its queue alone. Passing
        /// writeImage as true makes the end of the session skip sending to the device.
        /// </summary>
        public bool STARTSession(bool writeImage)
        {
            if (!SessionActive)
            {
                SessionActive = true;
                _writeImageNotSession = writeImage;
                _commandQueue.Clear();
                return true;
            }
            return false;
        }

        public bool STARTSession()
        {
            return STARTSession(false);
        }

        /// <summary>
        /// Asks the device for its current bank with a one-byte query, then sends a swap command
        /// that names the other bank by flipping the low bit of the first reply byte: a reply of 0
        /// selects 1, and a reply of 1 selects 0. Returns false if the query fails, otherwise the
        /// result of the swap send.
        /// </summary>
        public bool SwapBanks()
        {
            var data = new byte[5];
            var returnCode = default(byte[]);

            Array.Copy(ConvertUtil.ToByteArray((uint)Constants.FLASH_CMD_BANK_QUERY), data, 4);
            data[4] = 0x01;
            if (_airChannel.SendMessageCrc32(_macAddress, BOARD_CMD.CMD_ADDR, data, out returnCode))
            {
                Array.Copy(ConvertUtil.ToByteArray((uint)Constants.FLASH_CMD_BANK_SWAP), data, 4);
                data[4] = (byte)(returnCode[0] ^ 0x01);
                return _airChannel.SendMessageCrc32(_macAddress, BOARD_CMD.CMD_ADDR, data);
            }
            return false;
        }

        /// <summary>
        /// Finds the 4 KB block that a write starts at or crosses into and, unless MemoryErased is
        /// set, sends an erase for it first. A block-aligned address erases its own block, a range
        /// crossing a boundary erases the block of address + length, and otherwise nothing is sent.
        /// Example: 0x50000FF0 with 25 bytes ends at 0x50001008, so block 0x1000 is erased. Returns
        /// false only when the erase send fails.
        /// </summary>
        private bool EraseBlockCheck(int address, int length)
        {
            var blockaddress = uint.MaxValue;

            if ((address & 0xfff) == 0)
            {
                blockaddress = (uint)(address & 0x0fffffff);
            }
            else if ((address & 0xfffff000) != ((address + (length - 1)) & 0xfffff000))
            {
                blockaddress = (uint)((address + length) & 0xfffff000 & 0x0fffffff);
            }
            _logger.DebugFormat("EraseBlockCheck - address = {0}, length = {1}", blockaddress, length);

            if (blockaddress != uint.MaxValue)
            {
                if (!MemoryErased)
                {
                    _logger.DebugFormat("AutoEnrol - not check for erase block warning, {0}", blockaddress);

                    // The erase message holds the command code in bytes 0 to 3 and the unflagged
                    // block address in bytes 4 to 7.
                    var msg = new byte[8];

                    Array.Copy(ConvertUtil.ToByteArray(blockaddress), 0, msg, 4, 4);
                    Array.Copy(ConvertUtil.ToByteArray((uint)Constants.FLASH_ERASE), 0, msg, 0, 4);

                    if (!_airChannel.SendMessageCrc32(_macAddress, BOARD_CMD.CMD_ADDR, msg))
                    {
                        _logger.WarnFormat("Trying to write close to the start of block @{0}.", blockaddress);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Closes the session and, unless it was opened with writeImage true, sends every queued
        /// change to the device as one batch written at the session heap pointer. The batch is a
        /// 15-byte header (flagged address, body length, seven header bytes) followed by each
        /// change as encoded by CommandToByteArray. Only after all packets and the closing command
        /// succeed does it advance SessionHeapPointer, save the session and patch the image file.
        /// With writeImage false and nothing queued, it returns true without touching the files.
        /// </summary>
        public bool EndSessionAndSendToDevice()
        {
            SessionActive = false;

            var memoryChanges = new CommandQueueData[_commandQueue.Count];
            var mchanges = 0;

            _logger.DebugFormat("About to save session, {0} items in the queue", _commandQueue.Count);

            while ((_commandQueue.Count > 0))
            {
                CommandQueueData process = _commandQueue.Dequeue();

                memoryChanges[mchanges++] = process;
            }

            // The first 15 bytes are reserved for the header, which is filled in once the body
            // length is known.
            var sessionData = new byte[0x0f];

            if (!_writeImageNotSession)
            {
                for (int count = 0; count < mchanges; count++)
                {
                    var cmd = CommandToByteArray(memoryChanges[count]);
                    Array.Resize(ref sessionData, sessionData.Length + cmd.Length);
                    Array.Copy(cmd, 0, sessionData, sessionData.Length - cmd.Length, cmd.Length);
                }

                var sendOffset = 0;
                // The CRC covers only the encoded body, not the header.
                var tempSessionData = new byte[sessionData.Length - 0x0F];
                Array.Copy(sessionData, 0x0F, tempSessionData, 0, tempSessionData.Length);
                var crc3216 = UnitUtils.Crc32.GetCrc32(tempSessionData);

                // A batch that would pass the end of the heap starts it again. For data memory, a
                // pointer of 0x4FF0 with a 0x20-byte batch reaches 0x5010, which is past 0x5000,
                // so it resets to 0; app memory resets to 0x22 when it would pass 0x515E.
                if (_memType == MEMTYPE.MEMTYPE_DATA && ((long)SessionHeapPointer + sessionData.Length > STARTOfHeap))
                {
                    _logger.InfoFormat("Creating a fresh heap for data struct, resetting heap pointer to 0 for Controller with serial number {0}.", SerialNumber);
                    SessionHeapPointer = 0;
                }

                if (_memType == MEMTYPE.MEMTYPE_APP && ((long)SessionHeapPointer + sessionData.Length > EepromImageLength))
                {
                    _logger.InfoFormat("Creating a fresh heap for app struct, resetting heap pointer for Controller with serial number {0}.", SerialNumber);
                    SessionHeapPointer = EepromVariableSTART;
                }

                // The batch's device address is FlashCommand plus the heap pointer, with READ
                // added for data memory.
                var heapPointer = Convert.ToInt32(SessionHeapPointer + FlashCommand);

                if (mchanges == 0)
                {
                    return true;
                }

                _logger.DebugFormat("SaveSession - about to write {0} heap pointer", heapPointer);
                if (_memType == MEMTYPE.MEMTYPE_DATA)
                {
                    heapPointer += (int)READ;
                }

                Array.Copy(ConvertUtil.ToByteArray((uint)heapPointer), 0, sessionData, 0, 4);

                //hdr
                //0..3 address, 4..7 number of bytes, 8..14 nano programming header
                Array.Copy(ConvertUtil.ToByteArray((uint)(sessionData.Length - 0x0F)), 0, sessionData, 4, 4);
                Array.Copy(_nanoHdr, 0, sessionData, 0x08, 0x07);
                sessionData[0x0C] = 0xFF;

                _logger.InfoFormat("Sending update {0} to Controller with serial number {1}", UnitUtils.HexFunctions.ByteArrayToHexEncStr(sessionData), SerialNumber);
                heapPointer = (int)SessionHeapPointer + (int)FlashCommand;

                if (_memType == MEMTYPE.MEMTYPE_DATA)
                {
                    heapPointer += (int)READ;

                    // Data memory announces the batch first with a start-write command that
                    // carries its flagged address and total length. If that command fails, the
                    // session is dropped and nothing is saved.
                    var bankCommand = new byte[0x0C];
                    Array.Copy(ConvertUtil.ToByteArray((uint)Constants.FLASH_CMD_BANK_START_WRITE), 0, bankCommand, 0, 4);
                    Array.Copy(ConvertUtil.ToByteArray((uint)heapPointer), 0, bankCommand, 4, 4);
                    Array.Copy(ConvertUtil.ToByteArray((uint)sessionData.Length), 0, bankCommand, 8, 4);
                    _logger.InfoFormat("SaveSession - start edit in bank command with data location {0}", heapPointer);
                    if (!_airChannel.SendMessageCrc32(_macAddress, BOARD_CMD.CMD_ADDR, bankCommand))
                    {
                        _logger.Info("Session start failed");
                        InvalidateSession();
                        return false;
                    }
                }
                else
                {
                    //Apps use a custom header with the crc of the commands
                    Array.Copy(ConvertUtil.ToByteArray(crc3216), 0, sessionData, 8, 4);
                }

                // Sends the whole batch, header included, in packets of at most 25 bytes, each
                // prefixed by its device address and a length byte. A 40-byte batch goes as 25
                // bytes at heapPointer, then 15 bytes at heapPointer + 25.
                var maxSize = 25;
                var data = new byte[maxSize + 5];

                for (var x = sessionData.Length; x > 0; x -= maxSize)
                {
                    if ((x + 5) < maxSize + 5)
                    {
                        Array.Resize(ref data, 5 + x);
                    }

                    Array.Copy(ConvertUtil.ToByteArray((uint)heapPointer), 0, data, 0, 4);
                    data[4] = (byte)(data.Length - 5);
                    Array.Copy(sessionData, sendOffset, data, 5, data.Length - 5);

                    byte[] returnCode;
                    var result = _airChannel.SendMessageCrc32(_macAddress, BOARD_CMD.CMD_ADDR, data, out returnCode);

                    // A packet counts as accepted only when the send succeeds and the first byte
                    // of the reply is 0.
                    var accepted = result && returnCode != null && returnCode[0] == 0;

                    var ret = new byte[0];

                    // When a packet is refused, the heap pointer is still moved past the batch and
                    // saved, so the next batch starts after this one's space; the image file is
                    // not patched.
                    if (!accepted)
                    {
                        SessionHeapPointer += (uint)sessionData.Length;
                        SaveSession();
                        InvalidateSession();
                        _logger.InfoFormat("Session update failed - {0} {1} {2}", _airChannel.LastError, returnCode == null ? "crc error" : returnCode[0].ToString(), ret.Length == 0 ? "NoAck" : UnitUtils.HexFunctions.ByteArrayToHexEncStr(ret));
                        return false;
                    }

                    heapPointer += maxSize;
                    sendOffset += maxSize;
                }

                // The closing command takes the heap pointer without FlashCommand, with READ added
                // for data memory.
                heapPointer = (int)SessionHeapPointer;
                if (_memType == MEMTYPE.MEMTYPE_DATA)
                {
                    heapPointer += (int)READ;
                }

                Array.Resize(ref data, 8);
                Array.Copy(ConvertUtil.ToByteArray((uint)Constants.FLASH_CMD_BANK_END_WRITE), 0, data, 0, 4);
                Array.Copy(ConvertUtil.ToByteArray((uint)heapPointer), 0, data, 4, 4);
                _logger.DebugFormat("SaveSession - final edit in bank command with data location {0}", heapPointer);
                if (_airChannel.SendMessageCrc32(_macAddress, BOARD_CMD.CMD_ADDR, data))
                {
                    //wait for nano to write changes to flash
                    System.Threading.Thread.Sleep(700);
                }
                else
                {
                    //if command did not get through successfully save the session and cancel the update
                    //hopefully things can be picked up on the next update
                    SessionHeapPointer = SessionHeapPointer + (uint)(sessionData.Length + 15);
                    SessionHeapPointer = SessionHeapPointer + (uint)sessionData.Length;
                    SaveSession();
                    InvalidateSession();
                    _logger.Info("Session update failed");
                    return false;
                }
            }
            // Reached on success, and also when writeImage was true. In that case sessionData is
            // only the 15-byte header, so the pointer advances by 15 and the image file is patched
            // with the queued changes without sending them.
            SessionHeapPointer += (uint)sessionData.Length;
            SaveSession();
            SaveImage(memoryChanges);
            return true;
        }

        /// <summary>
        /// Sends data to the device in 25-byte packets starting at address, for data memory only;
        /// other memory types return false. The file named by fileSuffix holds the data offset of
        /// the last packet the device accepted, so a later call resends from that packet onward.
        /// </summary>
        public bool WriteApplicationImageToDevice(uint address, byte[] data, string fileSuffix)
        {
            var backstepLength = default(int);
            var maxSize = 25;
            var msg = new byte[maxSize + 5];

            if (_memType != MEMTYPE.MEMTYPE_DATA)
            {
                _logger.ErrorFormat("Trying to write application firmware image but memtype is not eptApp, actually it is - {1}, for Controller with serial number {0}", SerialNumber, _memType);
                return false;
            }

            //this bit will continue transferring the memory image to the device
            if (File.Exists(_fileNameImage + fileSuffix))
            {
                var folderBackstepSize = new BinaryReader(File.Open(_fileNameImage + fileSuffix, FileMode.Open));
                backstepLength = folderBackstepSize.ReadInt32();
                folderBackstepSize.Close();
            }
            else
            {
                backstepLength = 0;
            }

            var folderBackstep = new BinaryWriter(File.Open(_fileNameImage + fileSuffix, FileMode.OpenOrCreate));
            address |= FlashCommand;
            // Example: address 0x100 resuming at offset 50 sends its first packet to 0x10000100 +
            // 0x40000000 + 0x32 = 0x50000132.
            address += (uint)(READ + backstepLength);

            for (var length = data.Length - backstepLength; length > 0; length -= maxSize)
            {
                if (length < maxSize)
                {
                    Array.Resize(ref msg, length + 5);
                }
                Array.Copy(ConvertUtil.ToByteArray(address), 0, msg, 0, 4);
                msg[4] = (byte)(msg.Length - 5);
                Array.Copy(data, backstepLength, msg, 5, msg.Length - 5);

                if (_airChannel.SendMessageCrc32(_macAddress, BOARD_CMD.CMD_ADDR, msg))
                {
                    // Writes the offset of the packet just accepted at byte 0; the seek after the
                    // write keeps the next write at byte 0 too.
                    folderBackstep.Write(backstepLength);
                    folderBackstep.Seek(0, SeekOrigin.Begin);
                }
                else
                {
                    //if there is a write failure close file so that next transfer reads correct value
                    _logger.WarnFormat("Failed writing packet to address [0x{1:x}] for Controller with serial number {0}", SerialNumber, backstepLength);
                    // Closing the file keeps the last recorded offset for the next call.
                    folderBackstep.Close();
                    return false;
                }
                backstepLength += maxSize;
                address += (uint)maxSize;
            }
            folderBackstep.Close();
            return true;
        }

        /// <summary>
        /// Drops the session and every queued change; MemImage keeps the edits already made to it.
        /// </summary>
        public void InvalidateSession()
        {
            SessionActive = false;
            _commandQueue.Clear();
        }

        /// <summary>
        /// Encodes one change as a tagged address, a length and the data. Under 7 bytes it uses a
        /// 5-byte header with FlashCommand added and a 1-byte length; 7 to 9 bytes use a 6-byte
        /// header with 0x20000000 added and a 2-byte length; 10 or more use a 7-byte header with
        /// 0x30000000 added and 3 length bytes. Example: 2 bytes queued at 0x40001234 encode as
        /// address 0x50001234, length 2 and the 2 bytes, 7 bytes in all.
        /// </summary>
        private static byte[] CommandToByteArray(CommandQueueData cmd)
        {
            if (cmd.Data.Length < 0x07)
            {
                var bd = new byte[5 + cmd.Data.Length];

                bd[4] = (byte)cmd.Data.Length;
                Array.Copy(cmd.Data, 0, bd, 5, cmd.Data.Length);
                Array.Copy(ConvertUtil.ToByteArray(cmd.Address + FlashCommand), 0, bd, 0, 4);

                return bd;
            }

            if (cmd.Data.Length < 0x0a)
            {
                var bd = new byte[6 + cmd.Data.Length];

                Array.Copy(ConvertUtil.ToByteArray((UInt16)cmd.Data.Length), 0, bd, 4, 2);

                Array.Copy(cmd.Data, 0, bd, 6, cmd.Data.Length);
                Array.Copy(ConvertUtil.ToByteArray(cmd.Address + 0x20000000), 0, bd, 0, 4);

                return bd;
            }
            else
            {
                //large command

                var bd = new byte[7 + cmd.Data.Length];

                Array.Copy(ConvertUtil.ToByteArray((uint)cmd.Data.Length), 0, bd, 4, 3);
                Array.Copy(ConvertUtil.ToByteArray(cmd.Address + 0x30000000), 0, bd, 0, 4);
                Array.Copy(cmd.Data, 0, bd, 7, cmd.Data.Length);

                return bd;
            }
        }

        /// <summary>
        /// Splits the value low byte first, so 0x1234 is written as 0x34 at address and 0x12 at
        /// address + 1, the order GetShort reads back.
        /// </summary>
        public bool Write(uint address, UInt16 idata)
        {
            var data = new byte[2];

            for (int n = 0; n < 2; n++)
            {
                data[n] = Convert.ToByte(idata & 0xff);
                idata = (UInt16)(idata >> 8);
            }

            return Write(address, data);
        }

        /// <summary>
        /// Wraps one byte as an array so it goes through the same checks and queuing.
        /// </summary>
        public bool Write(uint address, byte idata)
        {
            var data = new byte[1];

            data[0] = idata;

            return Write(address, data);
        }

        /// <summary>
        /// Copies from MemImage, not from the device. Addresses whose top nibble is 0xF are
        /// refused, and an out-of-range read or a missing image sets ImageCorrupt. Both cases
        /// return an empty array, which is how a caller can tell a failure.
        /// </summary>
        public byte[] Read(uint address, int length)
        {
            try
            {
                if ((address & 0xf0000000) != 0xf0000000)
                {
                    var data = new byte[length];
                    for (var count = 0; count < length; count++)
                    {
                        data[count] = MemImage[address + count];
                    }
                    return data;
                }

                _logger.Error("Trying to read memory with an invalid address");
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Failed loading data from image, {0}, address = {1}, length = {2}", ex, address, length);
                ImageCorrupt = true;
            }
            return new byte[0];
        }

        /// <summary>
        /// Reads the whole device memory in 0x84-byte pieces twice: first with extra address bits
        /// (0x10000000 for data memory, 0x05000 ORed in for app memory) into a .cache file, then
        /// without them into a .sav file. It then writes the local image to a .mem file, deleting
        /// and recreating each file.
        /// </summary>
        public void DumpMemory()
        {
            uint count;
            byte[] data;

            var memImageFilename = Path.Combine(_filePath, _memoryName + ".sav");
            var cacheFileName = System.IO.Path.Combine(_filePath, _memoryName + ".cache");

            if (File.Exists(cacheFileName))
            {
                File.Delete(cacheFileName);
            }

            var memoryDumpWriter = new System.IO.BinaryWriter(File.Open(cacheFileName, FileMode.CreateNew));

            for (count = 0; count < MemImage.Length; count += 0x84)
            {
                data = _memType == MEMTYPE.MEMTYPE_DATA ? ReadDevice(count | 0x10000000, 0x84) : ReadDevice(count | 0x05000, 0x84);

                // A failed read returns an empty array, so that piece adds nothing to the file and
                // the later pieces shift up.
                memoryDumpWriter.Write(data);
            }

            memoryDumpWriter.Flush();
            memoryDumpWriter.Close();

            if (File.Exists(memImageFilename))
            {
                File.Delete(memImageFilename);
            }

            memoryDumpWriter = new BinaryWriter(File.Open(memImageFilename, FileMode.CreateNew));

            for (count = 0; count < MemImage.Length; count += 0x84)
            {
                data = ReadDevice(count, 0x84);

                memoryDumpWriter.Write(data);
            }

            memoryDumpWriter.Flush();
            memoryDumpWriter.Close();

            memImageFilename = Path.Combine(_filePath, _memoryName + ".mem");
            if (File.Exists(memImageFilename))
            {
                File.Delete(memImageFilename);
            }

            memoryDumpWriter = new BinaryWriter(File.Open(memImageFilename, FileMode.CreateNew));
            memoryDumpWriter.Write(MemImage);

            memoryDumpWriter.Flush();
            memoryDumpWriter.Close();
        }

        /// <summary>
        /// Reads the device range (data memory 0 to 0x5000, app memory 0x22 to 0x515E) in 0x84-byte
        /// pieces, compares each piece with MemImage, and returns false on any short read or
        /// differing byte. Device bytes go to _VFY.sav and local bytes to _ACT.sav; the static
        /// constructor deletes both at the next process start.
        /// </summary>
        public bool VerifyImage()
        {
            uint count;
            bool returnCode = true;
            var length = EepromImageLength;

            var verifyImageFile = Path.Combine(_filePath, _memoryName + "_VFY.sav");

            if (File.Exists(verifyImageFile))
            {
                File.Delete(verifyImageFile);
            }

            var memoryDumpWriter = new BinaryWriter(File.Open(verifyImageFile, FileMode.CreateNew));

            if (_memType == MEMTYPE.MEMTYPE_DATA)
            {
                count = 0;
                length = STARTOfHeap;
            }
            else
            {
                count = EepromVariableSTART;
                length = EepromImageLength;
            }

            for (; count < length; count += 0x84)
            {
                var data = ReadDevice(count, 0x84);

                // A short or empty reply fails the check, but the loop still reads and dumps every
                // remaining piece.
                if (data.Length != 0x84)
                {
                    returnCode = false;
                }

                for (int n = 0; n < data.Length; n++)
                {
                    if (MemImage[count + n] != data[n])
                    {
                        returnCode = false;
                    }
                }

                memoryDumpWriter.Write(data);
            }

            memoryDumpWriter.Flush();
            memoryDumpWriter.Close();

            var actualImageFile = Path.Combine(_filePath, _memoryName + "_ACT.sav");

            if (File.Exists(actualImageFile))
            {
                File.Delete(actualImageFile);
            }

            memoryDumpWriter = new BinaryWriter(File.Open(actualImageFile, FileMode.CreateNew));

            const int partSize = 0x84;
            var memoryPart = new byte[partSize];

            if (_memType == MEMTYPE.MEMTYPE_DATA)
            {
                count = 0;
                length = STARTOfHeap;
            }
            else
            {
                count = EepromVariableSTART;
                length = EepromImageLength;
            }

            for (; count < length; count += partSize)
            {
                Array.Copy(MemImage, count, memoryPart, 0, partSize);

                memoryDumpWriter.Write(memoryPart);
            }

            memoryDumpWriter.Flush();
            memoryDumpWriter.Close();

            return returnCode;
        }

        /// <summary>
        /// Read a memory location from the device.
        /// </summary>
        public byte[] ReadDevice(uint address, int length)
        {
            // The request is a 4-byte address with READ (data) or 0x20000000 (app) ORed in, then
            // one length byte, so a length above 255 does not fit. The reply is returned only when
            // the channel reports at least length + 8 bytes; otherwise the result is an empty
            // array.
            var response = default(byte[]);
            var message = new byte[5];

            if (_memType == MEMTYPE.MEMTYPE_DATA)
            {
                address = address | READ;
            }
            else
            {
                address = address | 0x20000000;
            }
            Array.Copy(ConvertUtil.ToByteArray(address), message, 4);
            message[4] = (byte)length;
            if (_airChannel.SendMessageCrc32(_macAddress, BOARD_CMD.CMD_ADDR, message, out response))
            {
                if (response != null)
                {
                    if (_airChannel.Len >= (length + 8))
                    {
                        return response;
                    }
                }
            }
            return new byte[0];
        }

        /// <summary>
        /// Assembles two bytes low byte first, so bytes 0x34, 0x12 at address give 0x1234. Beyond
        /// the image it sets ImageCorrupt and returns 0, which is also a possible stored value.
        /// </summary>
        public UInt16 GetShort(uint address)
        {
            UInt16 data = 0;

            if (address + 2 <= MemImage.Length)
            {
                for (int n = 1; n >= 0; n--)
                {
                    data = (UInt16)(data << 8);
                    data += MemImage[address + n];
                }
                return data;
            }

            _logger.Error("Trying to read memory beyond EoF");
            ImageCorrupt = true;
            return 0;
        }

        /// <summary>
        /// Uses the same order over four bytes: 0x78, 0x56, 0x34, 0x12 give 0x12345678.
        /// </summary>
        public uint GetLong(uint address)
        {
            uint data = 0;

            if (address + 4 <= MemImage.Length)
            {
                for (int n = 3; n >= 0; n--)
                {
                    data = data << 8;
                    data += MemImage[address + n];
                }
                return data;
            }
            _logger.Error("Trying to read memory beyond EoF");
            ImageCorrupt = true;
            return data;
        }

        /// <summary>
        /// Removes the .transferStatus file, which WriteImageToNano also deletes after a timeout;
        /// the .firmware progress files are left alone.
        /// </summary>
        public void DeleteImageTransferStatusFile()
        {
            if (File.Exists(_fileNameImage + ".transferStatus"))
            {
                File.Delete(_fileNameImage + ".transferStatus");
            }
        }

        /// <summary>
        /// Deletes the image and session files, so the next FillMemoryArraysAndOpenFiles for this
        /// device and memory type fails and marks the image corrupt.
        /// </summary>
        public void RemoveFromPersistentStorage()
        {
            if (!string.IsNullOrEmpty(_fileNameImage))
                if (File.Exists(_fileNameImage))
                {
                    File.Delete(_fileNameImage);
                }

            if (!string.IsNullOrEmpty(_fileNameSession) && File.Exists(_fileNameSession))
            {
                File.Delete(_fileNameSession);
            }
        }

        /// <summary>
        /// Deletes both resume files, so the next WriteImageToNano starts from the beginning.
        /// </summary>
        public void DeleteFirmwareProgressHistory()
        {
            if (File.Exists(_fileNameImage + FirmwareMainProgressFileSuffix))
            {
                File.Delete(_fileNameImage + FirmwareMainProgressFileSuffix);
            }

            if (File.Exists(_fileNameImage + FirmwareFirstBlockProgressFileSuffix))
            {
                File.Delete(_fileNameImage + FirmwareFirstBlockProgressFileSuffix);
            }
        }

        #endregion Private Methods
    }
}
