/*
 * Decodes an ACU output data message (function code 0x17) into six device versions and stores two
 * of them in the database. ExtractDetailFromMessage fills DeviceInfo from fixed byte offsets
 * through BuildVersionInfo. StoreEthernetDetail then reads DeviceInfo, turns the Ethernet and FPGA
 * versions into numbers with GetVersionNo and passes them, with the serial number, to a stored
 * procedure. Storing therefore depends on an earlier extract that took the 24-byte branch.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using log4net;
using System.Reflection;
using Zalleren.Net2.Comms.N2CE;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Language;

namespace Zalleren.Net2.CommsServerUtils
{
    public class DeviceDetail
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Properties

        /// <summary>
        /// Within this class, only the 24-byte branch of ExtractDetailFromMessage sets this;
        /// otherwise it stays null or keeps its earlier value.
        /// </summary>
        public DeviceVersionInformation DeviceInfo
        {
            get;
            set;
        }
        
        #endregion

        #region Extract Message Methods
        
        /// <summary>
        /// Takes an output data message (0x17) from the ACU and extracts the required information
        /// </summary>
        public bool ExtractDetailFromMessage(INet2Message acuMesg)
        {
            // Any other function code is logged and rejected before the checksum is checked.
            if ((int)acuMesg.FunctionCode != 0x17)
            {
                _logger.ErrorFormat("Invalid Message - function code = {0}", acuMesg.FunctionCode);
                return false;
            }

            if (!acuMesg.ChecksumOK)
            {
                _logger.Error("Invalid Message - Checksum failed");
                return false;
            }       
                
            // A 24-byte payload holds six three-byte versions (major, minor, revision) at offsets
            // 0 to 17; bytes 18 to 23 are not read.
            if (acuMesg.Data.Length == 0x18)
            {
                DeviceInfo = new DeviceVersionInformation
                {
                    PublicVersion = BuildVersionInfo(acuMesg.Data, 0, 1, 2),
                    ApplicationVersion = BuildVersionInfo(acuMesg.Data, 3, 4, 5),
                    EthernetVersion = BuildVersionInfo(acuMesg.Data, 6, 7, 8),
                    FpgaVersion = BuildVersionInfo(acuMesg.Data, 9, 10, 11),
                    BootloaderVersion = BuildVersionInfo(acuMesg.Data, 12, 13, 14),
                    HardwareVersion = BuildVersionInfo(acuMesg.Data, 15, 16, 17)
                };

                return true;
            }
            else if (acuMesg.Data.Length == 0x1a)
            {
                // public version drivers where rev number excluded
                return true;
            }
            else
            {
                // Any length other than 24 or 26 is rejected here; a 26-byte payload returns true
                // and leaves DeviceInfo unchanged.
                _logger.ErrorFormat("Unknown Message length: {0}", acuMesg.Data.Length);
                return false;
            }
        }

        /// <summary>
        /// Takes a version to get the numeric int value.
        /// </summary>
        public uint GetVersionNo(VersionInfo vInfo)
        {
            // Packs the parts as decimal digits, so 2.3.4 gives 200 + 30 + 4 = 234; a minor above
            // 9 spills into the hundreds, so 1.12.0 gives 220.
            return Convert.ToUInt32((vInfo.Major * 100) + (vInfo.Minor * 10) + vInfo.Revision);
        }

        /// <summary>
        /// Takes a version to get the revision value.
        /// </summary>
        public byte GetRevision(VersionInfo vInfo)
        {
            return vInfo.Revision;
        }
        
        #endregion

        #region Store Methods
        /// <summary>
        /// Takes the device detail and stores it in the DB for the controller by serial number.
        /// </summary>
        public bool StoreEthernetDetail(uint serialNo)
        {
            try
            {
                // If no 24-byte message has been extracted, DeviceInfo is null and this throws;
                // the catch logs it and the method returns false.
                uint fpgaVersionNo = GetVersionNo(DeviceInfo.FpgaVersion);
                uint etherVerNo = GetVersionNo(DeviceInfo.EthernetVersion);             
                bool sbc = true;

                // Build param list
                SqlParameter[] param = 
                {
                    new SqlParameter("@XtraId", SqlDbType.Int) { Value = Convert.ToInt32(serialNo) },
                    new SqlParameter("@XtraType", SqlDbType.Int) { Value = Convert.ToInt32(etherVerNo) },
                    new SqlParameter("@XtraValue", SqlDbType.Int) { Value = Convert.ToInt32(fpgaVersionNo) }
                };

                // XtraId, XtraType and XtraValue carry the serial, Ethernet and FPGA numbers; a
                // serial above int.MaxValue makes Convert.ToInt32 throw into the same catch.
                DataProvider.ExecuteNonQuery("sceUpdateSystemExtra", param);
                return sbc;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return false;
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Builds the version info
        /// </summary>
        private VersionInfo BuildVersionInfo(byte[] buffer, int majorIdx, int minorIdx, int revisionIdx)
        {
            return new VersionInfo
            {
                Major = buffer[majorIdx],
                Minor = buffer[minorIdx],
                Revision = buffer[revisionIdx]
            };
        }

        #endregion
    }
}
