using System;

namespace Zalleren.Net2.OemClientLibrary
{
	///<summary>
	///Read-only view of a single timesheet detail record, built from a <see cref="TimesheetDetailsSet.TimesheetDetailRow"/>.
	///</summary>
	internal class TimesheetDetailView : ITimesheetDetailView
	{
		private int _timesheetId;
		private int _userId;
		private DateTime _eventDate;
		private DateTime _inTime;
		private DateTime _outTime;
		private int _seconds;
		private double _rate;
		private int _categoryId;
		private bool _takeAsHoliday;
		private bool _takeAsSickness;
		private string _categoryDescription;
		private string _notes;
		private bool _warningFlag;

		/// <summary>
		/// Every column is copied into a field once, so later changes to the row are not seen
		/// through this view.
		/// </summary>
		public TimesheetDetailView( TimesheetDetailsSet.TimesheetDetailRow thisRow )
		{
			// Each column is checked for DBNull first because the typed row accessor throws on a
			// null value. A null column leaves the field at its default (0, DateTime.MinValue,
			// false or a null string), so callers cannot tell a null from a real zero or false.
			if( !thisRow.IsTimesheetIDNull() )
				_timesheetId = thisRow.TimesheetID;

			if( !thisRow.IsUserIDNull() )
				_userId = thisRow.UserID;

			if( !thisRow.IsEventDateNull() )
				_eventDate = thisRow.EventDate;

			if( !thisRow.IsInTimeNull() )
				_inTime = thisRow.InTime;

			if( !thisRow.IsOutTimeNull() )
				_outTime = thisRow.OutTime;

			// Seconds is taken as stored and is not worked out from InTime and OutTime.
			if( !thisRow.IsSecondsNull() )
				_seconds = thisRow.Seconds;

			if( !thisRow.IsRateNull() )
				_rate = thisRow.Rate;

			if( !thisRow.IsCategoryIDNull() )
				_categoryId = thisRow.CategoryID;

			if( !thisRow.IsTakeAsHolidayNull() )
				_takeAsHoliday = thisRow.TakeAsHoliday;

			if( !thisRow.IsTakeAsSicknessNull() )
				_takeAsSickness = thisRow.TakeAsSickness;

			if( !thisRow.IsCategoryDescriptionNull() )
				_categoryDescription = thisRow.CategoryDescription;

			if( !thisRow.IsNotesNull() )
				_notes = thisRow.Notes;

			if( !thisRow.IsWarningFlagNull() )
				_warningFlag = thisRow.WarningFlag;
		}

		/// <summary>
		/// The id of the timesheet record
		/// </summary>
		public int TimesheetId
		{
			get
			{
				return _timesheetId;
			}
		}

		/// <summary>
		/// The id of the user the record belongs to
		/// </summary>
		public int UserId
		{
			get
			{
				return _userId;
			}
		}

		/// <summary>
		/// The date of the event
		/// </summary>
		public DateTime EventDate
		{
			get
			{
				return _eventDate;
			}
		}

		/// <summary>
		/// The in time of the record
		/// </summary>
		public DateTime InTime
		{
			get
			{
				return _inTime;
			}
		}

		/// <summary>
		/// The out time of the record
		/// </summary>
		public DateTime OutTime
		{
			get
			{
				return _outTime;
			}
		}

		/// <summary>
		/// The duration of the record in seconds
		/// </summary>
		public int Seconds
		{
			get
			{
				return _seconds;
			}
		}

		/// <summary>
		/// The rate applied to the record
		/// </summary>
		public double Rate
		{
			get
			{
				return _rate;
			}
		}

		/// <summary>
		/// The id of the category of the record
		/// </summary>
		public int CategoryId
		{
			get
			{
				return _categoryId;
			}
		}

		/// <summary>
		/// Whether the record is taken as holiday
		/// </summary>
		public bool TakeAsHoliday
		{
			get
			{
				return _takeAsHoliday;
			}
		}

		/// <summary>
		/// Whether the record is taken as sickness
		/// </summary>
		public bool TakeAsSickness
		{
			get
			{
				return _takeAsSickness;
			}
		}

		/// <summary>
		/// The description of the category of the record
		/// </summary>
		public string CategoryDescription
		{
			get
			{
				return _categoryDescription;
			}
		}

		/// <summary>
		/// Notes attached to the record
		/// </summary>
		public string Notes
		{
			get
			{
				return _notes;
			}
		}

		/// <summary>
		/// Whether there is a warning associated with this record
		/// </summary>
		public bool WarningFlag
		{
			get
			{
				return _warningFlag;
			}
			// This is the only writable member. Setting it changes this view alone and does not
			// write back to the row.
			set
			{
				_warningFlag = value;
			}
		}
	}
}
