/*
 * Read-only access level row: the level, timezone and area as id and name pairs, plus an address
 * and a sub-address.
 */
namespace Zalleren.Net2.OemClientLibrary
{
	public interface IAccessLevelDetailView
	{
		int AccessLevelId { get; }
		string AccessLevelName { get; }
		int TimezoneId { get; }
		string TimezoneName { get; }
		int AreaId { get; }
		string AreaName { get; }
		int Address { get; }
		short SubAddr { get; }
	}
}
