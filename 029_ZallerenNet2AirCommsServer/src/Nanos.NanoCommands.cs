/*
 * Helpers for one Nano device. Init binds the device to a parent air channel, builds its flash and
 * EEPROM images, derives the byte-array MAC that every outgoing command uses, and creates the
 * flash search tables. The SendCommand and SendReadCommand variants wrap a numeric command code
 * and payload into one frame and pass it to an air channel as board command 116. The other members
 * read that flash image (the access-level chain and bit-compatibility checks), convert device
 * status for classic clients, and write channel or firmware changes to the database. Init must run
 * first, because _airChannel, _macAddress and _flash are only assigned there.
 */
using Zalleren.Net2.CommsServerUtils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.IO.Ports;
using Zalleren.Net2.Utils;
namespace Zalleren.Net2.AirCommsServer
{
    public sealed partial class Nanos : Dictionary<ulong, INano>, INanos
    {
        private partial class Nano : INano
        {
            /// <summary>
            /// Does nothing when no handler is subscribed; when there is one, it receives this nano
            /// as sender.
            /// </summary>
            private void RaiseStatusChangeNotificationEvent(Net2Notification notification)
            {
                this._statusChangeNotificationHandler?.Invoke(this, new Net2NotificationEventArgs(notification));
            }

            /// <summary>
            /// Only three flags go into the result, and only when they are false: powerOk sets bit
            /// 1, powerFail sets bit 2 and powerTamper sets bit 3. Tamper sets bit 4 and doorSwitch
            /// sets bit 5 when true. Connected, sounder and delayedOutput are only logged. For
            /// example, status 0x0B gives connected, doorSwitch and powerOk, so the result is 4 | 8
            /// | 32 = 0x2C.
            /// </summary>
            private static uint ConvertToNet2ClassicStatus(byte status)
            {
                bool connected = (status & 1) == 1;
                bool doorSwitch = (status & 2) == 2;
                bool tamper = (status & 4) == 4;
                bool powerOk = (status & 8) == 8;
                bool powerFail = (status & 16) == 16;
                // True only when all of bits 0 to 5 are set, not just a single power bit.
                bool powerTamper = (status & 0x3F) == 63;
                // 132 requires bits 2 and 7 together.
                bool sounder = (status & 132) == 132;
                bool delayedOutput = (status & 0x25) == 37;
                Nanos._logger.DebugFormat("NET2 Classic Connected Status - Connected: {0}, DoorSwitch: {1}, Tamper: {2}, PowerOk: {3}, PowerFail: {4}, PowerTamper: {5}, Sounder: {6}, DelayedOutput: {7}", connected, doorSwitch, tamper, powerOk, powerFail, powerTamper, sounder, delayedOutput);
                return (powerOk ? 0u : 1u) << 1 | (powerFail ? 0u : 1u) << 2 | (powerTamper ? 0u : 1u) << 3 | (tamper ? 1u : 0u) << 4 | (doorSwitch ? 1u : 0u) << 5;
            }

