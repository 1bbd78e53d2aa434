/*
 * Fills in group id and display name on mock entities from the store's door-group data, and holds
 * the fields of a pending multi-factor challenge.
 */
using System;

namespace Zalleren.APIData.Net2.Mocks
{
    public partial class MockDataStore
    {
        private void SetGroupIdAndName(EntityBase e)
        {
            e.GroupId = e.GroupId ?? Constants.DoorGroupDefault;
            // A name is looked up only for ids above the default group; the default id, including
            // a null replaced on the line above, gets an empty name.
            e.GroupName = e.GroupId > Constants.DoorGroupDefault ? DoorGroups.Find(g => g.Id == e.GroupId).Name : "";
        }

        private void SetGroupIdAndName(AccessPoint e)
        {
            // Access points take their group from the door-to-group pairs keyed by their own id;
            // with no pair they fall back to the default group.
            var doorDoorGroups = DoorsDoorGroups.Find(dg => dg.Item1 == e.Id);
            var groupId = doorDoorGroups is null ? Constants.DoorGroupDefault : doorDoorGroups.Item2;
            e.GroupId = groupId;
            e.GroupName = e.GroupId > Constants.DoorGroupDefault ? DoorGroups.Find(g => g.Id == groupId).Name : "";
        }

        public class MfaSession
        {
            public string ChallengeToken { get; set; }

            public int UserId { get; set; }

            public DateTimeOffset CreatedAt { get; set; }

            public string Code { get; set; }

            public ChallengeType ChallengeType { get; set; }
        }
    }
}
