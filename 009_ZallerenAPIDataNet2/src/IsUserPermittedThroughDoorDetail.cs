/*
 * Asks whether a user may pass the door at a given ACU address and sub-address at a given date and
 * time.
 */
using System;

namespace Zalleren.APIData.Net2
{
    public class IsUserPermittedThroughDoorDetail
    {
        public int UserId { get; set; }
        public int AcuAddress { get; set; }
        public int AcuSubAddress { get; set; }
        public DateTime DateTime { get; set; }
    }
}
