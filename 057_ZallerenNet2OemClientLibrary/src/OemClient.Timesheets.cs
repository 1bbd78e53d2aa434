#define CODE_ANALYSIS

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

using Zalleren.Net2.OemClientLibrary.Properties;
using Zalleren.Remoting.RemotingLayerInterfaces;
using Zalleren.Net2.OemClientLibrary.OemSystemSettingsDataSet;
using Zalleren.Net2.OemClientLibrary.OemUserDefinedReportTemplateDataSet;
using Zalleren.Net2.OemClientLibrary.RawEventDataSet;

namespace Zalleren.Net2.OemClientLibrary
{
	public partial class OemClient : IDisposable
	{
		#region No longer used stuff
		/// <summary>
		/// [OBSOLETE] Deletes timesheet categories.
		/// </summary>
		/// <param name="catIds">The cat ids.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DeleteTimesheetCategories(int[] catIds)
		{
			bool result = false;

			StringBuilder sb = new StringBuilder();

			try
			{
				// The ids are joined with commas and no trailing separator, so { 3, 7 } gives
				// "3,7". An empty array sends an empty string, and a null array throws here. That
				// exception ends up in LastErrorMessage and the method returns false.
				foreach (int id in catIds)
				{
					if (sb.Length > 0)
					{
						sb.Append(",");
					}

					sb.AppendFormat(CultureInfo.CurrentCulture, "{0}", id);
				}

				result = _remotingLayer.DeleteTimesheetCategories(sb.ToString());

				// A false result from the remoting layer carries no exception, so its own message
				// is copied to keep LastErrorMessage meaningful.
				if (!result)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				// Exceptions are not rethrown. Callers learn of a failure only from the false
				// return and LastErrorMessage.
				LastErrorMessage = ex.Message;
			}
			finally
			{
				// Clearing the builder is not needed for correctness, because the builder is local
				// and is dropped when the method returns.
				sb.Length = 0;
			}

			return result;
		}
		#endregion

		/// <summary>
		/// [OBSOLETE] Views the timesheet detail.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ITimesheetDetail ViewTimesheetDetail(int userId, DateTime startDate, DateTime endDate)
		{
			TimesheetDetails newTimesheetDetails = null;

			try
			{
				// The single user id is sent as a one-item list in the same string form the array
				// overload builds.
				string newXml = _remotingLayer.ViewTimesheetDetail(userId.ToString(CultureInfo.CurrentCulture), startDate, endDate);

				// A null XML string means the server call failed. Returning early avoids parsing
				// it and keeps the remoting layer's message.
				if (newXml == null)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
					return null;
				}

				TimesheetDetailsSet set = new TimesheetDetailsSet();

				// The XML is loaded into the typed set under the root name "Result". The summary
				// below uses "TimesheetSummary" instead, so the name has to match what each call
				// returns.
				PopulateTypedDataSet(set, newXml, "Result", 0);

				newTimesheetDetails = new TimesheetDetails(set);
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			// This is null when the call failed or an exception was caught; LastErrorMessage says
			// which.
			return newTimesheetDetails;
		}

		/// <summary>
		/// [OBSOLETE] Views the timesheet detail.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ITimesheetDetail ViewTimesheetDetail(int[] userId, DateTime startDate, DateTime endDate)
		{
			TimesheetDetails newTimesheetDetails = null;
			StringBuilder sb = new StringBuilder();

			try
			{
				// The user ids are joined the same way as the category ids, but with sb.Append, so
				// they are formatted in the current culture.
				foreach (int id in userId)
				{
					if (sb.Length > 0)
					{
						sb.Append(",");
					}

					sb.Append(id);
				}

				string newXml = _remotingLayer.ViewTimesheetDetail(sb.ToString(), startDate, endDate);

				if (newXml == null)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
					return null;
				}

				TimesheetDetailsSet set = new TimesheetDetailsSet();

				PopulateTypedDataSet(set, newXml, "Result", 0);

				newTimesheetDetails = new TimesheetDetails(set);
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}
			finally
			{
				sb.Length = 0;
			}

			return newTimesheetDetails;
		}

