namespace Zalleren.Net2.Net2Server.Events
{
    /// <summary>
    /// The lookups the event filters make for an event's area and user.
    /// </summary>
    public interface IEventsRepository
    {
        string GetAreaName(int acuAddress, int acuSubAddress);
        EventUser GetEventUser(int acuAddress, int acuSubAddress, int eventType, int tokenNumber);
    }
}
