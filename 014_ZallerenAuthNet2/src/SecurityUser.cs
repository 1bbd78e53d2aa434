/*
 * Holds a user's numeric security id, user name, role and system text.
 */
namespace Zalleren.Auth.Net2
{
    public class SecurityUser
    {
        public int SecurityId { get; set; }
        public string UserName { get; set; }
        public string Role { get; set; }
        public string System { get; set; }
    }
}
