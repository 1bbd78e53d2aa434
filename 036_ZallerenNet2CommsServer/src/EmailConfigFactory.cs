using Microsoft.Extensions.Configuration;
using System.Collections.Generic;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Factory class for creating configuration settings used in email handling.
    /// </summary>
    public static class EmailConfigFactory
    {
        /// <summary>
        /// Creates an IConfiguration instance containing email configuration settings.
        /// </summary>
        /// <returns>An IConfiguration instance with email configuration settings.</returns>
        public static IConfiguration CreateConfig()
        {
            // Settings are fixed in code rather than read from a file, so changing them needs a
            // rebuild.
            var inMemorySettings = new Dictionary<string, string>
            {
                { "ConnectionSettings:BaseUrl", "https://notification-service.example" },
                { "NotificationService:WaitForTurnInSeconds", "5" },
                { "NotificationService:BatchSize", "100" },
                { "NotificationService:MaxConcurrentTasks", "2" },
                { "NotificationService:NotificationTimeout", "00:00:10" },
                { "NotificationWorker:NotificationTimeout", "00:00:05" },
                { "NotificationWorker:WorkerCount", "4" },
                { "NotificationWorker:MaxConcurrentTasks", "10" },
                { "NotificationWorker:MaxTaskRunTime", "00:00:5" }
            };

            IConfiguration Config = new ConfigurationBuilder()
                .AddInMemoryCollection(inMemorySettings)
                .Build();

            return Config;
        }
    }

}
