/*
 * Builds a communications channel object for a requested channel type and ID. Create maps each
 * CommsChannelType value to a private helper, which constructs the matching concrete class and
 * writes an info log entry. Create then stamps the chosen type onto the returned ICommsChannel.
 * The only shared state is the class logger.
 */
using System.ComponentModel;
using System.Reflection;
using log4net;

namespace Zalleren.Net2.CommsServer
{
    // Inside the namespace, so it does not clash with the global hidden-string helper bm.
    using bm = Zalleren.Net2.Language.BilingualMessage;

    public static class CommsChannelFactory
    {
        /// <summary>
        /// The logger is named from the declaring type through reflection, so its entries are
        /// attributed to CommsChannelFactory.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static ICommsChannel Create(CommsChannelType commsType, uint commsChannelID)
        {
            var instance = commsType switch
            {
                CommsChannelType.Ftdi => CreateFtdiComms(commsChannelID),
                CommsChannelType.Serial => (ICommsChannel)CreateSerialComms(commsChannelID),
                CommsChannelType.Tcp => CreateTcpComms(commsChannelID),
                CommsChannelType.RemotePoll => CreateRemoteComms(commsChannelID),
                CommsChannelType.Net2Plus => CreateNet2PlusComms(commsChannelID),
                _ => throw new InvalidEnumArgumentException(bm.mp("The Zalleren.Net2.CommsServer.CommsType enumeration must contain the requested type"), (int)commsType, typeof(CommsChannelType))
            };

            // The constructors receive only the ID, so the type is set here to give every returned
            // channel the type it was requested as.
            instance.CommsChannelType = commsType;
            return instance;
        }

        private static FtdiComms CreateFtdiComms(uint commsChannelID)
        {
            var instance = new FtdiComms(commsChannelID);
            _logger.InfoFormat(bm.mp("Creating Ftdi channel with id {0}"), commsChannelID);
            return instance;
        }

        private static SerialComms CreateSerialComms(uint commsChannelID)
        {
            var instance = new SerialComms(commsChannelID);
            _logger.InfoFormat(bm.mp("Creating Serial channel with id {0}"), commsChannelID);
            return instance;
        }

        private static TcpComms CreateTcpComms(uint commsChannelID)
        {
            var instance = new TcpComms(commsChannelID);
            _logger.InfoFormat(bm.mp("Creating Tcp channel of type PollTcp with id {0}"), commsChannelID);
            return instance;
        }

        private static RemoteComms CreateRemoteComms(uint commsChannelID)
        {
            var instance = new RemoteComms(commsChannelID);
            _logger.InfoFormat(bm.mp("Creating Remote Poll channel with id {0}"), commsChannelID);
            return instance;
        }

        private static Net2PlusComms CreateNet2PlusComms(uint commsChannelID)
        {
            var instance = new Net2PlusComms(commsChannelID);
            _logger.InfoFormat(bm.mp("Creating Net2Plus channel with id {0}"), commsChannelID);
            return instance;
        }
    }
}
