/*
 * Builds a record from the current row of a data reader. The DHCP flag decides which address
 * column supplies the current IP and whether an old IP is kept. SwitchIpAddress can later swap the
 * current and old addresses.
 */
using System;
using System.Text;
using System.Data;
using System.Net;

namespace Zalleren.Net2.AirCommsServer
{
    public class AirBridgeDbRecord
    {
        public string MacAddress { get; private set; }
        public IPAddress IpAddress { get; private set; }
        public IPAddress OldIpAddress { get; private set; }
        public int SharedKeyId { get; private set; }
        public bool UseDhcp { get; private set; }
        public byte FreqChannel { get; private set; }

        public AirBridgeDbRecord(IDataReader dr)
        {
            //AiB_SharedKeyID, AiB_OldIP, AiB_IP, AiB_MAC, AiB_UseDHCP, AiB_FreqChannel
            Int32 pos = dr.GetOrdinal("AiB_MAC");
            this.MacAddress = dr.GetString(pos);

            pos = dr.GetOrdinal("AiB_UseDHCP");
            // UseDhcp must be read before the addresses because it selects the column used for the
            // current IP.
            this.UseDhcp = dr.GetBoolean(pos);

            // With DHCP on, the current address comes from AiB_OldIP; otherwise it comes from
            // AiB_IP. A null, empty or unparsable value leaves IpAddress null.
            pos = dr.GetOrdinal(this.UseDhcp ? "AiB_OldIP" : "AiB_IP");
            String ipAddress;
            IPAddress address;

            if (!(dr.IsDBNull(pos)))
            {
                ipAddress = dr.GetString(pos);

                if (ipAddress.Length > 0)
                {
                    if (IPAddress.TryParse(ipAddress, out address) == true)
                    {
                        this.IpAddress = new IPAddress(address.GetAddressBytes());
                    }
                }
            }

            pos = dr.GetOrdinal("AiB_OldIP");
            // OldIpAddress is only set when DHCP is off, so for DHCP devices it stays null.
            if (!(dr.IsDBNull(pos)) && !this.UseDhcp)
            {
                ipAddress = dr.GetString(pos);

                if (IPAddress.TryParse(ipAddress, out address) == true)
                {
                    this.OldIpAddress = new IPAddress(address.GetAddressBytes());
                }
            }
            
            pos = dr.GetOrdinal("AiB_SharedKeyID");
            this.SharedKeyId = dr.GetInt32(pos);

            pos = dr.GetOrdinal("AiB_FreqChannel");
            this.FreqChannel = dr.GetByte(pos);

        }

        /// <summary>
        /// Does nothing when UseDhcp is true. Otherwise it swaps IpAddress and OldIpAddress, so two
        /// calls restore the original pair; either value may be null after a swap.
        /// </summary>
        public void SwitchIpAddress()

        {
            IPAddress newIp = null;

            if (this.UseDhcp)
                return;

            // else toggle current and old ip

            newIp = this.IpAddress;

            this.IpAddress = this.OldIpAddress;
            this.OldIpAddress = newIp;

        }
    }
}
