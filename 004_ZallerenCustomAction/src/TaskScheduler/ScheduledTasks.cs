using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Zalleren.CustomAction.TaskSchedulerInterop;

// The task-scheduler wrapper the scheduled-task custom actions call, over the Task Scheduler 1.0
// COM declarations in TaskSchedulerInterop. Windows only: elsewhere making a ScheduledTasks throws.
namespace Zalleren.CustomAction.TaskScheduler
{
	/// <summary>The scheduled tasks of this computer.</summary>
	public class ScheduledTasks : IDisposable
	{
		private const int ErrorFileExists = unchecked((int)0x80070050);

		private ITaskScheduler its;

		public ScheduledTasks()
		{
			its = (ITaskScheduler)new CTaskScheduler();
		}

		/// <summary>
		/// A new task of that name, saved only when <see cref="Task.Save"/> is called. A name already
		/// in use throws ArgumentException.
		/// </summary>
		public Task CreateTask(string name)
		{
			object task;
			try
			{
				its.NewWorkItem(name, ref TaskSchedulerIds.CTask, ref TaskSchedulerIds.ITask, out task);
			}
			catch (COMException e) when (e.ErrorCode == ErrorFileExists)
			{
				throw new ArgumentException("A task of this name already exists", nameof(name), e);
			}
			return new Task((ITask)task);
		}

		/// <summary>True when the task was deleted, false when there is no task of that name.</summary>
		public bool DeleteTask(string name)
		{
			try
			{
				its.Delete(name);
				return true;
			}
			catch (FileNotFoundException)
			{
				return false;
			}
		}

		public void Dispose()
		{
			if (its != null)
			{
				Marshal.ReleaseComObject(its);
				its = null;
			}
		}
	}

	/// <summary>One scheduled task; its changes are kept by <see cref="Save"/>.</summary>
	public class Task
	{
		private ITask iTask;

		internal Task(ITask iTask)
		{
			this.iTask = iTask;
			Triggers = new TriggerList(iTask);
		}

		public TriggerList Triggers { get; }

		public string ApplicationName
		{
			get
			{
				iTask.GetApplicationName(out IntPtr name);
				return CoTaskMem.LPWStrToString(name);
			}
			set { iTask.SetApplicationName(value); }
		}

		public string WorkingDirectory
		{
			set { iTask.SetWorkingDirectory(value); }
		}

		public string Parameters
		{
			set { iTask.SetParameters(value); }
		}

		public string Comment
		{
			set { iTask.SetComment(value); }
		}

		public ProcessPriorityClass Priority
		{
			set { iTask.SetPriority((uint)value); }
		}

		/// <summary>An empty account runs the task as the local system account, with a null password.</summary>
		public void SetAccountInformation(string accountName, string password)
		{
			IntPtr pwd = password == null ? IntPtr.Zero : Marshal.StringToCoTaskMemUni(password);
			try
			{
				iTask.SetAccountInformation(accountName, pwd);
			}
			finally
			{
				if (pwd != IntPtr.Zero)
				{
					Marshal.ZeroFreeCoTaskMemUnicode(pwd);
				}
			}
		}

		public void Save()
		{
			((IPersistFile)iTask).Save(null, true);
		}

		public void Close()
		{
			if (iTask != null)
			{
				Marshal.ReleaseComObject(iTask);
				iTask = null;
			}
		}
	}

	/// <summary>The triggers of a task; each one added is written to the task at once.</summary>
	public class TriggerList
	{
		private readonly ITask iTask;

		internal TriggerList(ITask iTask)
		{
			this.iTask = iTask;
		}

		public int Add(Trigger trigger)
		{
			iTask.CreateTrigger(out ushort index, out ITaskTrigger iTrigger);
			try
			{
				var data = trigger.taskTrigger;
				iTrigger.SetTrigger(ref data);
			}
			finally
			{
				Marshal.ReleaseComObject(iTrigger);
			}
			return index;
		}
	}

	/// <summary>A trigger starting from today.</summary>
	public abstract class Trigger
	{
		internal TaskTrigger taskTrigger;

		internal Trigger(TaskTriggerType type)
		{
			var today = DateTime.Today;
			taskTrigger.TriggerSize = (ushort)Marshal.SizeOf(typeof(TaskTrigger));
			taskTrigger.BeginYear = (ushort)today.Year;
			taskTrigger.BeginMonth = (ushort)today.Month;
			taskTrigger.BeginDay = (ushort)today.Day;
			taskTrigger.Type = type;
		}
	}

	/// <summary>Every daysInterval days at hour:minutes.</summary>
	public class DailyTrigger : Trigger
	{
		public DailyTrigger(short hour, short minutes, short daysInterval = 1)
			: base(TaskTriggerType.TIME_TRIGGER_DAILY)
		{
			taskTrigger.StartHour = (ushort)hour;
			taskTrigger.StartMinute = (ushort)minutes;
			taskTrigger.Data.daily.DaysInterval = (ushort)daysInterval;
		}
	}

	/// <summary>Each time the system starts.</summary>
	public class OnSystemStartTrigger : Trigger
	{
		public OnSystemStartTrigger()
			: base(TaskTriggerType.EVENT_TRIGGER_AT_SYSTEMSTART)
		{
		}
	}
}
