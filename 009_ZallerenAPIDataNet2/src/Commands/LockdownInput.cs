/*
 * Carries a single boolean flag as the input of a lockdown command.
 */
namespace Zalleren.APIData.Net2.Commands
{
    public class LockdownInput : CommandInput
    {
        public bool Lockdown { get; set; }
    }
}
