/*
 * Holds per-user lookup tables keyed by uint: users, users with individual permissions, card
 * lists, PINs and access-level allocations. The constructor gives each property an empty
 * dictionary, so callers can add entries without null checks.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.AirCommsServer
{
	public class NanoDbInfo
	{
		public Dictionary<uint, UserRecord> Users { get; private set; }

		public Dictionary<uint, UserRecord> UsersWithIndivPerms { get; private set; }

		/// <summary>
		/// Each key maps to a list, so one key can hold several card records.
		/// </summary>
		public Dictionary<uint, List<CardRecord>> UsersCards { get; private set; }

		public Dictionary<uint, PinRecord> UserPins { get; private set; }

		public Dictionary<uint, AccessLevelAllocRecord> UsersAccessLevels { get; private set; }

		/// <summary>
		/// Instance constructor - default constructor initialises all collections to empty
		/// </summary>
		public NanoDbInfo()
		{
			Users = new Dictionary<uint, UserRecord>();
			UsersCards = new Dictionary<uint, List<CardRecord>>();
			UserPins = new Dictionary<uint, PinRecord>();
			UsersAccessLevels = new Dictionary<uint, AccessLevelAllocRecord>();
			UsersWithIndivPerms = new Dictionary<uint, UserRecord>();
		}
	}
}
