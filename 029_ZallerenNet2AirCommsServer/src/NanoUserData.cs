/*
 * Groups one user record with its PIN, card and access-level records. The lists start empty, and
 * the fields cannot be reassigned.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.AirCommsServer
{

    public class NanoUserData
    {
        public readonly UserRecord UserRecord = new UserRecord();
        public readonly List<PinRecord> Pin = new List<PinRecord>();
        public readonly List<CardRecord> Cards = new List<CardRecord>();
        public readonly List<AccessLevelAllocRecord> AccessLevel = new List<AccessLevelAllocRecord>();
      

    }
}
