/*
 * Registration record holding its id, the email used to register, the site key and name, and a
 * numeric language.
 */
namespace Net2OnlineLibrary
{
    public class Net2OnlineRegistration
    {
        public string Id { get; set; }
        public string RegistrationEmail { get; set; }
        public string SiteKey { get; set; }
        public string SiteName { get; set; }
        public int Language { get; set; }
    }
}
