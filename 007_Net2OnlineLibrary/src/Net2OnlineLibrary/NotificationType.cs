namespace Net2OnlineLibrary
{
    /// <summary>
    /// What a registration notification reports: the registration commands raise the first two,
    /// the notification queue the next two, and the engine acts on the last three. The engine's
    /// handler is subscribed to these same events, so the ones it acts on share their values: a
    /// started or completed registration is Network (as at engine start with a stored id: its
    /// queue, then its servers), a cancelled one Disconnect (its servers stop).
    /// </summary>
    public enum NotificationType
    {
        NET2_ONLINE_REGISTRATION_STARTED = Network,
        NET2_ONLINE_REGISTRATION_CANCELLED = Disconnect,
        RegistrationSent = 3,
        RegistrationSuccessful = Network,
        Error = 0,
        Network = 1,
        Disconnect = 2
    }
}
