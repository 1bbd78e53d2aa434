/*
 * Declares the COM types the scheduler wrapper drives. Creating CTaskScheduler gives an
 * ITaskScheduler, whose NewWorkItem, given the CTask and ITask ids, returns an ITask.
 * ITask.CreateTrigger then gives an ITaskTrigger, which SetTrigger fills from a TaskTrigger
 * record. The interfaces are IUnknown-based, so method order is vtable order, and a failing
 * HRESULT is thrown as an exception.
 */
using System;
using System.Runtime.InteropServices;

// The Windows Task Scheduler 1.0 COM API (mstask.h) that the TaskScheduler wrapper drives: the
// scheduler and task interfaces in vtable order, the trigger record and the class ids.
namespace Zalleren.CustomAction.TaskSchedulerInterop
{
	/// <summary>
	/// Values follow TASK_TRIGGER_TYPE; the wrapper's triggers use DAILY and AT_SYSTEMSTART.
	/// </summary>
	internal enum TaskTriggerType
	{
		TIME_TRIGGER_ONCE = 0,
		TIME_TRIGGER_DAILY = 1,
		TIME_TRIGGER_WEEKLY = 2,
		TIME_TRIGGER_MONTHLYDATE = 3,
		TIME_TRIGGER_MONTHLYDOW = 4,
		EVENT_TRIGGER_ON_IDLE = 5,
		EVENT_TRIGGER_AT_SYSTEMSTART = 6,
		EVENT_TRIGGER_AT_LOGON = 7
	}

	/// <summary>TRIGGER_TYPE_UNION: eight bytes, of which a daily trigger uses the first two.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 8)]
	internal struct TriggerTypeData
	{
		/// <summary>
		/// Every union member would sit at offset 0, and Size = 8 keeps the record's size whichever
		/// member is declared.
		/// </summary>
		[FieldOffset(0)]
		public Daily daily;
	}

	/// <summary>TASK_TRIGGER.</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct TaskTrigger
	{
		/// <summary>
		/// Trigger sets this field to Marshal.SizeOf of the struct. The ten 16-bit fields up to
		/// StartMinute fill bytes 0 to 19, so MinutesDuration starts at 20 and Type at 32.
		/// </summary>
		public ushort TriggerSize;
		public ushort Reserved1;
		public ushort BeginYear;
		public ushort BeginMonth;
		public ushort BeginDay;
		public ushort EndYear;
		public ushort EndMonth;
		public ushort EndDay;
		public ushort StartHour;
		public ushort StartMinute;
		public uint MinutesDuration;
		public uint MinutesInterval;
		public uint Flags;
		public TaskTriggerType Type;
		public TriggerTypeData Data;
		public ushort Reserved2;
		public ushort RandomMinutesInterval;
	}

	/// <summary>
	/// new CTaskScheduler() creates the scheduler object by this CLSID, and casting it to
	/// ITaskScheduler queries for that interface.
	/// </summary>
	[ComImport, Guid("148BD52A-A2AB-11CE-B11F-00AA00530503")]
	internal class CTaskScheduler
	{
	}

