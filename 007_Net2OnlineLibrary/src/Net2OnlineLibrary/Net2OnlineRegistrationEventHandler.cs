namespace Net2OnlineLibrary
{
    /// <summary>
    /// Raised with each registration notification; the comms server's Net2OnlineNotification uses it too.
    /// </summary>
    public delegate void Net2OnlineRegistrationEventHandler(Net2OnlineRegistrationEventArgs e);
}
