using System;
using System.Linq;
using System.Net;
using System.Reflection;
using log4net;

namespace Zalleren.Net2.Net2SvrComms
{
    /// <summary>
    /// Class to model an IPv6 address and handle the differences from an IPv4 address
    /// </summary>
    public class IPv6Address : IPAddress
    {
        /// <inheritdoc />
        public IPv6Address(byte[] address) : base(address)
        {
        }

        /// <inheritdoc />
        public IPv6Address(long newAddress) : base(newAddress)
        {
        }

        /// <inheritdoc />
        public IPv6Address(byte[] address, long scopeid) : base(address, scopeid)
        {
        }

        /// <summary>
        /// Get the address as a proper IPv6 address without all the scopeId cruft
        /// </summary>
        /// <returns></returns>
        public string GetAddress()
        {
            // Returns only the text before the '%' scope id suffix of the base string form.
            return base.ToString().Split(new[]{'%'}).FirstOrDefault();
        }

        /// <summary>
        /// Get or set the iPv6 scope id of the address
        /// </summary>
        public new long ScopeId
        {
            get => base.ScopeId;
            // The base setter throws if the address holds 4 bytes, because a scope id only applies
            // to IPv6.
            set => base.ScopeId = value;
        }

        /// <summary>
        /// Get IPv6Address based on IPAddress.None
        /// </summary>
        public new static IPv6Address None => new IPv6Address(IPAddress.None.GetAddressBytes());

        /// <summary>
        /// Parse an IP address from a string
        /// </summary>
        /// <param name="ipString"></param>
        /// <returns></returns>
        public new static IPv6Address Parse(string ipString)
        {
            var ipAddress = IPAddress.Parse(ipString);

            if (ipAddress == null)
            {
                throw new ArgumentException("Cannot determine IP address from string!");
            }
            // Only the address bytes are copied, so a scope id written in the string is not kept.
            // An IPv4 string gives a 4-byte address.
            return new IPv6Address(ipAddress.GetAddressBytes());
        }

        /// <summary>
        /// Try to parse an IP address from a string
        /// </summary>
        /// <param name="ipString"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        public new static bool TryParse(string ipString, out IPv6Address address)
        {
            var result = false;

            // Any failure from Parse, including a null or badly formed string, returns false and
            // sets address to null.
            try
            {
                address = Parse(ipString);
                result = true;
            }
            catch (Exception)
            {
                address = null;
            }

            return result;
        }

        /// <summary>
        /// Get a serialNumber from the IP Address, using the same algorithm as we used for the IPv4 stuff
        /// </summary>
        public uint DerivedSerialNumber
        {
            get
            {
                var bytes = GetAddressBytes();
                // Reads bytes at Length-6, Length-5 and Length-7, which are bytes 10, 11 and 9 of
                // a 16-byte address. With 0x01, 0x02 and 0x03 there, the result is 1*256 + 2*16 +
                // 3 = 291. The largest possible value is 69615. An address shorter than 7 bytes,
                // such as a 4-byte one, throws IndexOutOfRangeException.
                return (uint) ((bytes[bytes.Length - 6] * 256) + (bytes[bytes.Length - 5] * 16) +
                               bytes[bytes.Length - 7]);
            }
        }
        
        #region Logging

        /// <summary>
        /// Used for logging things.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