            private void Init(EUI64MAC nanoMacAddress, EUI64MAC channelMacAddress, byte[] systemId)
            {
                ulong value = nanoMacAddress.Value;
                uint serialNumber = EUI64MAC.MacAddressToSerialNumber(value);
                string parentSerial = (channelMacAddress != null) ? channelMacAddress.SerialNumber.ToString() : "null";
                Nanos._logger.InfoFormat("Nano Found MAC: {0}, Nano Serial Number {1}, Parent Channel {2}, Parent Serial {3}", nanoMacAddress.FormattedValue, serialNumber, (channelMacAddress == null) ? "null" : channelMacAddress.FormattedValue, parentSerial);
                this._eui64Mac = nanoMacAddress;
                this._systemId = systemId;
                
                // Uses the named parent channel when it is registered. Otherwise it takes
                // whichever channel the dictionary enumerates first. If no channels exist,
                // _airChannel is left unassigned and no status handler is attached.
                if (channelMacAddress != null && AirChannels.Instance.ContainsKey(channelMacAddress.Value))
                {
                    this._airChannel = AirChannels.Instance[channelMacAddress.Value];
                }
                else
                {
                    Nanos._logger.WarnFormat("Nano {0} can't find it's parent {1}, grabbing first one", serialNumber, parentSerial);
                    lock (AirChannels.InstanceModificationLock)
                    {
                        foreach (IAirChannel channel in AirChannels.Instance.Values)
                        {
                            this._airChannel = (AirChannel)channel;
                            break;
                        }
                    }
                }

                if (this._airChannel != null)
                {
                    this._airChannel.OnChannelStatusChanged += _airChannel_OnDeviceStatusChange;
                }

                // When either image is corrupt, defaults are created and a reinstate is requested.
                // Both memories are then released, and the search tables below are still built
                // over the same _flash object.
                this._flash = new Memory(UsingAirChannel, value, MEMTYPE.MEM_FLASH, 200);
                this._eeprom = new Memory(UsingAirChannel, value, MEMTYPE.MEM_EEPROM, 10);
                if (this._flash.ImageCorrupt || this._eeprom.ImageCorrupt)
                {
                    this.CreateDefaultImagesAndRequestReinstate();
                    this._flash.ReleaseMemory();
                    this._eeprom.ReleaseMemory();
                }
                this._macAddress = new byte[8];
                // Stores the MAC least significant byte first. For example, 0x0102030405060708
                // becomes 08 07 06 05 04 03 02 01, and this array addresses every later command.
                for (int i = 0; i < 8; i++)
                {
                    this._macAddress[i] = Convert.ToByte(value >> 8 * i & 255uL);
                }
                // Each table is built over the same _flash instance, passed by ref.
                this._codeSearch = new SearchConfig(ref this._flash, 83u, 10, 4);
                this._userSearch = new SearchConfig(ref this._flash, 0u, 16, 4);
                this._pinSearch = new SearchConfig(ref this._flash, 82u, 12, 3);
                this._lastHeartbeat = DateTime.Now;
                this._accessLevelAlloc = new SearchConfig(ref this._flash, 0u, 6, 2);
                this._cardSearch = new SearchConfig(ref this._flash, 32u, 12, 4);
                this._timeSlotSearch = new SearchConfig(ref this._flash, 86u, 10, 3);
                // Low-power devices start with a countdown of 120. Other devices start with the
                // shared maximum.
                this._asleepStatusCountdown = (this.LowPowerMode ? 120u : Nanos.EasyproxNanoAsleepCountdownMaximum);
                this.CorrelateBssResponsesAndRebindIfRequired(10u);
            }

            private void _airChannel_OnDeviceStatusChange(object sender, EventArgs e)
            {
                // The sender is cast to TcpBridge, and a warning is logged for any connection
                // state other than 2.
                if ((int)((TcpBridge)sender).BridgeConnection != 2)
                {
                    Nanos._logger.WarnFormat("Nano {0} bridge status changed", this.Eui64Mac.FormattedValue);
                }
            }

