/*
 * Registers the notification service, HTTP service, queue, worker and authentication as one shared
 * instance each, either in a Microsoft.Extensions service collection or in a Unity container. Only
 * the Unity path maps IConfiguration to the appSettings-backed NotificationConfiguration, which
 * the queue reads its capacity from. The service collection must already supply an IConfiguration.
 */
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Zalleren.Services.Notifications.Interfaces;
using Zalleren.Services.Notifications.Services;
using Zalleren.Services.Notifications.Classes;
using Unity;
using Unity.Lifetime;

namespace Zalleren.Services.Notifications.Config;

public static class NotificationServiceExtensions
{
    public static void AddZallerenNotifications(this IServiceCollection services, Action<IServiceAuthentication> configureAuthentication)
    {
        var authentication = new ServiceAuthentication();
        // AddSingleton with a type pair creates each instance lazily on first resolve and shares
        // it afterwards.
        services.AddSingleton<INotificationService, NotificationService>();
        services.AddSingleton<INotificationHttpService, NotificationHttpService>();
        services.AddSingleton<INotificationQueue<Interfaces.INotification>, NotificationQueue<Interfaces.INotification>>();
        services.AddSingleton<INotificationWorker, NotificationWorker>();
        // The instance itself is registered, so the settings applied by the callback on the next
        // line are visible to every consumer.
        services.AddSingleton<IServiceAuthentication>(authentication);
        // The callback runs right away during registration, unlike the Unity path.
        configureAuthentication(authentication);
    }

    public static void AddZallerenNotifications(UnityContainer container, Action<IServiceAuthentication> configureAuthentication)
    {
        // ContainerControlledLifetimeManager keeps one instance per container for each mapping.
        container.RegisterType<IConfiguration, NotificationConfiguration>(new ContainerControlledLifetimeManager());
        container.RegisterType<INotificationService, NotificationService>(new ContainerControlledLifetimeManager());
        container.RegisterType<INotificationHttpService, NotificationHttpService>(new ContainerControlledLifetimeManager());
        container.RegisterType<INotificationQueue<Interfaces.INotification>, NotificationQueue<Interfaces.INotification>>(new ContainerControlledLifetimeManager());
        container.RegisterType<INotificationWorker, NotificationWorker>(new ContainerControlledLifetimeManager());
        // The factory runs once, on first resolve, because the registration is
        // container-controlled; configureAuthentication is called then, not during registration.
        // Unity 5.11 takes a factory through RegisterFactory; it refuses InjectionFactory beside a
        // mapped type.
        container.RegisterFactory<IServiceAuthentication>(c => {
            var authentication = new ServiceAuthentication();
            configureAuthentication(authentication);
            return authentication;
        }, new ContainerControlledLifetimeManager());
    }
}
