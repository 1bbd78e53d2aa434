/*
 * Holds one action for the comms server: its type, priority, optional timing values, target ACU
 * addresses and numeric and string data. All members are plain get/set properties over private
 * fields, except one that turns the action type into readable text.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System;

namespace Zalleren.Net2.CommsServer
{
	public class Net2Action
	{
		private int _id;
		private ActionTypeEnum _actionType;
		private ActionPriorityEnum _actionPriority;
		private DateTime? _when;
		private DateTime? _expires;
		private DateTime? _interval;
		private bool _deleteCurrent;
		private List<uint> _acuAddr;
		private long _data;
		private string _dataEx;

		public Net2Action()
		{
			// Starting with an empty list lets callers add addresses straight away without
			// creating a list first.
			_acuAddr = new List<uint>();
			_actionType = ActionTypeEnum.actNone;
		}

		#region Properties

		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		public ActionTypeEnum ActionType
		{
			get { return _actionType; }
			set { _actionType = value; }
		}

		public ActionPriorityEnum ActionPriority
		{
			get { return _actionPriority; }
			set { _actionPriority = value; }
		}

		public DateTime? When
		{
			get { return _when; }
			set { _when = value; }
		}

		public DateTime? Expires
		{
			get { return _expires; }
			set { _expires = value; }
		}

		public DateTime? Interval
		{
			get { return _interval; }
			set { _interval = value; }
		}

		public bool DeleteCurrent
		{
			get { return _deleteCurrent; }
			set { _deleteCurrent = value; }
		}

		public List<uint> AcuAddr
		{
			get { return _acuAddr; }
			set { _acuAddr = value; }
		}

		public long Data
		{
			get { return _data; }
			set { _data = value; }
		}

		public string DataEx
		{
			get { return _dataEx; }
			set { _dataEx = value; }
		}

		#endregion

		#region methods

		public string EnumDescription
		{
			get
			{
				// Uses reflection to find the enum field named after the current value and read
				// its Description attribute, without looking at inherited attributes.
				DescriptionAttribute[] attributes = (DescriptionAttribute[])ActionType.GetType().GetField(ActionType.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
				// A member without a Description attribute returns its own name, so actNone
				// returns "actNone" unless it is given a description.
				return attributes.Length > 0 ? attributes[0].Description : ActionType.ToString();
			}
		}

		#endregion
	}
}
