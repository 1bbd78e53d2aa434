namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Door together with its current status.
    /// </summary>
    public class DoorWithStatus : Door
    {
        public DoorStatus Status { get; set; }
    }
}
