/*
 * Carries out Net2 commands on doors, readers, users and lockdown, and returns each outcome as a
 * Command object. Nearly every public method follows the same pattern. It first builds a Command
 * whose Status is Successful, then calls a static DoorManager or UserManager method with the
 * shared comms server, or runs a SQL statement through the SQL client. Any failure is written into
 * Output.Errors. The door-operating methods run ValidateAccessAsync first, using the current
 * principal's user id. An IndexOutOfRangeException is turned into a
 * DataServiceDataValidationException, while other exceptions are folded into the returned command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Zalleren.APIData;
using Zalleren.APIData.Net2.Net2Server.Sql;
using Zalleren.APIData.Net2.Services;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.Core;
using Zalleren.Net2.CommsServer;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;

namespace Zalleren.APIData.Net2.Net2Server
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Zalleren.APIData;
    using Zalleren.APIData.Net2.Commands;
    using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
    using Zalleren.APIData.Net2.Net2Server.Sql;
    using Zalleren.APIData.Net2.Services;
    using Zalleren.Data.SqlClient;
    using Zalleren.Net2.CommsServer;
    using Zalleren.Net2.Core;
    using Zalleren.Net2.Language;
    using Zalleren.Net2.Utils;

    /// <summary>
    /// The net2 server commands service.
    /// </summary>
    public class Net2ServerCommandsService : ICommandsServiceLocal
    {
        /// <summary>
        /// The comms server.
        /// </summary>
        private readonly ICommsServer _commsServer;

        /// <summary>
        /// The current principal.
        /// </summary>
        private readonly ICurrentPrincipalService _currentPrincipal;

        /// <summary>
        /// The sql client.
        /// </summary>
        private readonly ISqlClient _sqlClient;

        /// <summary>
        /// The abort process token.
        /// </summary>
        private readonly CancellationToken _abortToken;

        /// <summary>
        /// Initialises a new instance of the <see cref="Net2ServerCommandsService" /> class.
        /// </summary>
        public Net2ServerCommandsService(ICommsServer commsServer, ICurrentPrincipalService currentPrincipal, ISqlClient sqlClient, CancellationToken abortToken)
        {
            // Dependencies are stored as given, with no null checks. The comms server goes to
            // every DoorManager and UserManager call that needs it. The principal supplies the
            // acting user id, and the abort token is passed only to the SQL calls.
            _commsServer = commsServer;
            _currentPrincipal = currentPrincipal;
            _sqlClient = sqlClient;
            _abortToken = abortToken;
        }

        /// <summary>
        /// Asynchronously gets a command by its unique identifier.
        /// </summary>
        /// <param name="id">
        /// The unique identifier.
        /// </param>
        /// <returns>
        /// Returns the command that was found.
        /// </returns>
        public Task<Command> GetByIdAsync(Guid? id)
        {
            // Lookup by id is not supported here: every call throws the not-found exception,
            // whatever id is given, including null.
            throw new DataServiceDataNotFoundException();
        }

        /// <summary>
        /// Asynchronously gets all query commands.
        /// </summary>
        /// <returns>
        /// Returns all queried commands.
        /// </returns>
        public Task<IEnumerable<Command>> GetAllAsync()
        {
            // Always returns an empty sequence, because this service keeps no history of the
            // commands it has run.
            return Task.FromResult(new List<Command>().AsEnumerable());
        }

        /// <summary>
        /// Asynchronously silences the alarms.
        /// </summary>
        /// <param name="serialNumbers">The serial numbers.</param>
        /// <returns>
        /// Returns the command that was run.
        /// </returns>
        public async Task<Command> SilenceAlarmsAsync(int[] serialNumbers)
        {
            // Output starts as Successful, and nothing in this method changes it. Unlike the other
            // commands, Input is left unset.
            var command = new Command()
            {
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                }
            };

            // DoorManager.SilenceAlarm takes unsigned serial numbers, so the int array is copied
            // element by element into a uint array of the same length. An empty array gives an
            // empty uint array, and a null array throws NullReferenceException when Length is
            // read.
            var discoveredSerialNumbers = new uint[serialNumbers.Length];
            for (int i = 0; i < serialNumbers.Length; i++)
            {
                // An explicit int-to-uint cast in an unchecked context keeps the bit pattern, so
                // -1 would arrive as 4294967295.
                discoveredSerialNumbers[i] = (uint)serialNumbers[i];
            }

            // The call's result is not inspected and nothing is caught, so any exception reaches
            // the caller and the Successful status is never revised.
            DoorManager.SilenceAlarm(discoveredSerialNumbers);

            // The command is handed back as an already completed task. No asynchronous work
            // happens in this method.
            return await Task.FromResult(command).ConfigureAwait(false);
        }

        /// <summary>
        /// Asynchronously triggers the open action on the door.
        /// </summary>
        /// <param name="input">
        /// The input.
        /// </param>
        /// <returns>
        /// Returns the command that was run.
        /// </returns>
        public async Task<Command> OpenDoorAsync(Commands.OpenDoorInput input)
        {
            // Status is preset to Successful and is never changed below. Callers must check
            // Output.Errors to tell whether the door actually opened.
            var command = new Command()
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                },
            };

            // Catch order matters: the specific IndexOutOfRangeException handler must come before
            // the general Exception handler, or the general one would swallow it.
            try
            {
                // Permission, intruder-alarm and online checks run before any hardware command. On
                // the first failing check, ValidateAccessAsync has already written the reason into
                // command.Output.Errors.
                if (!ValidateAccessAsync(_currentPrincipal.GetUserId().Value, input.DoorId, command))
                {
                    // Returning early means DoorManager.OpenDoor is never called for a user or
                    // door that failed validation.
                    return await Task.FromResult(command).ConfigureAwait(false);
                }

                // The door id is cast to uint, and the last argument is 0. The timed variant
                // passes DoorOpenTime in that position instead.
                if (!DoorManager.OpenDoor(_commsServer, (uint)input.DoorId, _currentPrincipal.GetUserId().Value, (uint)0))
                {
                    // A false result from OpenDoor is reported as a single error under the
                    // WORD_UNKNOWN key, with the door id filled into the format placeholder.
                    command.Output.Errors = new Dictionary<string, string[]>()
                    {
                        { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_TRIGGER_OPEN_DOOR, input.DoorId) } }
                    };
                }
            }
            catch (IndexOutOfRangeException)
            {
                // An IndexOutOfRangeException from the door calls is treated as a bad door id. It
                // is rethrown as a validation exception instead of being folded into the returned
                // command.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_SPECIFY_VALID_DOOR_ID, input.DoorId) } }
                };

                // This leaves the method by throwing, so no Command is returned to the caller on
                // this path.
                throw new DataServiceDataValidationException(errors);
            }
            catch (Exception exception)
            {
                // The exception message is joined to the base text after a semicolon word, and the
                // result is then used as the format string. Only the door id is supplied as an
                // argument.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_TRIGGER_OPEN_DOOR + echo2SDK_CS.WORD_SEMI_COLON + exception.Message, input.DoorId) } }
                };

                // Any earlier Errors, such as ones set by validation, are replaced here rather
                // than merged.
                command.Output.Errors = errors;
            }

            return await Task.FromResult(command).ConfigureAwait(false);
        }

        /// <summary>
        /// Asynchronously triggers the open action on the door for a specified time.
        /// </summary>
        /// <param name="input">
        /// The input.
        /// </param>
        /// <returns>
        /// Returns the command that was run.
        /// </returns>
        public async Task<Command> OpenDoorTimedAsync(Commands.OpenDoorTimedInput input)
        {
            // The same flow as OpenDoorAsync, except the requested DoorOpenTime is passed on to
            // the controller.
            var command = new Command()
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                }
            };

            try
            {
                // The same three-step access validation as the other door commands. A failure
                // leaves the reason on the command and skips the hardware call.
                if (!ValidateAccessAsync(_currentPrincipal.GetUserId().Value, input.DoorId, command))
                {
                    return await Task.FromResult(command).ConfigureAwait(false);
                }

                // DoorOpenTime is cast to uint. In an unchecked context a negative time would wrap
                // to a very large unsigned value before it reaches DoorManager.
                if (!DoorManager.OpenDoor(_commsServer, (uint)input.DoorId, _currentPrincipal.GetUserId().Value, (uint)input.DoorOpenTime))
                {
                    command.Output.Errors = new Dictionary<string, string[]>()
                    {
                        { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_TRIGGER_OPEN_DOOR, input.DoorId) } }
                    };
                }
            }
            catch (IndexOutOfRangeException)
            {
                // A bad door index becomes a validation exception, matching the handling in
                // OpenDoorAsync.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_SPECIFY_VALID_DOOR_ID, input.DoorId) } }
                };

                throw new DataServiceDataValidationException(errors);
            }
            catch (Exception exception)
            {
                // Other failures are reported on the returned command, with the exception text
                // appended to the open-door message.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_TRIGGER_OPEN_DOOR + echo2SDK_CS.WORD_SEMI_COLON + exception.Message, input.DoorId) } }
                };

                command.Output.Errors = errors;
            }

            return await Task.FromResult(command).ConfigureAwait(false);
        }

        /// <summary>
        /// Asynchronously reinstates the door.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>
        /// Returns the command that was run.
        /// </returns>
        public async Task<Command> ReinstateAsync(Commands.OpenDoorInput input)
        {
            // Reinstating skips ValidateAccessAsync entirely. The only gate is whatever the SQL
            // statement itself enforces.
            var command = new Command
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                }
            };

            try
            {
                // The door id is bound as the @doorId parameter, which the Doors.ReinstateDoor
                // statement is expected to reference.
                var parameters = new Dictionary<string, object>
                {
                    { "@doorId", input.DoorId }
                };

                // This is the only command here that talks to the database. The abort token lets
                // the caller's cancellation stop the query, and a resulting cancellation exception
                // would be caught below like any other failure.
                await _sqlClient.ExecuteNonQueryAsync(Doors.ReinstateDoor, parameters, _abortToken);
            }
            catch (Exception exception)
            {
                // Unlike most handlers here, the exception message is passed as a second format
                // argument rather than concatenated into the format string.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_REINSTATE_DOOR, input.DoorId, exception.Message) } }
                };

                // A failure here does not throw. The command is still returned with Status
                // Successful and the error attached.
                command.Output.Errors = errors;
            }

            return await Task.FromResult(command).ConfigureAwait(false);
        }

        /// <summary>
        /// Asynchronously triggers the access permitted action on the door.
        /// </summary>
        /// <param name="input">
        /// The input.
        /// </param>
        /// <returns>
        /// Returns the command that was run.
        /// </returns>
        public async Task<Command> FlashAccessPermittedAsync(Commands.FlashAccessReaderInput input)
        {
            // Reader flashing does not go through ValidateAccessAsync, so no user permission,
            // alarm or online check is made.
            var command = new Command
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                }
            };

            try
            {
                // Convert.ToUInt32 throws OverflowException for values outside the uint range,
                // such as -1. That exception is caught below and reported on the command.
                if (!DoorManager.FlashAccessPermitted(_commsServer, Convert.ToUInt32(input.AcuAddress), Convert.ToUInt32(input.ReaderId)))
                {
                    // The failure message is formatted with the ACU address.
                    command.Output.Errors = new Dictionary<string, string[]>()
                    {
                        { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_TRIGGER_ACCESS_PERMITTED_ON_READER, input.AcuAddress) } }
                    };
                }
            }
            catch (Exception exception)
            {
                // In the exception path the message is formatted with the reader id rather than
                // the ACU address.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_TRIGGER_ACCESS_PERMITTED_ON_READER + echo2SDK_CS.WORD_SEMI_COLON + exception.Message, input.ReaderId) } }
                };

                command.Output.Errors = errors;
            }

            return await Task.FromResult(command).ConfigureAwait(false);
        }

        /// <summary>
        /// Asynchronously triggers the access denied action on the door.
        /// </summary>
        /// <param name="input">
        /// The input.
        /// </param>
        /// <returns>
        /// Returns the command that was run.
        /// </returns>
        public async Task<Command> FlashAccessDeniedAsync(Commands.FlashAccessReaderInput input)
        {
            // The same shape as FlashAccessPermittedAsync, but without a try/catch block.
            var command = new Command
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                }
            };

            // Because nothing is caught here, a conversion overflow or an exception from
            // DoorManager reaches the caller instead of becoming an entry in Output.Errors.
            if (!DoorManager.FlashAccessDenied(_commsServer, Convert.ToUInt32(input.AcuAddress), Convert.ToUInt32(input.ReaderId)))
            {
                // A false result from DoorManager produces a single error formatted with the ACU
                // address.
                command.Output.Errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_TRIGGER_ACCESS_DENIED_ON_READER, input.AcuAddress) } }
                };
            }

            return await Task.FromResult(command).ConfigureAwait(false);
        }

        /// <summary>
        /// Asynchronously resets anti-pass back on a door.
        /// </summary>
        /// <param name="input">
        /// The input.
        /// </param>
        /// <returns>
        /// Returns the command that was run.
        /// </returns>
        public async Task<Command> ResetAntipassbackAsync(Commands.ResetAntipassbackInput input)
        {
            // Anti-passback is reset per user, and no door-access validation is performed.
            var command = new Command
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                }
            };

            try
            {
                // input.UserId is passed to UserManager unchanged, with no cast.
                if (!UserManager.ResetAntiPassback(_commsServer, input.UserId))
                {
                    command.Output.Errors = new Dictionary<string, string[]>()
                    {
                        { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_RESET_ANTI_PASSBACK_ON_USER, input.UserId) } }
                    };
                }
            }
            catch (IndexOutOfRangeException)
            {
                // An IndexOutOfRangeException is read here as an invalid user id, so the message
                // names the user rather than a door.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_SPECIFY_VALID_USER_ID, input.UserId) } }
                };

                throw new DataServiceDataValidationException(errors);
            }
            catch (Exception exception)
            {
                // Other exceptions are folded into the command, with the exception text appended
                // after the semicolon word.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_RESET_ANTI_PASSBACK_ON_USER + echo2SDK_CS.WORD_SEMI_COLON + exception.Message, input.UserId) } }
                };

                command.Output.Errors = errors;
            }

            return await Task.FromResult(command).ConfigureAwait(false);
        }

        /// <summary>
        /// Asynchronously holds the door open.
        /// </summary>
        /// <param name="input">
        /// The input.
        /// </param>
        /// <returns>
        /// Returns the command that was run.
        /// </returns>
        public async Task<Command> HoldDoorOpenAsync(Commands.HoldDoorOpenInput input)
        {
            // Hold-open follows the same validate, call and report pattern as the open commands,
            // with no duration passed.
            var command = new Command()
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                },
            };

            try
            {
                // The acting user must pass the same permission, alarm and online checks before a
                // door can be held open.
                if (!ValidateAccessAsync(_currentPrincipal.GetUserId().Value, input.DoorId, command))
                {
                    return await Task.FromResult(command).ConfigureAwait(false);
                }

                // DoorManager.HoldDoorOpen takes only the comms server and the door id cast to
                // uint.
                if (!DoorManager.HoldDoorOpen(_commsServer, (uint)input.DoorId))
                {
                    command.Output.Errors = new Dictionary<string, string[]>()
                    {
                        { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_HOLD_DOOR_OPEN, input.DoorId) } }
                    };
                }
            }
            catch (IndexOutOfRangeException)
            {
                // An index failure is reported to the caller as an invalid door id through a
                // validation exception.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_SPECIFY_VALID_DOOR_ID, input.DoorId) } }
                };

                throw new DataServiceDataValidationException(errors);
            }
            catch (Exception exception)
            {
                // Other failures are attached to the command, which keeps its Successful status.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_HOLD_DOOR_OPEN + echo2SDK_CS.WORD_SEMI_COLON + exception.Message, input.DoorId) } }
                };

                command.Output.Errors = errors;
            }

            return await Task.FromResult(command).ConfigureAwait(false);
        }

        /// <summary>
        /// Asynchronously closes the door.
        /// </summary>
        /// <param name="input">
        /// The input.
        /// </param>
        /// <returns>
        /// Returns the command that was run.
        /// </returns>
        public async Task<Command> CloseDoorAsync(Commands.CloseDoorInput input)
        {
            // Closing a door goes through the same access validation as opening it, so a user who
            // may not use the door cannot close it either.
            var command = new Command()
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                },
            };

            try
            {
                if (!ValidateAccessAsync(_currentPrincipal.GetUserId().Value, input.DoorId, command))
                {
                    return await Task.FromResult(command).ConfigureAwait(false);
                }

                // A false result from DoorManager.CloseDoor is treated as a failure and reported
                // on the command below.
                if (!DoorManager.CloseDoor(_commsServer, (uint)input.DoorId))
                {
                    command.Output.Errors = new Dictionary<string, string[]>()
                    {
                        { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_CLOSE_DOOR, input.DoorId) } }
                    };
                }
            }
            catch (IndexOutOfRangeException)
            {
                // An IndexOutOfRangeException here is surfaced as an invalid door id.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_SPECIFY_VALID_DOOR_ID, input.DoorId) } }
                };

                throw new DataServiceDataValidationException(errors);
            }
            catch (Exception exception)
            {
                // The exception text is appended to the close-door message, and the door id fills
                // the placeholder.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_CLOSE_DOOR + echo2SDK_CS.WORD_SEMI_COLON + exception.Message, input.DoorId) } }
                };

                command.Output.Errors = errors;
            }

            return await Task.FromResult(command).ConfigureAwait(false);
        }

        /// <summary>
        /// Asynchronously controls the door.
        /// </summary>
        /// <param name="input">
        /// The input.
        /// </param>
        /// <returns>
        /// Returns the command that was run.
        /// </returns>
        public async Task<Command> ControlDoorAsync(Commands.ControlDoorInput input)
        {
            // The most general door command: the caller picks the relay, the action, the open time
            // and the LED flash.
            var command = new Command()
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                },
            };

            try
            {
                // The same access validation applies before any relay is driven.
                if (!ValidateAccessAsync(_currentPrincipal.GetUserId().Value, input.DoorId, command))
                {
                    return await Task.FromResult(command).ConfigureAwait(false);
                }

                // Unlike the other door calls, DoorId is passed without a uint cast. The relay id,
                // relay action and LED flash are each cast to byte, and in an unchecked context
                // only the low eight bits survive, so 300 would become 44. RelayOpenTime is read
                // through .Value, and any exception from that read falls to the general catch
                // below.
                if (!DoorManager.ControlDoorEx(_commsServer, input.DoorId, (byte)input.RelayFunction.RelayId, (byte)input.RelayFunction.RelayAction, (uint)input.RelayFunction.RelayOpenTime.Value, (byte)input.LedFlash))
                {
                    // A false result from ControlDoorEx is reported as a single error naming the
                    // door.
                    command.Output.Errors = new Dictionary<string, string[]>()
                    {
                        { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_TRIGGER_CONTROL_DOOR, input.DoorId) } }
                    };
                }
            }
            catch (IndexOutOfRangeException)
            {
                // A bad index from the call is rethrown as a validation exception naming the door
                // id.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_SPECIFY_VALID_DOOR_ID, input.DoorId) } }
                };

                throw new DataServiceDataValidationException(errors);
            }
            catch (Exception exception)
            {
                // Other exceptions are attached to the command with the control-door message and
                // the exception text.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_TRIGGER_CONTROL_DOOR + echo2SDK_CS.WORD_SEMI_COLON + exception.Message, input.DoorId) } }
                };

                command.Output.Errors = errors;
            }

            return await Task.FromResult(command).ConfigureAwait(false);
        }

        /// <summary>
        /// Triggers the lockdown state, supplying parameter true for lockdown.
        /// </summary>
        /// <param name="input">
        /// The Lockdown state.
        /// </param>
        /// <returns>
        /// Returns the command that was run.
        /// </returns>
        public async Task<Command> TriggerLockdownAsync(Commands.LockdownInput input)
        {
            // The product type is checked before anything else, so distributor installations never
            // reach the database lockdown statements.
            var prodType = Zalleren.Net2.Utils.Licencing.GetProductType();

            if (prodType == Licencing.ProductType.Distributor)
            {
                // Unlike the per-command errors elsewhere, this message has no format argument.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { echo2SDK_CS.WORD_UNABLE_TO_TRIGGER_LOCKDOWN } }
                };

                // The method exits by throwing, and no Command is created or returned for
                // distributor products.
                throw new DataServiceDataValidationException(errors);
            }

            // The command is built only once the licence check has passed.
            var command = new Command()
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                },
            };

            // true runs the activation path and false runs the deactivation path. Neither path is
            // wrapped in a try/catch, so SQL failures or cancellation reach the caller.
            if (input.Lockdown)
            {
                await ActivateLockdownAsync();
            }
            else
            {
                await DeactivateLockdownAsync();
            }

            // The Successful status is returned only after the chosen SQL path has completed
            // without throwing.
            return await Task.FromResult(command).ConfigureAwait(false);
        }

        /// <summary>
        /// Asynchronously validate access using input parameters which include user id and door id which will be granted access.
        /// </summary>
        /// <param name="userId">
        /// The user id.
        /// </param>
        /// <param name="doorId">
        /// The door id.
        /// </param>
        /// <param name="result">
        ///   The result.
        /// </param>
        /// <returns>
        /// Returns true if valid, otherwise; false.
        /// </returns>
        private bool ValidateAccessAsync(int userId, int doorId, Command result)
        {
            // The checks run in a fixed order: permission first, then the intruder alarm, then
            // whether the door is online. Only the first failing check's message is recorded, so a
            // user without permission is never told that the door is offline. The permission check
            // is evaluated at the local DateTime.Now.
            if (!DoorManager.IsUserPermittedThroughDoor((uint)userId, (uint)doorId, 1, DateTime.Now))
            {
                // Each failing check writes a single-entry dictionary under WORD_UNKNOWN, with the
                // door id formatted into the message.
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_TRIGGER_OPEN_DOOR_USER_NOT_PERMITTED, doorId) } }
                };

                // This assignment replaces any errors already on the command. It is safe here
                // because validation runs before any other error is set.
                result.Output.Errors = errors;

                return false;
            }

            // This check takes the door id as an int without a uint cast, unlike the permission
            // and online checks.
            if (DoorManager.IsIntruderAlarmArmed(doorId))
            {
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_TRIGGER_OPEN_DOOR_ALARM_ACTIVE, doorId) } }
                };

                result.Output.Errors = errors;

                return false;
            }

            // The online check comes last, so an offline door is reported only when the user is
            // permitted and no intruder alarm is armed.
            if (!DoorManager.IsDoorOnline((uint)doorId))
            {
                var errors = new Dictionary<string, string[]>()
                {
                    { echo2SDK_CS.WORD_UNKNOWN, new[] { string.Format(echo2SDK_CS.WORD_UNABLE_TO_TRIGGER_OPEN_ON_DOOR_OFFLINE, doorId) } }
                };

                result.Output.Errors = errors;

                return false;
            }

            // Reaching this line means all three checks passed, and the command's Errors have been
            // left untouched.
            return true;
        }

        /// <summary>
        ///  Asynchronously activate lockdown on controllers
        /// </summary>
        private async Task ActivateLockdownAsync()
        {
            // The lockdown-rules query runs first and is awaited to completion before activation.
            // Its result is not stored.
            await _sqlClient.GetSingleAsync<LockdownRulesExist>(Lockdown.RuleApplied, _abortToken);

            // The dictionary key comes from nameof, so the parameter name is the literal text
            // LockdownRulesExist, and its value is the current user id.
            await _sqlClient.ExecuteNonQueryAsync(Lockdown.ActivateLockdown, new Dictionary<string, object>()
            {
                { nameof(LockdownRulesExist), _currentPrincipal.GetUserId()}
            }, _abortToken);
        }

        /// <summary>
        ///  Asynchronously deactivate lockdown on controllers
        /// </summary>
        public async Task DeactivateLockdownAsync()
        {
            // Deactivation runs a single statement with the same parameter name and user id as
            // activation, but it skips the rules query. It is public, while ActivateLockdownAsync
            // is private.
            await _sqlClient.ExecuteNonQueryAsync(Lockdown.DeactivateLockdown, new Dictionary<string, object>()
            {
                { nameof(LockdownRulesExist), _currentPrincipal.GetUserId()}
            }, _abortToken);
        }
    }
}
