/*
 * A door group, identified through the IGroup id and name, that carries its doors and also its
 * access points as a list.
 */
using System.Collections.Generic;

namespace Zalleren.APIData.Net2
{
    public class DoorGroupPopulated : IGroup
    {
        public int? GroupId { get; set; }
        public string GroupName { get; set; }

        public IEnumerable<Door> Doors { get; set; }

        //Access Doors.
        public List<AccessPoint> AccessPoints { get; set; }
    }
}
