/*
 * Turns flat lists of doors or access points into groups keyed by group id, each holding its group
 * name and the members with that id. Both overloads group with LINQ, take the name from the first
 * item with the key, and scan the whole input again for the members, copying only a few fields
 * into new objects.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zalleren.APIData.Net2.Services
{
    public static class DoorDataGroupingService
    {
        public static IEnumerable<IGroup> ToGroup(List<EntityBase> items)
        {
            // The result is lazy, so the list is read when the groups are enumerated, not when
            // this is called. Groups follow the order in which each GroupId first appears. An
            // empty list gives no groups. Example: GroupIds 1, 2, 1 give group 1 with two doors,
            // then group 2 with one.
            return items
                .GroupBy(d => d.GroupId, d => d.GroupName)
                .Select(g => new DoorGroupPopulated
                {
                    GroupId = g.Key,
                    GroupName = items.FirstOrDefault(x => x.GroupId == g.Key)
                        .GroupName,
                    Doors = items.Where(x => x.GroupId == g.Key)
                        .Select(x => new Door { Id = x.Id, Name = x.Name })
                        .ToList()
                });
        }

        public static IEnumerable<IGroup> ToGroup(
            IEnumerable<AccessPoint> items)
        {
            // The input is enumerated again for each group, so it must yield the same items on
            // every pass.
            return items.GroupBy(d => d.GroupId, d => d.GroupName)
                .Select(g => new DoorGroupPopulated
                {
                    GroupId = g.Key,
                    GroupName = items.FirstOrDefault(x => x.GroupId == g.Key)
                        .GroupName,
                    AccessPoints = items.Where(x => x.GroupId == g.Key)
                        .Select(
                            x => new AccessPoint
                            {
                                Id = x.Id,
                                Name = x.Name,
                                PeripheralId = x.PeripheralId
                            })
                        .ToList()
                });
        }
    }
}