		/// <summary>
		/// [OBSOLETE] Views the timesheet summary.
		/// </summary>
		/// <param name="deptId">The dept id.</param>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		/// <param name="holsStartDate">The hols start date.</param>
		/// <param name="holsEndDate">The hols end date.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ITimesheetSummary ViewTimesheetSummary(int deptId, DateTime startDate, DateTime endDate, DateTime holsStartDate, DateTime holsEndDate)
		{
			TimesheetSummary newTimesheetSummary = null;

			try
			{
				// A negative deptId wraps to a large value under this unchecked cast instead of
				// failing. Category ids are cast the same way in the add methods.
				string newXml = _remotingLayer.ViewTimesheetSummary((uint)deptId, startDate, endDate, holsStartDate, holsEndDate);

				if (newXml == null)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
					return null;
				}

				TimesheetSummarySet set = new TimesheetSummarySet();

				PopulateTypedDataSet(set, newXml, "TimesheetSummary", 0);

				newTimesheetSummary = new TimesheetSummary(set);
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return newTimesheetSummary;
		}

		/// <summary>
		/// [OBSOLETE] Views the timesheet users' detail.
		/// </summary>
		/// <param name="timesheetYear">The timesheet year.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ITimesheetUsersDetail ViewTimesheetUsersDetail(int timesheetYear)
		{
			TimesheetUsersDetail newTimesheetUsersDetails = null;

			try
			{
				string newXml = _remotingLayer.ViewTimesheetUsersDetail(timesheetYear);

				if (newXml == null)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
					return null;
				}

				TimesheetUsersDetailSet set = new TimesheetUsersDetailSet();

				PopulateTypedDataSet(set, newXml, "Result", 0);

				newTimesheetUsersDetails = new TimesheetUsersDetail(set);
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return newTimesheetUsersDetails;
		}

		/// <summary>
		/// [OBSOLETE] Updates the timesheet users' detail.
		/// </summary>
		/// <param name="yearOfReference">The year of reference.</param>
		/// <param name="userRows">The user rows.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool UpdateTimesheetUsersDetail(int yearOfReference, TimesheetUsersDetailSet.TimesheetUsersDetailRow[] userRows)
		{
			bool result = false;
			StringBuilder sb = new StringBuilder();

			try
			{
				foreach (TimesheetUsersDetailSet.TimesheetUsersDetailRow row in userRows)
				{
					// Each user becomes one record of six '|'-separated fields ending in '#', in
					// the order UserID, StaffCategoryID, prior-year, this-year and next-year
					// holiday adjustment, ShowInViewer. For example, user 5 with category 2,
					// adjustments 1.5, null and 0, shown in the viewer, gives "5|2|1.50||0.00|1#".
					sb.AppendFormat(CultureInfo.CurrentCulture, "{0}|", row.UserID);

					// A null column becomes an empty field rather than being left out, so the
					// field positions stay fixed for the receiver.
					string fieldText = row.IsStaffCategoryIDNull() ? string.Empty : string.Format(CultureInfo.CurrentCulture, "{0}", row.StaffCategoryID);
					sb.AppendFormat(CultureInfo.CurrentCulture, "{0}|", fieldText);

					// Adjustments are written with two decimals in the current culture, so the
					// decimal separator follows the client's regional settings.
					fieldText = row.IsHolidayAdjustmentPriorYearNull() ? string.Empty : string.Format(CultureInfo.CurrentCulture, "{0:f2}", row.HolidayAdjustmentPriorYear);
					sb.AppendFormat(CultureInfo.CurrentCulture, "{0}|", fieldText);

					fieldText = row.IsHolidayAdjustmentThisYearNull() ? string.Empty : string.Format(CultureInfo.CurrentCulture, "{0:f2}", row.HolidayAdjustmentThisYear);
					sb.AppendFormat(CultureInfo.CurrentCulture, "{0}|", fieldText);

					fieldText = row.IsHolidayAdjustmentNextYearNull() ? string.Empty : string.Format(CultureInfo.CurrentCulture, "{0:f2}", row.HolidayAdjustmentNextYear);
					sb.AppendFormat(CultureInfo.CurrentCulture, "{0}|", fieldText);

					// ShowInViewer is sent as 1 or 0, or as an empty field when null.
					fieldText = row.IsShowInViewerNull() ? string.Empty : string.Format(CultureInfo.CurrentCulture, "{0}", row.ShowInViewer ? 1 : 0);
					sb.AppendFormat(CultureInfo.CurrentCulture, "{0}#", fieldText);
				}

				// An empty row array sends an empty string to the server.
				result = _remotingLayer.UpdateTimesheetUsersDetail(yearOfReference, sb.ToString());

				if (!result)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}
			finally
			{
				sb.Length = 0;
			}

			return result;
		}

