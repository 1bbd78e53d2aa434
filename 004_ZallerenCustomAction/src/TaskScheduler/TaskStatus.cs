/*
 * Task states as fixed integer codes; the values run consecutively from 267008 to 267016 but are
 * declared out of order.
 */
namespace Zalleren.CustomAction.TaskScheduler;
public enum TaskStatus
{
	Ready = 267008,
	Running = 267009,
	NotScheduled = 267013,
	NeverRun = 267011,
	Disabled = 267010,
	NoMoreRuns = 267012,
	Terminated = 267014,
	NoTriggers = 267015,
	NoTriggerTime = 267016
}