            /// <summary>
            /// Follows a chain of 6-byte flash records. Each next index is the low two bits of
            /// NextRecord, so indexes stay in 0..3, and index 3 ends the walk. Records whose next
            /// index is 0 are not collected. The walk also stops when a record points to itself.
            /// For example, start 0 → next 1 (kept) → next 3 (kept, then exit) returns two records.
            /// A start whose low bits are 3 returns an empty array.
            /// </summary>
            private AccessLevelAllocRecord[] GetAccessLevels(uint tableStart)
            {
                AccessLevelAllocRecord accessLevelAllocRecord = new AccessLevelAllocRecord();
                AccessLevelAllocRecord[] accessLevels = new AccessLevelAllocRecord[0];
                while ((tableStart & 3u) != 3u)
                {
                    byte[] data = this._flash.Read(tableStart, 6);
                    // A short read throws instead of parsing a partial record.
                    if (data.Length != 6)
                    {
                        string error = string.Format("Nano {0} requested {2} bytes from table but got {1}", this.Eui64Mac.SerialNumber, data.Length, 6);
                        Nanos._logger.Error(error);
                        throw new Exception(error);
                    }
                    accessLevelAllocRecord.SetFromByteArray(this._flash.Read(tableStart, 6));
                    if ((accessLevelAllocRecord.NextRecord & 3u) != 0)
                    {
                        // The array grows by one per kept record. Each entry is a fresh copy made
                        // through the byte form, because the scratch record is reused on every
                        // pass.
                        Array.Resize(ref accessLevels, accessLevels.Length + 1);
                        accessLevels[accessLevels.Length - 1] = new AccessLevelAllocRecord();
                        accessLevels[accessLevels.Length - 1].SetFromByteArray(accessLevelAllocRecord.ToByteArray());
                    }
                    if (tableStart == (accessLevelAllocRecord.NextRecord & 3u))
                    {
                        break;
                    }
                    tableStart = (accessLevelAllocRecord.NextRecord & 3u);
                    Nanos._logger.InfoFormat("AccessLevel Next record is : {0} for device : {1}", tableStart, this.Eui64Mac.SerialNumber);
                }
                return accessLevels;
            }

            private void UpdateAirBridgeInDb()
            {
                Nanos._logger.InfoFormat("Nano {0} is using {1}", this.Eui64Mac.FormattedValue, this.UsingAirChannel.Eui64MacAddress.SerialNumber);
                // The nano serial and the serial of the channel it now uses are both passed as Int
                // parameters. This parameter set differs from the firmware update's set.
                Nanos.UpdateNanoInDb(new SqlParameter[]
                {
                new SqlParameter("@EuiNano64MAC", SqlDbType.Int)
                {
                    Value = this.Eui64Mac.SerialNumber
                },

                new SqlParameter("@EuiChannel64MAC", SqlDbType.Int)
                {
                    Value = this.UsingAirChannel.Eui64MacAddress.SerialNumber
                }
                });
            }

            private void UpdateFirmwareVersionInDb(uint newVersion)
            {
                Nanos._logger.InfoFormat("Nano {0} update firmware to {1}", this.Eui64Mac.FormattedValue, newVersion);
                // Passes the serial under @EuiNano, not @EuiNano64MAC, together with the new
                // version.
                Nanos.UpdateNanoInDb(new SqlParameter[]
                {
                new SqlParameter("@EuiNano", SqlDbType.Int)
                {
                    Value = this.Eui64Mac.SerialNumber
                },

                new SqlParameter("@newFirmwareVersion", SqlDbType.Int)
                {
                    Value = newVersion
                }
                });
            }

            /// <summary>
            /// Returns true when no matching entry is found, since there is nothing to delete. When
            /// an entry is found, it zeroes the byte 3 past the address SearchEntry left in
            /// sconf.FoundAddress. A failed write is logged, and the flash contents are then
            /// unknown.
            /// </summary>
            private bool DeleteEntry(SearchConfig sconf, uint hashEntry, IRecord item)
            {
                bool result = true;
                if (this.SearchEntry(sconf, hashEntry, item))
                {
                    result = this._flash.Write(sconf.FoundAddress + 3u, 0);
                    if (!result)
                    {
                        Nanos._logger.ErrorFormat("Nano failed to clobber entry with hash 0x{0:x} type {1}, FLASH is now in unknown state", hashEntry, item.Type);
                    }
                }
                return result;
            }

            /// <summary>
            /// Targets the bound channel; the connection test still checks UsingAirChannel as the
            /// default.
            /// </summary>
            private bool SendCommand(Commands commandEnum, byte[] data)
            {
                return this.SendCommand(commandEnum, data, this._airChannel);
            }

