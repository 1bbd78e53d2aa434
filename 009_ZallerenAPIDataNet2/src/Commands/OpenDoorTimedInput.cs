namespace Zalleren.APIData.Net2.Commands
{
    /// <summary>
    /// Carries a door id and an open time for a timed door opening.
    /// </summary>
    public class OpenDoorTimedInput : CommandInput
    {
        public int DoorId { get; set; }
        
        public int DoorOpenTime { get; set; }
    }
}
