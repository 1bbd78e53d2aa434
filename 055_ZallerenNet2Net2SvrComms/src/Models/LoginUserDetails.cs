/*
 * Plain settable data holder for a user's id, guid, name parts, rights, email address and display
 * name, with no validation or defaults of its own.
 */
namespace Zalleren.Net2.Net2SvrComms.Models
{
    public class LoginUserDetails
    {
        public int userId { get; set; }
        public string userGuid { get; set; }
        public string firstname { get; set; }
        public string middlename { get; set; }
        public string surname { get; set; }
        public string dbRights { get; set; }
        public string EmailAddress { get; set; }
        public string displayName { get; set; }

    }
}