		/// <summary>
		/// [OBSOLETE] Adds the timesheet entry own record.
		/// </summary>
		/// <param name="categoryId">The category id.</param>
		/// <param name="userId">The user id.</param>
		/// <param name="startDateTime">The start date time.</param>
		/// <param name="endDateTime">The end date time.</param>
		/// <param name="includeWeekends">if set to <c>true</c> [include weekends].</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool AddTimesheetEntryOwnRecord(int categoryId, int userId, DateTime startDateTime, DateTime endDateTime, bool includeWeekends)
		{
			bool result = false;

			try
			{
				// userId is passed as a signed int here, unlike deptId and categoryId, which are
				// cast to uint.
				result = _remotingLayer.AddTimesheetEntryOwnRecord((uint)categoryId, userId, startDateTime, endDateTime, includeWeekends);

				if (!result)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return result;
		}

		/// <summary>
		/// [OBSOLETE] Adds the timesheet entry own dept.
		/// </summary>
		/// <param name="categoryId">The category id.</param>
		/// <param name="deptId">The dept id.</param>
		/// <param name="startDateTime">The start date time.</param>
		/// <param name="endDateTime">The end date time.</param>
		/// <param name="includeWeekends">if set to <c>true</c> [include weekends].</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool AddTimesheetEntryOwnDept(int categoryId, int deptId, DateTime startDateTime, DateTime endDateTime, bool includeWeekends)
		{
			bool result = false;

			try
			{
				result = _remotingLayer.AddTimesheetEntryOwnDept((uint)categoryId, (uint)deptId, startDateTime, endDateTime, includeWeekends);

				if (!result)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return result;
		}

		/// <summary>
		/// [OBSOLETE] Adds the timesheet entry to all.
		/// </summary>
		/// <param name="categoryId">The category id.</param>
		/// <param name="startDateTime">The start date time.</param>
		/// <param name="endDateTime">The end date time.</param>
		/// <param name="includeWeekends">if set to <c>true</c> [include weekends].</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool AddTimesheetEntryToAll(int categoryId, DateTime startDateTime, DateTime endDateTime, bool includeWeekends)
		{
			bool result = false;

			try
			{
				result = _remotingLayer.AddTimesheetEntryToAll((uint)categoryId, startDateTime, endDateTime, includeWeekends);

				if (!result)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return result;
		}

		/// <summary>
		/// [OBSOLETE] Adds the timesheet entry multiple.
		/// </summary>
		/// <param name="newEntries">The new entries.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool AddTimesheetEntryMultiple(TimesheetDetailsSet.TimesheetDetailRow[] newEntries)
		{
			bool result = false;
			StringBuilder sb = new StringBuilder();

			try
			{
				foreach (TimesheetDetailsSet.TimesheetDetailRow tdr in newEntries)
				{
					string inTime = tdr.IsInTimeNull() ? string.Empty : string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-ddTHH:mm:ss}", tdr.InTime);
					string outTime = tdr.IsOutTimeNull() ? string.Empty : string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-ddTHH:mm:ss}", tdr.OutTime);

					// InTime and OutTime are already strings here, so the date-time format
					// specifiers below have no effect on them; they were formatted above in the
					// invariant culture. A null time is sent as an empty field, so each record
					// still has six fields ending in '#'.
					sb.AppendFormat(CultureInfo.CurrentCulture, "{0}|{1:yyyy-MM-dd}|{2:yyyy-MM-ddTHH:mm:ss}|{3:yyyy-MM-ddTHH:mm:ss}|{4}|{5}#",
						tdr.UserID,
						tdr.EventDate,
						inTime,
						outTime,
						tdr.Seconds,
						tdr.CategoryID);
				}

				result = _remotingLayer.AddTimesheetEntryMultiple(sb.ToString());

				if (!result)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}
			finally
			{
				sb.Length = 0;
			}

			return result;
		}

		/// <summary>
		/// [OBSOLETE] Updates the timesheet entries.
		/// </summary>
		/// <param name="entryData">The entry data.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool UpdateTimesheetEntries(TimesheetDetailsSet.TimesheetDetailRow[] entryData)
		{
			bool result = false;
			StringBuilder sb = new StringBuilder();

			try
			{
				foreach (TimesheetDetailsSet.TimesheetDetailRow tdr in entryData)
				{
					// Each entry becomes eight '|'-separated fields ending in '#': TimesheetID,
					// UserID, date, in time, out time, seconds, category and notes. Null columns
					// are sent as empty fields so the positions do not shift.
					sb.AppendFormat("{0}|{1}|", tdr.TimesheetID, tdr.UserID);

					string fieldText = tdr.IsEventDateNull() ? string.Empty : string.Format("{0:yyyy-MM-dd}", tdr.EventDate);
					sb.AppendFormat("{0}|", fieldText);

					// The time is joined from date and time parts with a literal 'T', for example
					// "2020-03-01T08:30:00".
					fieldText = tdr.IsInTimeNull() ? string.Empty : string.Format("{0:yyyy-MM-dd}T{0:HH:mm:ss}", tdr.InTime);
					sb.AppendFormat("{0}|", fieldText);

					fieldText = tdr.IsOutTimeNull() ? string.Empty : string.Format("{0:yyyy-MM-dd}T{0:HH:mm:ss}", tdr.OutTime);
					sb.AppendFormat("{0}|", fieldText);

					sb.AppendFormat("{0}|", tdr.IsSecondsNull() ? string.Empty : tdr.Seconds.ToString());
					sb.AppendFormat("{0}|", tdr.IsCategoryIDNull() ? string.Empty : tdr.CategoryID.ToString());
					// Notes are appended unchanged, so a '|' or '#' inside the notes shifts the
					// fields the receiver sees.
					sb.AppendFormat("{0}#", tdr.IsNotesNull() ? string.Empty : tdr.Notes);
				}

				// The update and the delete both pass CurrentUserID along with the records.
				result = _remotingLayer.UpdateTimesheetEntries(CurrentUserID, sb.ToString());

				if (!result)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}
			finally
			{
				sb.Length = 0;
			}

			return result;
		}

		/// <summary>
		/// [OBSOLETE] Deletes the timesheet entries.
		/// </summary>
		/// <param name="entryData">The entry data.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DeleteTimesheetEntries(TimesheetDetailsSet.TimesheetDetailRow[] entryData)
		{
			bool result = false;
			StringBuilder sb = new StringBuilder();

			try
			{
				foreach (TimesheetDetailsSet.TimesheetDetailRow tdr in entryData)
				{
					// Each entry becomes "TimesheetID|Notes#"; null notes give an empty second
					// field.
					sb.AppendFormat("{0}|{1}#", tdr.TimesheetID, tdr.IsNotesNull() ? string.Empty : tdr.Notes);
				}

				result = _remotingLayer.DeleteTimesheetEntries(CurrentUserID, sb.ToString());

				if (!result)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}
			finally
			{
				sb.Length = 0;
			}

			return result;
		}

		/// <summary>
		/// [OBSOLETE] Views the timesheet event logs.
		/// </summary>
		/// <param name="startDate">The start date.</param>
		/// <param name="endDate">The end date.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ITimesheetEventLogs ViewTimesheetEventLogs(DateTime startDate, DateTime endDate)
		{
			TimesheetEventLogs newEventLogs = null;

			try
			{
				string newXml = _remotingLayer.ViewTimesheetEventLogs(startDate, endDate);

				if (newXml == null)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
					return null;
				}

				TimesheetEventLogsSet set = new TimesheetEventLogsSet();

				PopulateTypedDataSet(set, newXml, "Result", 0);

				newEventLogs = new TimesheetEventLogs(set);
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return newEventLogs;
		}
	}
}
