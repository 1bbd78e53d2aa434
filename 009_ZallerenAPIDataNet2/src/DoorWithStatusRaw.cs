namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Door as read from the database, with its status still packed in one flag value.
    /// </summary>
    public class DoorWithStatusRaw : Door
    {
        public int StatusFlag { get; set; }
    }
}
