/*
 * Holds a credentials string, which the registration callback sets through SetCredentials or the
 * property. Both write the same value.
 */
using Zalleren.Services.Notifications.Interfaces;
using System;

namespace Zalleren.Services.Notifications.Config;

public class ServiceAuthentication : IServiceAuthentication
{
    public string Credentials { get; set; }

    public void SetCredentials(string credentials)
    {
        Credentials = credentials;
    }

    public bool AuthenticateAsync()
    {
        throw new NotImplementedException();
    }
}
