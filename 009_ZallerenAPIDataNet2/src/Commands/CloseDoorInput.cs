/*
 * Carries the id of the door to close, as a command input.
 */
namespace Zalleren.APIData.Net2.Commands
{
    public class CloseDoorInput : CommandInput
    {
        public int DoorId { get; set; }
    }
}
