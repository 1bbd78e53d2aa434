/*
 * Serves door data from an in-memory MockDataStore through the IDoorsService contract. Lookups
 * that name a door or door group first check that it exists and throw
 * DataServiceDataNotFoundException if not, then wait Datastore.Latency before answering. Group
 * membership is read from Datastore.DoorsDoorGroups as pairs of door id (Item1) and group id
 * (Item2). The status methods give every door the same fixed values instead of reading any stored
 * state.
 */
namespace Zalleren.APIData.Net2.Mocks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Zalleren.APIData.Net2.Services;

    public class MockDoorsService : MockService, IDoorsService
    {
        /// <summary>
        /// The store goes to the base class, which exposes it as the Datastore used by every method
        /// here.
        /// </summary>
        public MockDoorsService(MockDataStore datastore) : base(datastore)
        {
        }

        public async Task<Door> GetByIdAsync(int? id)
        {
            // The existence check runs before the delay, so a missing id fails at once: with doors
            // 1 and 2, id 3 throws. An empty store makes every id missing. If two doors share the
            // id, SingleOrDefault below throws.
            if (Datastore.Doors.All(i => i.Id != id))
            {
                throw new DataServiceDataNotFoundException();
            }

            await Task.Delay(Datastore.Latency);

            return await Task.FromResult(Datastore.Doors.SingleOrDefault(u => u.Id.Equals(id)));
        }

        public async Task<IEnumerable<Door>> GetAllAsync()
        {
            await Task.Delay(Datastore.Latency);

            return await Task.FromResult(Datastore.Doors);
        }

        public async Task<IEnumerable<Door>> GetDoorsInDoorGroupAsync(int doorGroupId)
        {
            if (Datastore.DoorGroups.All(u => u.Id != doorGroupId))
            {
                throw new DataServiceDataNotFoundException();
            }

            await Task.Delay(Datastore.Latency);

            // Where is deferred, so membership is evaluated when the caller enumerates the result.
            // Pairs (1,5), (2,5), (2,6) and group 5 yield doors 1 and 2; an existing group with no
            // pairs yields an empty sequence.
            return await Task.FromResult(Datastore.Doors.Where(u => Datastore.DoorsDoorGroups.Any(ud => ud.Item1 == u.Id && ud.Item2 == doorGroupId)));
        }

        public async Task<IEnumerable<Door>> GetDoorsInNoDoorGroupAsync()
        {
            await Task.Delay(Datastore.Latency);

            // IsDoorInAtLeastOneGroup is true only for doors with no pair in DoorsDoorGroups, so
            // this yields the ungrouped doors.
            return await Task.FromResult(Datastore.Doors.Where(IsDoorInAtLeastOneGroup));
        }

        public async Task<DoorStatus> GetDoorStatusAsync(int doorId)
        {
            // doorId is not read and no latency is applied, so any id, even an unknown one, gets
            // these same values.
            return await Task.FromResult(new DoorStatus()
            {
                IntruderAlarmArmed = false,
                AlarmTripped = false,
                DoorContactClosed = true,
                DoorRelayOpen = false,
                PSUContactClosed = true,
                TamperContactClosed = true
            });
        }

        public async Task<IEnumerable<DoorWithStatus>> GetDoorsInDoorGroupWithStatusAsync(int doorGroupId)
        {
            // There is no existence check or delay here, so an unknown group gives an empty list
            // rather than an exception.
            var doors = Datastore.Doors.Where(u => Datastore.DoorsDoorGroups.Any(ud => ud.Item1 == u.Id && ud.Item2 == doorGroupId));

            var doorStatus = new DoorStatus
            {
                IntruderAlarmArmed = false,
                AlarmTripped = false,
                DoorContactClosed = true,
                DoorRelayOpen = false,
                PSUContactClosed = true,
                TamperContactClosed = true
            };

            // Copying into a List runs the membership query once, here, rather than on each
            // enumeration by the caller.
            var returnData = new List<DoorWithStatus>();

            foreach (var door in doors)
            {
                returnData.Add(new DoorWithStatus
                {
                    Id = door.Id,
                    Name = door.Name,
                    Status = doorStatus
                });
            }

            return await Task.FromResult(returnData);
        }
        
        public async Task<IEnumerable<DoorWithStatus>> GetDoorsInNoDoorGroupWithStatusAsync()
        {
            // With pairs (1,5) and doors 1 and 2, only door 2 passes this filter.
            var doors = Datastore.Doors.Where(IsDoorNotInAnyGroup);

            var doorStatus = new DoorStatus
            {
                IntruderAlarmArmed = false,
                AlarmTripped = false,
                DoorContactClosed = true,
                DoorRelayOpen = false,
                PSUContactClosed = true,
                TamperContactClosed = true
            };

            var returnData = new List<DoorWithStatus>();

            foreach (var door in doors)
            {
                returnData.Add(new DoorWithStatus
                {
                    Id = door.Id,
                    Name = door.Name,
                    Status = doorStatus
                });
            }

            return await Task.FromResult(returnData);
        }

        public async Task<IEnumerable<DoorWithStatus>> GetAllDoorsWithStatus()
        {
            // Every door is included, with no membership filter and no delay.
            var doors = Datastore.Doors;

            var doorStatus = new DoorStatus
            {
                IntruderAlarmArmed = false,
                AlarmTripped = false,
                DoorContactClosed = true,
                DoorRelayOpen = false,
                PSUContactClosed = true,
                TamperContactClosed = true
            };

            var returnData = new List<DoorWithStatus>();

            foreach (var door in doors)
            {
                returnData.Add(new DoorWithStatus
                {
                    Id = door.Id,
                    Name = door.Name,
                    Status = doorStatus
                });
            }

            return await Task.FromResult(returnData);
        }

        public async Task<IEnumerable<IGroup>> GetDoorEntitiesAsync(bool? grouped)
        {
            var entities = Datastore.DoorEntities;

            // grouped.Value throws InvalidOperationException when grouped is null, so callers must
            // pass true or false. False returns the entities as stored.
            if (grouped.Value)
            {
                return await Task.FromResult(DoorDataGroupingService.ToGroup(entities));
            }

            return await Task.FromResult(entities);
        }

        public async Task<IEnumerable<IGroup>> GetAccessPointEntitiesAsync(bool? grouped)
        {
            // Works like GetDoorEntitiesAsync but over Datastore.AccessPoints.
            var entities = Datastore.AccessPoints;

            if (grouped.Value)
            {
                return await Task.FromResult(DoorDataGroupingService.ToGroup(entities));
            }

            return await Task.FromResult(entities);
        }

        /// <summary>
        /// True when no pair in DoorsDoorGroups has this door's id as Item1, meaning the door
        /// belongs to no group.
        /// </summary>
        private bool IsDoorInAtLeastOneGroup(Door d)
        {
            return Datastore.DoorsDoorGroups.Count(ddg => ddg.Item1.Equals(d.Id)) == 0;
        }

        private bool IsDoorNotInAnyGroup(Door d)
        {
            // Same test as IsDoorInAtLeastOneGroup. Count scans every pair for each door checked.
            return Datastore.DoorsDoorGroups.Count(ddg => ddg.Item1.Equals(d.Id)) == 0;
        }

    }
}