	[Guid("148BD527-A2AB-11CE-B11F-00AA00530503")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface ITaskScheduler
	{
		void SetTargetComputer([In, MarshalAs(UnmanagedType.LPWStr)] string Computer);
		void GetTargetComputer(out IntPtr Computer);
		void Enum([MarshalAs(UnmanagedType.Interface)] out IEnumWorkItems EnumWorkItems);
		void Activate([In, MarshalAs(UnmanagedType.LPWStr)] string Name, [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object obj);
		/// <summary>
		/// A missing task surfaces as FileNotFoundException, which DeleteTask turns into false.
		/// </summary>
		void Delete([In, MarshalAs(UnmanagedType.LPWStr)] string Name);
		/// <summary>
		/// A duplicate name fails with 0x80070050, which CreateTask turns into ArgumentException.
		/// On success, obj is the new task, queried for riid.
		/// </summary>
		void NewWorkItem([In, MarshalAs(UnmanagedType.LPWStr)] string TaskName, [In] ref Guid rclsid, [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object obj);
		void AddWorkItem([In, MarshalAs(UnmanagedType.LPWStr)] string TaskName, [MarshalAs(UnmanagedType.Interface)] ITask WorkItem);
		void IsOfType([In, MarshalAs(UnmanagedType.LPWStr)] string TaskName, [In] ref Guid riid);
	}

	[Guid("148BD52B-A2AB-11CE-B11F-00AA00530503")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface ITaskTrigger
	{
		void SetTrigger([In, Out] ref TaskTrigger Trigger);
		void GetTrigger([In, Out] ref TaskTrigger Trigger);
		void GetTriggerString(out IntPtr TriggerString);
	}

	/// <summary>ITask, after the IScheduledWorkItem methods it inherits.</summary>
	[Guid("148BD524-A2AB-11CE-B11F-00AA00530503")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface ITask
	{
		/// <summary>
		/// The first 29 methods, through GetAccountInformation, are IScheduledWorkItem's. They are
		/// redeclared here because a COM interop interface takes no vtable slots from a base
		/// interface, so removing or reordering any of them shifts every later slot.
		/// </summary>
		void CreateTrigger(out ushort NewTriggerIndex, [MarshalAs(UnmanagedType.Interface)] out ITaskTrigger Trigger);
		void DeleteTrigger([In] ushort TriggerIndex);
		void GetTriggerCount(out ushort Count);
		void GetTrigger([In] ushort TriggerIndex, [MarshalAs(UnmanagedType.Interface)] out ITaskTrigger Trigger);
		void GetTriggerString([In] ushort TriggerIndex, out IntPtr TriggerString);
		void GetRunTimes(IntPtr Begin, IntPtr End, ref ushort Count, out IntPtr TaskTimes);
		void GetNextRunTime(IntPtr NextRun);
		void SetIdleWait([In] ushort IdleMinutes, [In] ushort DeadlineMinutes);
		void GetIdleWait(out ushort IdleMinutes, out ushort DeadlineMinutes);
		void Run();
		void Terminate();
		void EditWorkItem([In] IntPtr hParent, [In] uint dwReserved);
		void GetMostRecentRunTime(IntPtr LastRun);
		void GetStatus([MarshalAs(UnmanagedType.Error)] out int Status);
		void GetExitCode(out uint ExitCode);
		void SetComment([In, MarshalAs(UnmanagedType.LPWStr)] string Comment);
		void GetComment(out IntPtr Comment);
		void SetCreator([In, MarshalAs(UnmanagedType.LPWStr)] string Creator);
		void GetCreator(out IntPtr Creator);
		void SetWorkItemData([In] ushort DataLen, [In] IntPtr Data);
		void GetWorkItemData(out ushort DataLen, out IntPtr Data);
		void SetErrorRetryCount([In] ushort RetryCount);
		void GetErrorRetryCount(out ushort RetryCount);
		void SetErrorRetryInterval([In] ushort RetryInterval);
		void GetErrorRetryInterval(out ushort RetryInterval);
		void SetFlags([In] uint Flags);
		void GetFlags(out uint Flags);
		/// <summary>
		/// Password is a raw pointer so that Task can zero and free its own copy after the call, or
		/// pass IntPtr.Zero for a null password.
		/// </summary>
		void SetAccountInformation([In, MarshalAs(UnmanagedType.LPWStr)] string AccountName, [In] IntPtr Password);
		void GetAccountInformation(out IntPtr AccountName);
		void SetApplicationName([In, MarshalAs(UnmanagedType.LPWStr)] string ApplicationName);
		/// <summary>
		/// Returns a pointer to a wide string, which Task reads with CoTaskMem.LPWStrToString.
		/// </summary>
		void GetApplicationName(out IntPtr ApplicationName);
		void SetParameters([In, MarshalAs(UnmanagedType.LPWStr)] string Parameters);
		void GetParameters(out IntPtr Parameters);
		void SetWorkingDirectory([In, MarshalAs(UnmanagedType.LPWStr)] string WorkingDirectory);
		void GetWorkingDirectory(out IntPtr WorkingDirectory);
		void SetPriority([In] uint Priority);
		void GetPriority(out uint Priority);
		void SetTaskFlags([In] uint Flags);
		void GetTaskFlags(out uint Flags);
		void SetMaxRunTime([In] uint MaxRunTimeMS);
		void GetMaxRunTime(out uint MaxRunTimeMS);
	}

	internal static class TaskSchedulerIds
	{
		/// <summary>
		/// These are mutable rather than readonly because NewWorkItem takes them by ref, which C#
		/// refuses for a static readonly field outside the static constructor.
		/// </summary>
		public static Guid CTask = new Guid("148BD520-A2AB-11CE-B11F-00AA00530503");
		public static Guid ITask = new Guid("148BD524-A2AB-11CE-B11F-00AA00530503");
	}
}
