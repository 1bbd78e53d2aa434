/*
 * Defines one radio channel: it is opened and closed, sends commands to a device by MAC address
 * through the SendMessageCrc32 overloads, and reports received messages, status changes and MAC
 * changes through its events. NetBridge exposes the underlying IBridge, and Busy is a settable
 * flag on the channel.
 */
using System;
using Zalleren.Net2.Utils;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.AirCommsServer
{
    public interface IAirChannel
    {
        event Net2NanoMessageEventHandler OnRxMessage;
        event EventHandler OnChannelStatusChanged;
        event MacChangedEventHandler MacChanged;

        EUI64MAC Eui64MacAddress { get; }
        byte[] Data { get; }
        byte Len { get; }
        LAST_COMMS_ERROR_TYPE LastError { get; set; }
        bool IsConnected { get; }

        bool OpenChannel();
        void CloseChannel();
        /// <summary>
        /// The three SendMessageCrc32 overloads differ only in what they return besides the bool:
        /// nothing, the response bytes, or the response bytes plus a separate length byte.
        /// </summary>
        bool SendMessageCrc32(byte[] macAddress, BOARD_CMD command, byte[] message, out byte[] responseData);
        bool SendMessageCrc32(byte[] macAddress, BOARD_CMD command, byte[] message);
        bool SendMessageCrc32(byte[] macAddress, BOARD_CMD command, byte[] message, out byte[] responseData, out byte responseLength);
        bool UpdateBridgeFirmare(string fileName, string fileFormat);
        bool ConfigureBridge(byte frequency, int power);
        string GetBridgeFirmwareVersion();
        void ClearEvents();

        bool UpdateSharedKeyToLatest(ulong address);

        bool ConfigureIpBridgeSettings(uint bridgeSerialNumber);

        bool Busy { get; set; }
        IBridge NetBridge { get; }
        bool InitiateFirmwareUpdateIfRequired();
    }
}
