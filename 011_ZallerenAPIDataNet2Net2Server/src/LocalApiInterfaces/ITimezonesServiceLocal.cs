using Zalleren.APIData.Net2.Services;

namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    /// <summary>
    /// Timezones of the Local API: the same contract as the cloud timezone service.
    /// </summary>
    public interface ITimezonesServiceLocal : ITimezonesService
    {
    }
}