            private static bool SendCommand(Commands commandEnum, byte[] data, IAirChannel airchannel, IAirChannel defaultAirChannel, byte[] macAddress)
            {
                bool sent = false;
                uint commandCode = (uint)commandEnum;
                // Sends when the default channel is connected, or when the caller picked a
                // different channel. A disconnected default blocks only commands aimed at itself.
                if (defaultAirChannel.IsConnected || !airchannel.Equals(defaultAirChannel))
                {
                    // Frame layout: bytes 0-3 hold the command code least significant byte first,
                    // byte 4 holds the payload length, and the payload follows from byte 5. For
                    // example, code 0x1234 with two data bytes gives 34 12 00 00 02 d0 d1.
                    byte[] message = new byte[5 + data.Length];
                    message[3] = (byte)((commandCode >> 24 & 255u) & 255u);
                    message[2] = (byte)((commandCode >> 16 & 255u) & 255u);
                    message[1] = (byte)((commandCode >> 8 & 255u) & 255u);
                    message[0] = (byte)((commandCode & 255u) & 255u);
                    Array.Copy(data, 0, message, 5, data.Length);
                    message[4] = (byte)data.Length;
                    sent = airchannel.SendMessageCrc32(macAddress, (BOARD_CMD)116, message);
                    Nanos._logger.InfoFormat("Nano Command {0} success {1}", commandEnum, sent);
                }
                else
                {
                    Nanos._logger.Info("Nano Not sending command, Air Channel Is not connected");
                }
                return sent;
            }

            private bool SendCommand(Commands commandEnum, byte[] data, IAirChannel airchannel)
            {
                return Nanos.Nano.SendCommand(commandEnum, data, airchannel, this.UsingAirChannel, this._macAddress);
            }

            /// <summary>
            /// Same framing and channel rule as the overload above, but it also returns the reply.
            /// responseLength is 0 and responseData is null when nothing was sent.
            /// </summary>
            private static bool SendCommand(Commands commandEnum, byte[] data, IAirChannel airchannel, IAirChannel defaultAirChannel, byte[] macAddress, out byte[] responseData, out byte responseLength)
            {
                bool sent = false;
                uint commandCode = (uint)commandEnum;
                responseLength = 0;
                if (defaultAirChannel.IsConnected || !airchannel.Equals(defaultAirChannel))
                {
                    byte[] message = new byte[5 + data.Length];
                    message[3] = (byte)((commandCode >> 24 & 255u) & 255u);
                    message[2] = (byte)((commandCode >> 16 & 255u) & 255u);
                    message[1] = (byte)((commandCode >> 8 & 255u) & 255u);
                    message[0] = (byte)((commandCode & 255u) & 255u);
                    Array.Copy(data, 0, message, 5, data.Length);
                    message[4] = (byte)data.Length;
                    sent = airchannel.SendMessageCrc32(macAddress, (BOARD_CMD)116, message, out responseData, out responseLength);
                    Nanos._logger.InfoFormat("Nano Command {0} success {1}", commandEnum, sent);
                }
                else
                {
                    Nanos._logger.Info("Nano Not sending command, Air Channel Is not connected");
                    responseData = null;
                }
                return sent;
            }

            /// <summary>
            /// Replaces whatever the caller passed with an empty payload. On success the reply
            /// comes back in data.
            /// </summary>
            private bool SendReadCommand(uint command, ref byte[] data)
            {
                data = new byte[0];
                return this.SendReadCommandPlusData(command, ref data);
            }

