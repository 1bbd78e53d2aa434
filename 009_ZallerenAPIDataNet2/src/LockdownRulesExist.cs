/*
 * Two flags that say whether lockdown activate rules and deactivate rules exist.
 */
namespace Zalleren.APIData.Net2
{
    public class LockdownRulesExist
    {
        public bool Activate { get; set; }
        public bool Deactivate { get; set; }
    }
}
