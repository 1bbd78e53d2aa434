using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Net2Server;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Net2Server.Sql;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Net2Server
{
    /// <summary>
    /// IoBoard service.
    /// </summary>
    public class Net2ServerIoBoardsService : IIoBoardsServiceLocal
    {
        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;
        private readonly ICurrentPrincipalService _currentPrincipal;

        /// <summary>
        /// Create an instance of the Net2ServerIoBoardsService.
        /// </summary>
        /// <param name="sqlClient"></param>
        /// <param name="abortToken"></param>
        /// <param name="currentPrincipal"></param>
        public Net2ServerIoBoardsService(ISqlClient sqlClient, CancellationToken abortToken, ICurrentPrincipalService currentPrincipal)
        {
            _abortToken = abortToken;
            _sqlClient = sqlClient;
            _currentPrincipal = currentPrincipal;
        }

        /// <summary>
        /// Get all IoBoards.
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<IoBoard>> GetAllAsync()
        {
            // An empty table gives an empty collection, not an exception.
            return await _sqlClient.GetCollectionAsync<IoBoard>(IOBoards.GetAll, _abortToken);
        }

        /// <summary>
        /// Gets an IoBoard by its database ID.
        /// </summary>
        public async Task<IoBoard> GetByIdAsync(int id)
        {
            try
            {
                return await _sqlClient.GetSingleAsync<IoBoard>(
                    IOBoards.GetById, new Dictionary<string, object> {{"@IO_B_ID", id}}, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                // Callers see the service's own not-found exception, not the SQL client's
                // KeyNotFoundException.
                throw new DataServiceDataNotFoundException();
            }
        }

        /// <summary>
        /// Gets the details of an IOBoard, including inputs and outputs
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<IoBoardDetail> GetDetailByIdAsync(int id)
        {
            var result = new IoBoardDetail();

            // The board lookup runs first so that a missing ID fails before the inputs and outputs
            // are queried.
            var ioBoard = await GetByIdAsync(id);
            result.Id = ioBoard.Id;
            result.MacAddress = ioBoard.MacAddress;
            result.Name = ioBoard.Name;

            // Both of these calls look up the board again. Each query runs in turn, and the
            // results are not read inside one transaction.
            var inputs = await GetInputsAsync(id);
            var outputs = await GetOutputsAsync(id);

            result.Inputs = inputs.ToArray();
            result.Outputs = outputs.ToArray();

            return result;
        }

        /// <summary>
        /// Gets all the configured Inputs for the specified IoBoard.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<IEnumerable<IoBoardInput>> GetInputsAsync(int id)
        {
            await GetByIdAsync(id); // So that a missing ID raises the not-found exception.

            return await _sqlClient.GetCollectionAsync<IoBoardInput>(IOBoards.GetInputs,
                new Dictionary<string, object> { { "@IO_B_ID", id } }, _abortToken);
        }

        /// <summary>
        /// Gets all the configured outputs for the specified IoBoard.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<IEnumerable<IoBoardOutput>> GetOutputsAsync(int id)
        {
            await GetByIdAsync(id); // So that a missing ID raises the not-found exception.

            return await _sqlClient.GetCollectionAsync<IoBoardOutput>(IOBoards.GetOutputs,
                new Dictionary<string, object> { { "@IO_B_ID", id } }, _abortToken);
        }
        /// <summary>
        /// Starts relays on the IoBoard.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public async Task ActivateOutputsAsync(int id, IoBoardRelaySetting[] settings)
        {
            // A missing board throws the not-found exception here, before any command is built or
            // sent to the hardware manager.
            await GetByIdAsync(id);
            var sb = new StringBuilder();

            foreach (var relaySetting in settings)
            {
                // Each relay adds six hex digits in order: index, setting, then duration, so the
                // command length is always six times the number of settings. Example: relay 2 with
                // setting value 1 gives "0201" before its duration.
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}{1:X2}", relaySetting.RelayIndex,
                                                                              (short) relaySetting.RelaySetting);

                if (relaySetting.RelaySetting == IoBoardSettingStates.MomentaryOutput)
                {
                    // Only a momentary output carries a real open duration. "X2" pads to at least
                    // two digits, but a value above 255 gives more digits and shifts every later
                    // field.
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}", relaySetting.RelayOpenDuration.ToString("X2"));
                }
                else
                {
                    // Other settings still fill the duration field with "00" so that each relay
                    // entry keeps the same width.
                    sb.Append("00");
                }
            }

            var commandStr = sb.ToString();
            // The board is addressed by its database ID cast to uint. An empty settings array
            // still sends a command, with an empty string.
            IoBoardManager.ActivateIoBoardRelays((uint) id, commandStr);
        }
    }
}
