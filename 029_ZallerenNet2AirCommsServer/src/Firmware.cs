/*
 * Loads a firmware file and turns it into the byte image sent to a device. A constructor fixes the
 * file path, the format and, for V2 bootloader devices, the device type. Each read of
 * FirmwareImage then rereads the file through GetDataFromFile. That method first checks a SHA1
 * hash over the file's S28 and S8 lines, then builds the ':' address records into a byte list
 * padded with 0xFF. GetUpdateVersion reads a version from a file's first line and keeps it in a
 * static cache shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using log4net;
using Microsoft.Win32;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.AirCommsServer
{
    public partial class Firmware
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public Firmware(String fileName)
        {
            _fileFormat = "MK2";
            _fileName = GetFilename(fileName);
        }

        public Firmware(string fileName, string fileFormat)
        {
            // MK2 is set first and then replaced, so any format text other than exactly MK2 makes
            // FirmwareImage take the Mk1 path.
            _fileFormat = "MK2";
            _fileName = GetFilename(fileName);
            _fileFormat = fileFormat;
        }

        public Firmware(String fileName, DeviceType deviceType)
        {
            _fileFormat = "MK2";
            _fileName = GetFilename(fileName);
            _devType = deviceType;
            // Only this constructor sets the V2 bootloader flag, and in FirmwareImage that flag
            // outranks the file format.
            _isV2BootLoader = true;
        }

        /// <summary>
        /// An empty name is replaced by the InstallPath value under the LocalMachine key named by
        /// RegistryFunctions, with firmware.nano.txt appended directly. The stored path must
        /// therefore end in a separator. A missing key throws, while a missing InstallPath value
        /// leaves just the relative name firmware.nano.txt.
        /// </summary>
        private string GetFilename(string fileName)
        {
            if (fileName.Equals(""))
            {
                var key = Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey(""));
                if (key == null)
                {
                    throw new NullReferenceException("regkey cannot be null");
                }
                var value = key.GetValue("InstallPath");
                return ((value == null) ? null : value.ToString()) + "firmware.nano.txt";
            }

            return fileName;
        }

        /// <summary>
        /// Joins the S28 and S8 lines in file order with no separators and hashes the ASCII text
        /// with SHA1. Its Base64 form is compared with the text after the fifth character of the
        /// S804 line, and the last S804 line wins if there are several. No S804 line, a mismatch or
        /// any exception gives false.
        /// </summary>
        private bool CheckHash(IEnumerable<string> firmwareFileText)
        {
            var result = false;
            var computedHash = "";
            var fileHash = "";

            var hashBytes = new StringBuilder("");

            try
            {
                using (SHA1 mySHA1 = new SHA1CryptoServiceProvider())
                {
                    foreach (var line in firmwareFileText)
                    {
                        // S804 is tested before the general S8 branch, so the stored hash line is
                        // never hashed into itself.
                        if (line.StartsWith("S28", StringComparison.InvariantCultureIgnoreCase))
                        {
                            hashBytes.Append(line);
                        }
                        else if (line.StartsWith("S804", StringComparison.InvariantCultureIgnoreCase))
                        {
                            fileHash = line.Substring(5);
                        }
                        else if (line.StartsWith("S8", StringComparison.InvariantCultureIgnoreCase))
                        {
                            hashBytes.Append(line);
                        }
                    }
                    computedHash = Convert.ToBase64String(mySHA1.ComputeHash(Encoding.ASCII.GetBytes(hashBytes.ToString())));
                    if (!fileHash.Equals(computedHash) || fileHash.Equals(string.Empty))
                    {
                        _logger.ErrorFormat("The hash code of file {0} is invalid", _fileName);
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Exception during CheckHash: {0}!", ex);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Not cached: every read opens, hash-checks and parses the file again. A file that fails
        /// the hash or parsing gives an empty array.
        /// </summary>
        public byte[] FirmwareImage
        {
            get
            {
                if (_isV2BootLoader)
                {
                    return GetFirmwareImageV2Bootloader(_fileName, _devType);
                }

                if (_fileFormat == "MK2")
                {
                    return GetMk2FirmwareImage(_fileName);
                }

                return GetMk1FirmwareImage(_fileName);
            }
        }

        /// <summary>
        /// Keyed by the exact file name string, so two spellings of one path are read separately. A
        /// version of 0 is cached too, so a file missing on the first call keeps reporting 0 for
        /// the life of the process.
        /// </summary>
        private static readonly Dictionary<string, uint> VersionCache = new Dictionary<string, uint>();

        public static uint GetUpdateVersion(string fileName)
        {
            // The lock also covers the file read, so concurrent callers wait for one another even
            // for different files.
            lock (VersionCache)
            {
                if (VersionCache.ContainsKey(fileName))
                {
                    return VersionCache[fileName];
                }

                var version = 0U;
                string verLine;

                // Only FileNotFoundException is caught here; other I/O errors propagate to the
                // caller.
                try
                {
                    if (File.Exists(fileName))
                    {
                        using (var sr = new StreamReader(fileName))
                        {
                            verLine = sr.ReadLine();
                        }
                    }
                    else
                    {
                        _logger.ErrorFormat("The file {0} does not exist.", fileName);
                        verLine = "";
                    }
                }
                catch (FileNotFoundException ex)
                {
                    _logger.Error("An exception occurred whilst trying to read version from " + fileName +
                                  " in GetUpdateVersion", ex);
                    verLine = "";
                }

                // Only a first line starting exactly with Firmware Version: counts, and the rest
                // is parsed as an unsigned integer, so Firmware Version: 1234 gives 1234. Text
                // that does not parse throws before anything is cached.
                if (!string.IsNullOrEmpty(verLine) && verLine.StartsWith("Firmware Version:", StringComparison.Ordinal))
                {
                    version = uint.Parse(verLine.Substring("Firmware Version:".Length), CultureInfo.InvariantCulture);
                }

                VersionCache[fileName] = version;
                return version;
            }
        }

        private byte[] GetMk2FirmwareImage(string fileName)
        {
            int maxAddress;
            string versionText;

            // Passes 0 as skipBytesBefore so every data byte is kept, and discards the padded end
            // address and the header text.
            return GetDataFromFile(fileName, 0, out maxAddress, out versionText).ToArray();
        }

        /// <summary>A Mk1 file holds the plain image, read as a Mk2 file is.</summary>
        private byte[] GetMk1FirmwareImage(string fileName)
        {
            return GetMk2FirmwareImage(fileName);
        }

        /// <summary>
        /// A lock with the V2 bootloader takes the image from the application start of its type
        /// (as FirmwareUpdate writes it), so the bytes before it are left out.
        /// </summary>
        private byte[] GetFirmwareImageV2Bootloader(string fileName, DeviceType deviceType)
        {
            int maxAddress;
            string versionText;
            var data = GetDataFromFile(fileName, 0, out maxAddress, out versionText);
            // EasyProxNano, EasyProxNanoMifare and EasyProxII use the Nano application start and
            // all other types use the Paxlock one. The low 24 bits of that constant serve as the
            // byte index into the image.
            var start = (int)((deviceType == DeviceType.EasyProxNano || deviceType == DeviceType.EasyProxNanoMifare || deviceType == DeviceType.EasyProxII
                ? BaseImageOffsets.NANO_FLASH_APPLICATION_START : BaseImageOffsets.PAXLOCK_FLASH_APPLICATION_START) & 0x00FFFFFF);
            // An image no longer than that index, including the empty list from a failed read, is
            // returned whole.
            return data.Count > start ? data.GetRange(start, data.Count - start).ToArray() : data.ToArray();
        }

        /// <summary>
        /// Returns the image as a list indexed by address. It sets versionText to the first line
        /// when that line starts with the expected banner. The first and last lines are never
        /// parsed as records. A failed hash, an unknown record type or any other exception yields
        /// an empty list.
        /// </summary>
        private List<byte> GetDataFromFile(string fileName, int skipBytesBefore, out int maxAddress, out string versionText)
        {
            var byteCount = 0;

            int index;

            // Holds the upper address in units of 256 bytes; it is set by type 02 and 04 records
            // and kept for later data records.
            var baseAddress = 0;

            int address;

            var data = new List<byte>();

            maxAddress = 0;

            versionText = "";

            try
            {
                _logger.InfoFormat("Using firmware file: {0}", fileName);
                string[] strArray = File.ReadAllLines(fileName);
                if (!CheckHash(strArray))
                {
                    return data;
                }

                if (strArray[0].StartsWith("; Zalleren Net2 MK2 Firmware File"))
                {
                    versionText = strArray[0];
                }

                for (int lineIndex = 1; lineIndex < strArray.Length - 1; ++lineIndex)
                {
                    string line = strArray[lineIndex];

                    //we have reached the end of the record, we find a non-length line
                    if (line.Length < 8)
                        break;

                    if (line[0] == ':')
                    {
                        //we have reached a start-line

                        address = index = 0;

                        // Characters 7 and 8 hold the record type and characters 9 to 12 the first
                        // two data bytes. For a type 02 record with data 1000, baseAddress =
                        // 0x10*16 + 0x00 = 256, so a later data record at 0x0000 lands at (256 +
                        // 0) * 256 = 0x10000.
                        if (line[7] == '0' && line[8] == '2')
                        {
                            baseAddress = Convert.ToByte(line.Substring(9, 2), 16);
                            baseAddress = baseAddress * 16 + Convert.ToByte(line.Substring(11, 2), 16);
                            byteCount = 0;
                        }
                        else if (line[7] == '0' && line[8] == '4')
                        {
                            // For a type 04 record with data 0001, baseAddress becomes 1 and then
                            // 1 << 8 = 256, giving the same 0x10000 for the next data record.
                            baseAddress = Convert.ToByte(line.Substring(9, 2), 16);
                            baseAddress = baseAddress * 16 + Convert.ToByte(line.Substring(11, 2), 16);
                            byteCount = 0;
                            baseAddress = baseAddress << 8;
                        }
                        else if (line[7] == '0' && line[8] == '0')
                        {
                            // A data record such as :10010000 gives 16 bytes at (baseAddress +
                            // 0x01) * 256 + 0x00, which is 0x100 when baseAddress is 0; its bytes
                            // start at character 9.
                            index = 9;
                            byteCount = Convert.ToByte(line.Substring(1, 2), 16);
                            address = (baseAddress + Convert.ToByte(line.Substring(3, 2), 16)) * 256;
                            address += Convert.ToByte(line.Substring(5, 2), 16);
                        }
                        else if (line[7] == '0' && line[8] == '1')
                        {
                            // An end record adds no data, and address stays 0, so no padding
                            // follows it.
                            byteCount = 0;
                        }
                        else
                            throw new ApplicationException("The file has an invalid file format.");

                        // Fills the gap from the highest address so far up to this record's start
                        // with 0xFF. List positions match addresses only while records come in
                        // ascending order, because a lower address is appended after the current
                        // end.
                        for (int i = maxAddress; i < address; i++)
                            data.Add((byte)0xFF);

                        if (byteCount > 0)
                        {
                            for (int i = 0; i < byteCount; i++)
                            {
                                // Both callers pass 0 for skipBytesBefore, so this check always
                                // holds for them.
                                if (address >= skipBytesBefore)
                                {
                                    data.Add(Convert.ToByte(line.Substring(index, 2), 16));
                                    address++;
                                }

                                index += 2;
                            }
                        }

                        if (address > maxAddress)
                            maxAddress = address;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception during GetDataFromFile " + fileName, ex);
                return new List<byte>();
            }
            // Rounds the end up to a multiple of 16 and pads with 0xFF to that length: 0x1F3 + 15
            // = 0x202, masked to 0x200.
            maxAddress = (maxAddress + 15) & 0xFFF0;

            for (int i = data.Count; i < maxAddress; i++)
                data.Add(0xFF);

            return data;
        }

        /// <summary>
        /// Writes value little-endian at offset to offset + 3, so 0x12345678 is stored as 78 56 34
        /// 12. The array needs four bytes of room from offset.
        /// </summary>
        private void AddUInt32ToToByteArray(ref byte[] array, int offset, uint value)
        {
            array[offset++] = Convert.ToByte((value & 0xFF));
            array[offset++] = Convert.ToByte(((value >> 8) & 0xFF));
            array[offset++] = Convert.ToByte(((value >> 16) & 0xFF));
            array[offset] = Convert.ToByte(((value >> 24) & 0xFF));
        }

        /// <summary>
        /// Set only by the DeviceType constructor, and _devType is read only when this flag is
        /// true.
        /// </summary>
        private readonly bool _isV2BootLoader;

        private readonly DeviceType _devType;

        private string _fileName;

        private string _fileFormat;
    }
}
