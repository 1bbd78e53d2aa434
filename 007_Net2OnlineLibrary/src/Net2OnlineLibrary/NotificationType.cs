namespace Net2OnlineLibrary
{
    /// <summary>
    /// What a registration notification reports: the registration commands raise the first two,
    /// the notification queue the next two, and the engine acts on the last three.
    /// </summary>
    public enum NotificationType
    {
        NET2_ONLINE_REGISTRATION_STARTED,
        NET2_ONLINE_REGISTRATION_CANCELLED,
        RegistrationSent,
        RegistrationSuccessful,
        Error,
        Network,
        Disconnect
    }
}
