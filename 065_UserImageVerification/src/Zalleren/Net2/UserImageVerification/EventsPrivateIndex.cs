namespace Zalleren.Net2.UserImageVerification
{
    /// <summary>
    /// The private-event index passed with an event-description request; Invalid asks for no
    /// private set.
    /// </summary>
    internal enum EventsPrivateIndex
    {
        Invalid = -1
    }
}
