/*
 * Declares one awaited call setting the door open time at an ACU address and reporting a bool.
 */
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    public interface IDoorsServiceLocal
    {
        Task<bool> SetDoorOpenTimeAsync(int acuAddress, int newDoorOpenTime, bool safeLimitOverride);
    }
}
