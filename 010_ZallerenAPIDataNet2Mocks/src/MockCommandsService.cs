/*
 * Simulates a command service over an in-memory MockDataStore. Each door or user command waits for
 * the store's configured latency, checks that the referenced id exists in the store, and returns a
 * Command that echoes the input with a Successful status. A missing id raises
 * DataServiceDataValidationException, with messages keyed by the input field name. GetByIdAsync
 * raises DataServiceDataNotFoundException instead. Only TriggerLockdownAsync changes shared store
 * state, through two private helpers, and it skips the latency delay. None of the methods here add
 * the Command they return to the store's Commands list.
 */
namespace Zalleren.APIData.Net2.Mocks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Zalleren.APIData.Net2.Commands;
    using Zalleren.APIData.Net2.Services;

    /// <summary>
    /// <see cref="ICommandsService"/> mock implementation.
    /// </summary>
    public class MockCommandsService : MockService, ICommandsService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MockCommandsService"/> class.
        /// </summary>
        /// <param name="datastore"><see cref="MockDataStore"/> instance to use to persist data.</param>
        public MockCommandsService(MockDataStore datastore)
            : base(datastore)
        {
            // Empty constructor
        }

        /// <inheritdoc />
        public async Task<Command> GetByIdAsync(Guid? id)
        {
            // The existence check runs before the delay, so an unknown id fails at once without
            // the simulated latency.
            if (this.Datastore.Commands.All(d => d.Id != id))
            {
                throw new DataServiceDataNotFoundException();
            }

            await Task.Delay(this.Datastore.Latency);

            // The earlier check guarantees at least one match, so SingleOrDefault does not fall
            // back to its default here. It throws InvalidOperationException if two stored commands
            // share the id.
            return await Task.FromResult(this.Datastore.Commands.SingleOrDefault(d => d.Id.Equals(id)));
        }

        /// <inheritdoc />
        public async Task<IEnumerable<Command>> GetAllAsync()
        {
            // The caller pays the full latency even when the Commands collection is empty.
            await Task.Delay(this.Datastore.Latency);

            return await Task.FromResult(this.Datastore.Commands);
        }

        /// <inheritdoc />
        public async Task<Command> OpenDoorAsync(OpenDoorInput input)
        {
            // Unlike GetByIdAsync, the delay comes before the lookup, so rejected requests also
            // take the full latency.
            await Task.Delay(this.Datastore.Latency);

            // All returns true on an empty sequence, so with no doors in the store every request
            // is rejected.
            if (this.Datastore.Doors.All(u => u.Id != input.DoorId))
            {
                var dictionary = new Dictionary<string, string[]>();
                // The key names the offending input field, and the array holds its messages. A
                // DoorId absent from the store yields the single key "DoorId" with one message
                // quoting that id.
                dictionary.Add("DoorId", new string[] { $"The door id \"{input.DoorId}\" was not found in the system." });
                throw new DataServiceDataValidationException(dictionary);
            }

            // The result holds the caller's own input object and a fresh output marked Successful.
            // Nothing about the door is changed in the store.
            return await Task.FromResult(new Command
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                }
            });
        }

        /// <inheritdoc />
        public async Task<Command> ResetAntipassbackAsync(ResetAntipassbackInput input)
        {
            await Task.Delay(this.Datastore.Latency);

            // This follows the same pattern as the door commands, but it validates against Users
            // and reports under the "UserId" key.
            if (this.Datastore.Users.All(u => u.Id != input.UserId))
            {
                var dictionary = new Dictionary<string, string[]>();
                dictionary.Add("UserId", new string[] { $"The user id \"{input.UserId}\" was not found in the system." });
                throw new DataServiceDataValidationException(dictionary);
            }

            return await Task.FromResult(new Command
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                }
            });
        }

        /// <inheritdoc />
        public async Task<Command> HoldDoorOpenAsync(HoldDoorOpenInput input)
        {
            await Task.Delay(this.Datastore.Latency);

            // The same door check as OpenDoorAsync applies. Holding a door open changes no stored
            // state.
            if (this.Datastore.Doors.All(u => u.Id != input.DoorId))
            {
                var dictionary = new Dictionary<string, string[]>();
                dictionary.Add("DoorId", new string[] { $"The door id \"{input.DoorId}\" was not found in the system." });
                throw new DataServiceDataValidationException(dictionary);
            }

            return await Task.FromResult(new Command
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                }
            });
        }

        /// <inheritdoc />
        public async Task<Command> CloseDoorAsync(CloseDoorInput input)
        {
            await Task.Delay(this.Datastore.Latency);

            // A door id missing from the store is rejected before any result is built.
            if (this.Datastore.Doors.All(u => u.Id != input.DoorId))
            {
                var dictionary = new Dictionary<string, string[]>();
                dictionary.Add("DoorId", new string[] { $"The door id \"{input.DoorId}\" was not found in the system." });
                throw new DataServiceDataValidationException(dictionary);
            }

            return await Task.FromResult(new Command
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                }
            });
        }

        /// <inheritdoc />
        public async Task<Command> ControlDoorAsync(ControlDoorInput input)
        {
            await Task.Delay(this.Datastore.Latency);

            // Only the door id is validated here. Any other fields of the input are passed back
            // untouched in the result.
            if (this.Datastore.Doors.All(u => u.Id != input.DoorId))
            {
                var dictionary = new Dictionary<string, string[]>();
                dictionary.Add("DoorId", new string[] { $"The door id \"{input.DoorId}\" was not found in the system." });
                throw new DataServiceDataValidationException(dictionary);
            }

            return await Task.FromResult(new Command
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                }
            });
        }

        /// <inheritdoc />
        public async Task<Command> OpenDoorTimedAsync(OpenDoorTimedInput input)
        {
            await Task.Delay(this.Datastore.Latency);

            // Timing values in the input are not used. Only the door id decides between success
            // and a validation error.
            if (this.Datastore.Doors.All(u => u.Id != input.DoorId))
            {
                var dictionary = new Dictionary<string, string[]>();
                dictionary.Add("DoorId", new string[] { $"The door id \"{input.DoorId}\" was not found in the system." });
                throw new DataServiceDataValidationException(dictionary);
            }

            return await Task.FromResult(new Command
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                }
            });
        }

        /// <inheritdoc />
        public async Task<Command> TriggerLockdownAsync(LockdownInput input)
        {
            // No id is validated and no latency is applied. The flag alone picks which helper
            // rewrites the lockdown state.
            if (input.Lockdown)
            {
                this.ActivateLockdown();
            }
            else
            {
                this.DeactivateLockdown();
            }

            return await Task.FromResult(new Command
            {
                Input = input,
                Output = new CommandOutput
                {
                    Status = CommandStatus.Successful
                }
            });
        }

        /// <summary>
        /// Sets every summary entry's flag, zeroes both door counters, and writes rule id 1 and
        /// rule type 1. Calling it again leaves the same state as calling it once.
        /// </summary>
        private void ActivateLockdown()
        {
            // List ForEach mutates each element in place. An empty summary leaves only the status
            // fields below changed.
            this.Datastore.LockdownSummary.ForEach(l => l.LockdownStatus = true);
            this.Datastore.LockdownStatus.DoorsExpected = 0;
            this.Datastore.LockdownStatus.DoorsResponded = 0;
            this.Datastore.LockdownStatus.RuleID = 1;
            this.Datastore.LockdownStatus.RuleType = 1;
        }

        /// <summary>
        /// Mirrors ActivateLockdown: it clears every summary flag, zeroes the counters, and writes
        /// rule id 4 and rule type 0.
        /// </summary>
        private void DeactivateLockdown()
        {
            this.Datastore.LockdownSummary.ForEach(l => l.LockdownStatus = false);
            this.Datastore.LockdownStatus.DoorsExpected = 0;
            this.Datastore.LockdownStatus.DoorsResponded = 0;
            this.Datastore.LockdownStatus.RuleID = 4;
            this.Datastore.LockdownStatus.RuleType = 0;
        }
    }
}
