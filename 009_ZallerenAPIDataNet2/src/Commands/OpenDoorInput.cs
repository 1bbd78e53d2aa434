namespace Zalleren.APIData.Net2.Commands
{
    /// <summary>
    /// Carries the id of the door to open, as a command input.
    /// </summary>
    public class OpenDoorInput : CommandInput
    {
        public int DoorId { get; set; }
    }
}
