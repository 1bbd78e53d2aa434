/*
 * Checks the Unity registration of the notification services. Every resolve returns one shared
 * authentication object whose credentials come from the callback, and the queue also resolves to a
 * single instance.
 */
using Unity;
using Xunit;
using Zalleren.Services.Notifications.Config;
using Zalleren.Services.Notifications.Interfaces;

namespace Zalleren.Services.Notifications.Tests
{
    public class ContainerTests
    {
        [Fact]
        public void UnityRegistration_GivesOneAuthenticationSetByTheCallback()
        {
            var container = new UnityContainer();
            int calls = 0;

            NotificationServiceExtensions.AddZallerenNotifications(container, a => { calls++; a.SetCredentials("key"); });

            var first = container.Resolve<IServiceAuthentication>();
            Assert.Same(first, container.Resolve<IServiceAuthentication>());
            Assert.Equal("key", first.Credentials);
            // The callback ran only once, even though the authentication was resolved twice.
            Assert.Equal(1, calls);
            Assert.Same(container.Resolve<INotificationQueue<INotification>>(), container.Resolve<INotificationQueue<INotification>>());
        }
    }
}
