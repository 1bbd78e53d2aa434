/*
 * Holds a daily repeat interval as an unsigned 16-bit count of days.
 */
namespace Zalleren.CustomAction.TaskSchedulerInterop;
internal struct Daily
{
	public ushort DaysInterval;
}
