/*
 * Week of the month as a short, numbered 1 for the first week through 5 for the last.
 */
namespace Zalleren.CustomAction.TaskScheduler;
public enum WhichWeek : short
{
	FirstWeek = 1,
	SecondWeek,
	ThirdWeek,
	FourthWeek,
	LastWeek
}