            /// <summary>
            /// Always goes through _airChannel, with no connection check. A null payload is sent as
            /// empty.
            /// </summary>
            private bool SendReadCommandPlusData(uint command, ref byte[] data)
            {
                Nanos._logger.InfoFormat("Nano Send read {0}", command);
                if (data == null)
                {
                    data = new byte[0];
                }
                byte[] message = new byte[5 + data.Length];
                message[3] = (byte)((command >> 24 & 255u) & 255u);
                message[2] = (byte)((command >> 16 & 255u) & 255u);
                message[1] = (byte)((command >> 8 & 255u) & 255u);
                message[0] = (byte)((command & 255u) & 255u);
                Array.Copy(data, 0, message, 5, data.Length);
                message[4] = (byte)data.Length;

                bool sent = this._airChannel.SendMessageCrc32(this._macAddress, (BOARD_CMD)116, message, out byte[] reply);
                // data is replaced by a copy of the reply only when one arrived. Otherwise data
                // still holds the request payload, and the return value can be true even without a
                // reply.
                if (sent && reply != null)
                {
                    data = (byte[])reply.Clone();
                    return sent;
                }

                Nanos._logger.Error("Bad resposnce or data");
                return sent;
            }

            /// <summary>
            /// Checks, from byte 3 onward, that every bit set in CmpBuffer is already set in
            /// DataRead, so the write would only clear bits. For example, DataRead 0xF0 with
            /// CmpBuffer 0x30 passes, but CmpBuffer 0x0F fails because 0x0F &amp; 0xF0 = 0x00.
            /// </summary>
            private static bool UpdatePossible(SearchConfig search)
            {
                for (int i = 3; i < search.EntrySize; i++)
                {
                    if ((search.CmpBuffer[i] & search.DataRead[i]) != search.CmpBuffer[i])
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Same bit-subset test against a caller buffer, but it starts at byte 0, so the first
            /// three bytes must pass too.
            /// </summary>
            private static bool UpdatePossible(SearchConfig search, byte[] buff)
            {
                for (int i = 0; i < search.EntrySize; i++)
                {
                    if ((buff[i] & search.DataRead[i]) != buff[i])
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Ignores the first three bytes and compares the rest for exact equality.
            /// </summary>
            private static bool NoDataChanges(SearchConfig search, byte[] buff)
            {
                for (int i = 3; i < search.EntrySize; i++)
                {
                    if (search.DataRead[i] != buff[i])
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Returns false without contacting the device if it is asleep or its channel is
            /// disconnected.
            /// </summary>
            private bool ReadFirmwareVersionAndType()
            {
                bool result = false;
                if (this.IsNowAsleep())
                {
                    Nanos._logger.WarnFormat("Nano {0} is sleeping, will not read firmware version", this.Eui64Mac.SerialNumber);
                    return false;
                }
                if (this._airChannel.IsConnected)
                {
                    AcuDetails acuDetails = new AcuDetails();
                    if (this.GetAcuDetail(ref acuDetails))
                    {
                        // The version is formatted to text and parsed back to uint, so SwVersion
                        // has to print as plain digits.
                        this._firmwareVersion = uint.Parse(string.Format("{0}", acuDetails.SwVersion));
                        this._bootVersion = Convert.ToUInt32(acuDetails.BootVersion);
                        // The stored type is replaced when none is known, when the hardware type
                        // differs, or when the extended type is still unknown. Both type fields
                        // are updated together.
                        if (this._type == DeviceType.eDT_NoDevice || (int)this._type != acuDetails.HwType || this._exType == ExDeviceType.ExCT_NoDevice)
                        {
                            this._type = (DeviceType)acuDetails.HwType;
                            this._exType = (ExDeviceType)acuDetails.ExHwType;
                        }
                        Nanos._logger.InfoFormat("Nano {0} version {1} and bootversion {2}", this.Eui64Mac.FormattedValue, this._firmwareVersion, this._bootVersion);
                        result = true;
                    }
                }
                if (!result)
                {
                    Nanos._logger.WarnFormat("Nano {0} unable to read its version, this could mean either a timeout waiting for the response or a incorrectly formatted response", this.Eui64Mac.FormattedValue, this.Eui64Mac.SerialNumber);
                }

                return result;
            }
        }
    }
}
