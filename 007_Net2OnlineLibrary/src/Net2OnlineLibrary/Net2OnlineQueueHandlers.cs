/*
 * Builds a queue listener for one registration. It fetches that registration's server settings,
 * takes the queue connection string from them, and wraps a Service Bus queue client in a processor
 * that deserializes each message as a notification. SyncComplete notifications raise registration
 * events that carry the registration id. A missing connection string or a caught request failure
 * yields null instead of a processor.
 */
using Microsoft.ServiceBus.Messaging;
using Newtonsoft.Json;
using Zalleren.Comms;
using Zalleren.Comms.ServiceBusMessageResponse;
using Zalleren.Comms.ServiceBusMessageResponse.Adapters;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;

namespace Net2OnlineLibrary
{
    public class Net2OnlineQueueHandlers
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static IRunnable CreateNotificationQueueProcessor(string registrationId, CancellationToken cancellationToken)
        {
            try
            {
                // .Result blocks until the settings arrive; if the task faults, it throws an
                // AggregateException, handled by the first catch.
                var resultJson = Net2OnlineFunctions.GetServerSettings(registrationId).Result;
                var jsonSerializer = new Zalleren.Comms.JsonSerializer(new Newtonsoft.Json.JsonSerializer());
                var settings = jsonSerializer.DeserializeObject<Net2OnlineSetting[]>(resultJson);
                // Only the first setting whose name equals the queue key is used; if none matches,
                // connectionString ends up null.
                var queueSetting = settings.FirstOrDefault(x => x.Name == Constants.Net2OnlineQueueKey);
                var connectionString = queueSetting?.Value;

                if (string.IsNullOrEmpty(connectionString))
                {
                    Logger.Warn(Constants.QueueConnectionStringMissing);
                    return null;
                }

                var client = QueueClient.CreateFromConnectionString(connectionString);
                return new ServiceBusQueueProcessor<Net2OnlineNotification>(jsonSerializer, client.AsAdapter(), new MessageProcessorAction<Net2OnlineNotification>(s =>
                {
                    // The email value maps to RegistrationSent and the completed value to
                    // RegistrationSuccessful; other codes, and SyncComplete with any other value,
                    // are ignored.
                    if (s.NotificationCode == NotificationCode.SyncComplete)
                    {
                        if (s.Value == Constants.Email)
                        {
                            Net2OnlineFunctions.OnNet2OnlineRegistrationEvent(new Net2OnlineRegistrationEventArgs(
                                NotificationType.RegistrationSent, registrationId));
                        }
                        else if (s.Value == Constants.Completed)
                        {
                            Net2OnlineFunctions.OnNet2OnlineRegistrationEvent(new Net2OnlineRegistrationEventArgs(
                                NotificationType.RegistrationSuccessful, registrationId));
                        }
                    }

                }), null);
            }
            catch (AggregateException aggException)
            {
                // Both catches only log and fall through to the null return below; other exception
                // types are not caught here.
                Logger.Error(Constants.ServiceException, aggException);
            }
            catch (HttpRequestException reqException)
            {
                Logger.Error(Constants.ServiceException, reqException);
            }
            return null;
        }
    }
}
