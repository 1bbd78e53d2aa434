using Zalleren.APIData.Net2.Commands;
using System;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Services
{
    /// <summary>
    /// Service for executing Net2 commands against the system.
    /// </summary>
    public interface ICommandsService : IQueryDataService<Command, Guid?>
    {
        /// <summary>
        /// Opens an Access Point.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<Command> OpenDoorAsync(OpenDoorInput input);

        /// <summary>
        /// Opens the Access Point for the configured timed open time.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<Command> OpenDoorTimedAsync(OpenDoorTimedInput input);

        /// <summary>
        /// Holds open the Access Point indefinitely
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<Command> HoldDoorOpenAsync(HoldDoorOpenInput input);

        /// <summary>
        /// Closes the Access Point
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<Command> CloseDoorAsync(CloseDoorInput input);

        /// <summary>
        /// Operates the Access Point relay(s) in a generic way
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<Command> ControlDoorAsync(ControlDoorInput input);

        /// <summary>
        /// Resets antipassback for a user
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<Command> ResetAntipassbackAsync(ResetAntipassbackInput input);

        /// <summary>
        /// Triggers a lockdown
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<Command> TriggerLockdownAsync(LockdownInput input);
    }
}
