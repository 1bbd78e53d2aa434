/*
 * A plain data holder for one event record that implements INet2Notify. EventType is the only
 * member with logic.
 */
namespace Zalleren.Net2.CommsServerUtils
{
	using System;

	using Zalleren.Net2.Utils;

	public class Net2DbEvent : INet2Notify
	{
		public int EventId { get; set; }

		#region Implementation of INet2Notify

		public uint Addrs { get; set; }

		public byte SubAddrs { get; set; }

		public uint CardNumber { get; set; }

		public DateTime EventDateTime { get; set; }

		/// <summary>
		/// Only the EventType setter writes this, so it always equals the integer value of the last
		/// EventType set. Before any set, both are zero.
		/// </summary>
		public int EventTypeAsInt { get; private set; }

		public Net2EventSubTypes EventSubType { get; set; }

		/// <summary>
		/// Acus the status changed as not used. Always return false
		/// </summary>
		public bool AcuStatusChanged
		{
			get
			{
				return false;
			}
		}

		public int RefreshRecordsets { get; set; }

		private Net2EventTypes _evtType;

		public Net2EventTypes EventType
		{
			get
			{
				return _evtType;
			}
			set
			{
				_evtType = value;
				EventTypeAsInt = (int)_evtType;
			}
		}

		public int UserId { get; set; }

		public string EventDetail { get; set; }

		public int LinkedEventId { get; set; }

		public int IoBoardId { get; set; }

		public int InputId { get; set; }

		public int OutputId { get; set; }

		public string BusinessObjectType { get; set; }

		public int BusinessObjectID { get; set; }

		#endregion
	}
}
