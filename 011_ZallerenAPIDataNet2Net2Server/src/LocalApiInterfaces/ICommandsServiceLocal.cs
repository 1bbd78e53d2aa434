using System.Threading.Tasks;
using Zalleren.APIData.Net2.Services;

namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    /// <summary>
    /// Door and reader commands of the Local API: the cloud commands plus alarm silencing,
    /// reinstating a door and flashing a reader.
    /// </summary>
    public interface ICommandsServiceLocal : ICommandsService
    {
        Task<Command> SilenceAlarmsAsync(int[] serialNumbers);

        Task<Command> ReinstateAsync(Commands.OpenDoorInput input);

        Task<Command> FlashAccessPermittedAsync(Commands.FlashAccessReaderInput input);

        Task<Command> FlashAccessDeniedAsync(Commands.FlashAccessReaderInput input);
    }
}
