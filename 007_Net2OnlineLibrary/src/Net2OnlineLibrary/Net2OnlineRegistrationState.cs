/*
 * Registration state paired with its timestamp, which is kept as a plain string.
 */
namespace Net2OnlineLibrary
{
    public class Net2OnlineRegistrationState
    {
        public string State { get; set; }
        public string DateTime { get; set; }
    }
}
