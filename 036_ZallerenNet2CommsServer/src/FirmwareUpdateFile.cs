/*
 * Loads the S-record firmware image for one device signature from a Firmware folder found through
 * a registry path and hands it to an update sequence. Version checks read the first line of the
 * last-loaded file for Plus kinds, or look up the settings manifest for Minus kinds, and compare
 * that against the unit's packed version number. Before any lines are handed out, a SHA-1 over the
 * S0 and S1 records is compared with the hash carried on an @CA line, and a mismatch aborts the
 * update. Gateway and Rosslare units carry two images, and the target's ActiveBank picks one, so
 * _firmware changes per target and CalculateHash or DeriveActiveFirmware must run before lines are
 * read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using Microsoft.Win32;

using Zalleren.Net2.CommsServer.Exceptions;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Each instance is bound to one device signature at construction, while _firmware and the hash
    /// fields persist between calls, so an instance serving several targets carries their values
    /// from one call to the next.
    /// </summary>
    public class FirmwareUpdateFile
    {
        /// <summary>
        /// Lines of the image in use. It is set once for Lift, Plus and Minus; for Gateway and
        /// Rosslare it starts null and is replaced per target with one of _firmwareBanks or an
        /// empty array.
        /// </summary>
        private string[] _firmware;
        /// <summary>
        /// Two images, set only for Gateway and Rosslare: index 0 is the first file named in the
        /// constructor and index 1 the second.
        /// </summary>
        private readonly string[][] _firmwareBanks;

        public const string PlusRev2Descriptor = "PlusRev2";
        public const string PlusRev3Descriptor = "PlusRev3";

        /// <summary>
        /// Lift and Plus map to DeviceType.Plus and the rest to DeviceType.Minus, which decides
        /// which version check IsFirmwareVersionDifferent runs.
        /// </summary>
        private readonly DeviceType _acuType;
        private readonly DeviceSignatureEnum _deviceSignature;

        private string _calculatedHash = "";
        private string _readHash = "";
        /// <summary>
        /// Path of the last file GetFirmwareLines loaded; for the two-bank devices that is the
        /// second file, and both version methods read only this file.
        /// </summary>
        private string _filePath = "";

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Every file for the signature is loaded eagerly, so a missing registry key or file
        /// surfaces here as FileNotFoundException; an unlisted signature throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public FirmwareUpdateFile(DeviceSignatureEnum deviceSignature)
        {
            _deviceSignature = deviceSignature;

            switch (deviceSignature)
            {
                case DeviceSignatureEnum.Lift:
                    {
                        _acuType = DeviceType.Plus;
                        _firmware = GetFirmwareLines("LiftFirmware.srec");
                        break;
                    }

                case DeviceSignatureEnum.Plus:
                    {
                        _acuType = DeviceType.Plus;
                        _firmware = GetFirmwareLines("PlusFirmware.srec");
                        break;
                    }

                case DeviceSignatureEnum.Minus:
                    {
                        _acuType = DeviceType.Minus;
                        _firmware = GetFirmwareLines("MinusFirmware.srec");
                        break;
                    }

                case DeviceSignatureEnum.Gateway:
                    {
                        _firmwareBanks = new string[][]
                        {
                            GetFirmwareLines("BFirmware.srec"),
                            GetFirmwareLines("GWFirmware.srec")
                        };

                        _acuType = DeviceType.Minus;
                        break;
                    }
                case DeviceSignatureEnum.Rosslare:
                    {
                        _firmwareBanks = new string[][]
                        {
                            GetFirmwareLines("B1161TecFirmware.srec"),
                            GetFirmwareLines("RWFirmware.srec"),
                        };

                        _acuType = DeviceType.Minus;
                        break;
                    }

                default:
                    throw new ArgumentOutOfRangeException(nameof(deviceSignature));
            }
        }

        /// <summary>
        /// Returns true only when a comparable version is found and differs; a first line not
        /// starting with S00 on the Plus path, or no manifest entry on the Minus path, yields
        /// false.
        /// </summary>
        public bool IsFirmwareVersionDifferent(int existingACUVersion)
        {
            var isFirmwareDifferent = false;

            if (existingACUVersion < 0)
                throw new ArgumentOutOfRangeException("existingACUVersion", "Cannot be less than 0");

            if (this._filePath == null || !File.Exists(this._filePath))
            {
                _logger.ErrorFormat("Less than optimal firmware file specified.  They are specifically defined in CommsServerUtils.FirmwareUpdateFile.GetFirmwareLines. Firmware File: {0}", _filePath ?? "null");
                throw new FileNotFoundException("Firmware File was null");
            }

            if (this._acuType == DeviceType.Plus)
            {
                string firmwareLine;
                using (var fileContents = new StreamReader(_filePath))
                {
                    firmwareLine = fileContents.ReadLine();
                }

                if (firmwareLine.Substring(0, 3).Equals("S00")) //Check the file format
                {

                    var firmwareVersion = int.Parse(firmwareLine.Substring(3), CultureInfo.InvariantCulture);

                    // The unit's number is reduced by integer division before comparing: 5445 /
                    // 1089 gives 5, so a file version of 5 matches any value from 5445 through
                    // 6533.
                    var productVersion = existingACUVersion / 1089;

                    if (productVersion != firmwareVersion)
                    {
                        isFirmwareDifferent = true;
                    }
                }
            }
            else
            {
                if (this._acuType == DeviceType.Minus)
                {
                    try
                    {
                        var manifest = Settings.FirmwareManifest;

                        string manifestDeviceString;
                        switch (this._deviceSignature)
                        {
                            case DeviceSignatureEnum.Minus:
                                manifestDeviceString = FirmwareManifest.MinusDeviceDescriptor;
                                break;

                            case DeviceSignatureEnum.Gateway:
                                manifestDeviceString = FirmwareManifest.GatewayDeviceDescriptor;
                                break;
                            case DeviceSignatureEnum.Rosslare:
                                manifestDeviceString = FirmwareManifest.RosslareDeviceDescriptor;
                                break;
                            // Lift and Plus never reach here because they map to DeviceType.Plus;
                            // with an empty descriptor, First below throws unless some entry has
                            // an empty DeviceType.
                            default:
                                manifestDeviceString = "";
                                _logger.ErrorFormat("Device Signature does NOT exist in Manifest DeviceType. Firmware file where ACU(Revision);Device signature: {0}", _deviceSignature);
                                break;
                        }

                        System.Console.WriteLine("Firmware Manifest generated: " + manifest.ManifestDate);

                        // First throws InvalidOperationException when no entry matches; the catch
                        // below logs it and the method returns false.
                        var deviceInformation = manifest.DeviceInformationSet
                            .First(deviceInfo => deviceInfo.DeviceType == manifestDeviceString);

                        // The number is unpacked in base 31: Major = v / 961 (31*31), Minor = (v /
                        // 31) % 31, Revision = v % 31. For v = 1000 that gives Major 1, Minor 32 %
                        // 31 = 1, Revision 1000 - 992 = 8, so 1.1.8; Major is not reduced modulo
                        // 31.
                        var existingPublicVersion = new PublicVersion();
                        existingPublicVersion.Major = existingACUVersion / 961;
                        existingPublicVersion.Minor = (existingACUVersion / 31) % 31;
                        existingPublicVersion.Revision = (existingACUVersion % 31);

                        System.Console.WriteLine(deviceInformation.Description + " Firmware version: " + VersionInfo.FormatVersion(deviceInformation.PublicVersion));

                        if (deviceInformation.PublicVersion.Major != existingPublicVersion.Major ||
                            deviceInformation.PublicVersion.Minor != existingPublicVersion.Minor ||
                            deviceInformation.PublicVersion.Revision != existingPublicVersion.Revision)
                            isFirmwareDifferent = true;
                    }
                    catch (InvalidOperationException)
                    {
                        _logger.WarnFormat("FirmwareUpdateFile: Device not found within FirmwareManifest. Device Signature: {0}.", _acuType);
                    }
                }
            }

            return isFirmwareDifferent;
        }

        /// <summary>
        /// Reads the first line of _filePath and, if it starts with S00, strips any 0x and parses
        /// the rest as a decimal uint, so 0x12 yields 12; any other first line returns 0.
        /// </summary>
        public uint GetUpdateVersion()
        {
            string firmwareLine;
            uint version = 0;
            using (var fileContents = new StreamReader(this._filePath))
            {
                firmwareLine = fileContents.ReadLine() ?? "";
            }

            if (firmwareLine.Substring(0, 3).Equals("S00")) //Check the file format
            {
                version = uint.Parse(firmwareLine.Substring(3).Replace("0x", ""), CultureInfo.InvariantCulture);
            }

            return version;
        }

        public List<string> GetSRecordLines(ACU target)
        {
            var result = new List<string>();

            if (this._deviceSignature == DeviceSignatureEnum.Gateway)
            {
                if (!DeriveActiveFirmware(target))
                {
                    return result; // return empty list of commands.
                }
            }

            if (_firmware == null)
            {
                _logger.ErrorFormat("FirmwareUpdateFile.GetSRecordLines() was called with no firmware for target:{0}.  Check Release-Handling directory for correct firmware.", target.Address);
            }
            // For Rosslare the bank is chosen inside CalculateHash; for Gateway it was already
            // chosen above.
            CalculateHash(target);

            if (!this._readHash.Equals(this._calculatedHash))
                throw new FirmwareUpdateException("The hash calculated by the server: " + _calculatedHash +
                                                  " does not match with the server read value: " + _readHash);
            foreach (var line in this._firmware)
            {
                // Lines not starting with S or s, such as the @CA hash line, are skipped.
                if (line.StartsWith("S", StringComparison.InvariantCultureIgnoreCase))
                {
                    int address = 0;

                    // The address follows the two-character type and the two-character byte count
                    // and is 4, 6 or 8 hex digits for S1, S2 or S3, so S1130098... gives 0x0098.
                    // Other types leave address 0, and because this match is case-sensitive a
                    // lowercase s1 also keeps 0.
                    switch (line.Substring(0, 2))
                    {
                        case "S1":
                            {
                                address = int.Parse(line.Substring(4, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                                break;
                            }
                        case "S2":
                            {
                                address = int.Parse(line.Substring(4, 6), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                                break;
                            }
                        case "S3":
                            {
                                address = int.Parse(line.Substring(4, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                                break;
                            }
                    }

                    switch (this._deviceSignature)
                    {
                        case DeviceSignatureEnum.Lift:
                            // Lift keeps S1 records at exactly 0x98, the only integer in this
                            // range, plus every S2 record; S0 and S3 records are dropped.
                            if ((line.StartsWith("S1", StringComparison.InvariantCultureIgnoreCase) && address >= 0x98 && address < 0x99)
                                || line.StartsWith("S2", StringComparison.InvariantCultureIgnoreCase))
                            {
                                result.Add(line);
                            }
                            continue;

                        case DeviceSignatureEnum.Plus:
                            // Plus keeps only S3 records at address 0x9A or above.
                            if (line.StartsWith("S3", StringComparison.InvariantCultureIgnoreCase) && address >= 0x9A)
                            {
                                result.Add(line);
                            }
                            continue;

                        case DeviceSignatureEnum.Minus:
                        case DeviceSignatureEnum.Gateway:
                        case DeviceSignatureEnum.Rosslare:
                            // The three Minus kinds keep every S3 record regardless of address.
                            if (line.StartsWith("S3", StringComparison.InvariantCultureIgnoreCase))
                            {
                                result.Add(line);
                            }
                            break;

                        default:
                            continue;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// ActiveBank 1 selects _firmwareBanks[1] and ActiveBank 2 selects _firmwareBanks[0],
        /// returning true; any other value logs a warning, leaves _firmware unchanged and returns
        /// false. _firmwareBanks is only set for Gateway and Rosslare instances.
        /// </summary>
        private bool DeriveActiveFirmware(ACU target)
        {
            if (target.ActiveBank == 1)
            {
                _firmware = _firmwareBanks[1];
                return true;
            }
            if (target.ActiveBank == 2)
            {
                _firmware = _firmwareBanks[0];
                return true;
            }
            _logger.WarnFormat("FirmwareUpdateFile target device ActiveBank unrecognised. Expecting 3 or 4 actual={0} in DerveActiveFirmware for address {1}", target.ActiveBank, target.Address);
            return false;
        }

        /// <summary>
        /// Runs the same hash check as GetSRecordLines but returns the result instead of throwing;
        /// it also selects the bank for Gateway and Rosslare targets.
        /// </summary>
        public bool IsFileValid(ACU acu)
        {
            CalculateHash(acu);
            return this._readHash.Equals(this._calculatedHash);
        }

        private void CalculateHash(ACU target)
        {
            //Only generate hash that the gateway device will also generate (apart from the CA line at the start of the srec file
            var hashLinesOnly = new System.Text.StringBuilder("");

            // Bank selection keys on the target's signature, not this instance's. With no usable
            // bank the hash covers an empty string, and since no @CA line is read, _readHash keeps
            // its prior value, so a fresh instance reports a mismatch.
            if ((target.Signature == DeviceSignatureEnum.Gateway || target.Signature == DeviceSignatureEnum.Rosslare) && !DeriveActiveFirmware(target))
            {
                _firmware = new string[0]; // noop on bank revert, i.e. not a candidate for fw update since already reverted, nothing to be done.
                _logger.ErrorFormat("FirmwareUpdateFile.CalculateHash() for {0}:{1}:{2} rejects update since revert bank firmware on target", target.Revision, _acuType, target.Address);
            }

            using (var sha = new System.Security.Cryptography.SHA1CryptoServiceProvider())
            {
                // S0 and S1 lines are joined in file order with no separator, and S2 and S3 lines
                // are not hashed; if several @CA lines exist, the last one wins.
                foreach (var line in this._firmware)
                {
                    if (line.StartsWith("S0", StringComparison.InvariantCultureIgnoreCase))
                        hashLinesOnly.Append(line);
                    else if (line.StartsWith("S1", StringComparison.InvariantCultureIgnoreCase))
                        hashLinesOnly.Append(line);
                    else if (line.StartsWith("@CA", StringComparison.InvariantCultureIgnoreCase))
                        this._readHash = line.Substring(7);

                }

                // The hash is SHA-1 over the ASCII bytes, encoded as Base64, so the @CA text must
                // be Base64 in the same form to compare equal.
                this._calculatedHash = Convert.ToBase64String(sha.ComputeHash(System.Text.Encoding.ASCII.GetBytes(hashLinesOnly.ToString())));
                // this._readHash should contain what came out the file so compare for integrity
            }
        }

        /// <summary>
        /// The path is the FilePath value under the HKLM key from RegistryFunctions.GetRegistryKey
        /// with Firmware\name appended by plain concatenation, so the stored value needs its own
        /// trailing separator. _filePath is recorded before the existence check, then all lines are
        /// returned.
        /// </summary>
        private string[] GetFirmwareLines(string fileName)
        {
            const string filePathKey = @"SOFTWARE\Zalleren\Net2_OUI\Platform";
            var registryKey = Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey(filePathKey));

            if (registryKey == null)
                throw new FileNotFoundException();

            this._filePath = registryKey.GetValue("FilePath")?.ToString() + string.Format(@"Firmware\{0}", fileName);


            if (!File.Exists(this._filePath))
                throw new FileNotFoundException();

            return File.ReadAllLines(this._filePath);
        }
    }
}
