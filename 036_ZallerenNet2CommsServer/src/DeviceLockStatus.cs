using System;
using System.Reflection;
using log4net;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Lock state change of one reader of an ACU, sent to it as the data of a set-out-of-lockdown
    /// message: sub address, action code, then any further data.
    /// </summary>
    internal class DeviceLockStatus
    {
        public uint Address { get; }
        public byte SubAddress { get; }
        public DeviceLockActionCode ActionCode { get; }
        public byte[] Data { get; }

        public DeviceLockStatus(uint address, byte subAddress, DeviceLockActionCode actionCode, byte[] data)
        {
            Address = address;
            SubAddress = subAddress;
            ActionCode = actionCode;
            Data = data;
        }

        public void FormatFunctionData(byte[] functionData)
        {
            functionData[0] = SubAddress;
            functionData[1] = (byte)ActionCode;
            if (Data != null)
            {
                Array.Copy(Data, 0, functionData, 2, Math.Min(Data.Length, functionData.Length - 2));
            }
        }
    }
}
