using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Members of CommsChannels that its pieces use but that are not declared in them.
    /// </summary>
    public partial class CommsChannels
    {
        /// <summary>Registry key of the comms server settings.</summary>
        private const string N2C_REGISTRY_KEY = "N2C_REGISTRY_KEY";

        /// <summary>Registry value that limits concurrent firmware updates (0 or absent: the default).</summary>
        private const string USE_N2_ETHERNET_BOARD_COMPACT_FLASH_LIMIT = "USE_N2_ETHERNET_BOARD_COMPACT_FLASH_LIMIT";

        /// <summary>Firmware updates run at once when the registry gives no limit.</summary>
        private const int DEFAULTCONCURRENTFIRMWAREUPDATES = 2;

        /// <summary>Pause between passes of the message pump.</summary>
        private const int MESSAGE_PUMP_PERIOD_MS = 1000;

        /// <summary>
        /// Message pump: while running, each channel has its sent messages marked in PendingMessages
        /// and its list reloaded with the messages still waiting for it.
        /// </summary>
        private void MessagePumpWorker()
        {
            while (_runWorker)
            {
                foreach (uint channelID in Keys.ToList())
                {
                    if (!_runWorker)
                    {
                        break;
                    }

                    if (TryGetValue(channelID, out ICommsChannel channel))
                    {
                        try
                        {
                            UpdateChannelMessages(channel, string.Format(CultureInfo.InvariantCulture,
                                "SELECT * FROM PendingMessages WHERE Sent = 0 AND ChannelID = {0} ORDER BY ID", channelID));
                        }
                        catch (System.Exception ex)
                        {
                            _logger.Error("MessagePumpWorker", ex);
                        }
                    }
                }

                // After each pass the server hears whether a channel is updating firmware and how
                // many messages are still waiting (OutstandingMsgsEvent).
                List<ICommsChannel> channels = Values.ToList();
                _updatingFirmware = channels.Any(c => c.UpdatingFirmware);
                RaiseMessageSendStatusEvent((uint)channels.Sum(c => c.MsgsToSendCount));

                App.SafeSleep(MESSAGE_PUMP_PERIOD_MS);
            }
        }
    }
}
