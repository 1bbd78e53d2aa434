/*
 * Declares awaited I/O board calls: list all boards, fetch one by id as a summary or detail, read
 * its inputs or outputs, and activate outputs from relay settings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    public interface IIoBoardsServiceLocal
    {
        Task<IEnumerable<IoBoard>> GetAllAsync();
        Task<IoBoard> GetByIdAsync(int id);
        Task<IoBoardDetail> GetDetailByIdAsync(int id);
        Task<IEnumerable<IoBoardInput>> GetInputsAsync(int id);
        Task<IEnumerable<IoBoardOutput>> GetOutputsAsync(int id);
        Task ActivateOutputsAsync(int id, IoBoardRelaySetting[] settings);
    }
}
