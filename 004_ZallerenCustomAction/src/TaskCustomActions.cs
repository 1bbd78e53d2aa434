/*
 * Creates and removes Windows scheduled tasks in two steps. ScheduledTasksInstall and
 * ScheduledTasksUninstall run the shared ScheduledTasks pass, which reads the ScheduledTasks table
 * and keeps rows whose component is changing in the requested direction. It packs each kept row
 * into a CustomActionData string keyed by component and hands that bundle to the ScheduledTasks
 * and ScheduledTasksRollback actions. ExecScheduledTasks reads such a bundle and deletes or
 * creates each task through the scheduler, inverting install and uninstall when running in
 * rollback mode.
 */
using System;

using System.Diagnostics;
using System.IO;

using Microsoft.Deployment.WindowsInstaller;

using Zalleren.CustomAction.TaskScheduler;

namespace Zalleren.CustomAction {
	/// <summary>
	/// Schedule tasks.
	/// </summary>
	public static class TaskCustomActions {

		/// <summary>
		/// Schedule tasks on installation.
		/// </summary>
		/// <param name="session">Current installation.</param>
		[CustomAction]
		public static ActionResult ScheduledTasksInstall(Session session) {
			if (session == null) {
				throw new System.ArgumentNullException ("session", "Invalid session parameter");
			}
			session.Log ("ScheduledTasksInstall:  Begin");

			// Passing true keeps components that are being installed or reinstalled.
			return TaskCustomActions.ScheduledTasks (session, true);
		}

		/// <summary>
		/// Schedule tasks on uninstallation.
		/// </summary>
		/// <param name="session">Current installation.</param>
		[CustomAction]
		public static ActionResult ScheduledTasksUninstall(Session session) {
			if (session == null) {
				throw new System.ArgumentNullException ("session", "Invalid session parameter");
			}
			session.Log ("ScheduledTasksUninstall:  Begin");

			// Passing false keeps only components that are being uninstalled.
			return TaskCustomActions.ScheduledTasks (session, false);
		}

		/// <summary>
		/// Perform schedule tasks.
		/// </summary>
		/// <param name="session">Current installation.</param>
		[CustomAction]
		public static ActionResult ExecScheduledTasks(Session session) {
			if (session == null) {
				throw new System.ArgumentNullException ("session", "Invalid session parameter");
			}
			// The scheduler is created before the try, so the finally block disposes it on every
			// exit, including the Failure return.
			ScheduledTasks scheduler = new ScheduledTasks ();

			try {
				session.Log ("ExecScheduledTasks:  Begin");

				// Each value is the serialized property string built for one component by
				// ScheduledTasks; the component-name keys are not read here.
				foreach (string data in session.CustomActionData.Values) {
					// Parse comma-separated key-value pairs into a record
					CustomActionData properties = new CustomActionData (data);

					string key = properties ["TaskName"];
					ComponentToDo todo = properties.GetObject<ComponentToDo> ("ToDo");

					// Under rollback, Install and Uninstall trade places, while Reinstall stays as
					// it is and again deletes and then recreates the task.
					if (session.GetMode (InstallRunMode.Rollback)) {
						session.Log ("ExecScheduledTasks:  Rolling back, swap INSTALL and UNINSTALL");
						if (ComponentToDo.Install == todo) {
							todo = ComponentToDo.Uninstall;
						} else if (ComponentToDo.Uninstall == todo) {
							todo = ComponentToDo.Install;
						}
					}

					// Reinstall enters both this branch and the next, so the task is removed
					// before it is created anew.
					if (ComponentToDo.Uninstall == todo || ComponentToDo.Reinstall == todo) {
						try {
							session.Log ("ExecScheduledTasks:  Deleting task {0}", key);
							scheduler.DeleteTask ((key));
						} catch (System.ArgumentException) {
							session.Log ("ExecScheduledTasks:  Task name not found");
						}
					}

					if (ComponentToDo.Install == todo || ComponentToDo.Reinstall == todo) {
						// An empty File means no task should exist: any task of that name is
						// deleted and this entry ends here.
						if (string.IsNullOrEmpty (properties ["File"])) {
							if (scheduler.DeleteTask ((key))) {
								session.Log ("ExecScheduledTasks: Deleted task {0}", key);
							}
							continue;
						}

						Task schedTask;
						try {
							session.Log ("ExecScheduledTasks:  Creating task {0}", key);
							schedTask = scheduler.CreateTask (key);
						} catch (System.ArgumentException) {
							session.Log ("ExecScheduledTasks:  Task name already exists, recreating");
							scheduler.DeleteTask (key);
							schedTask = scheduler.CreateTask (key);
						}

						schedTask.ApplicationName = properties ["File"];
						// The working directory is the folder of the executable, e.g. a\b\run.exe
						// gives a\b.
						schedTask.WorkingDirectory = Path.GetDirectoryName (schedTask.ApplicationName);
						schedTask.Parameters = properties ["Arguments"];
						schedTask.Comment = properties ["Comment"];
						schedTask.SetAccountInformation ("", null);
						schedTask.Priority = ProcessPriorityClass.Normal;

						// SCHEDULE INFO
						string startTime = properties ["StartTime"];
						if (!string.IsNullOrEmpty (startTime)) {
							// Every day at x:xx, by default
							DateTime parsed = DateTime.Parse (startTime, System.Globalization.CultureInfo.InvariantCulture);
							// StartTime is parsed with the invariant culture and only its hour and
							// minute are kept. So "14:30" gives a daily trigger at 14:30 with any
							// seconds dropped, and an unparseable value throws and fails the
							// action.
							schedTask.Triggers.Add (new DailyTrigger ((short)parsed.Hour, (short)parsed.Minute));
						}

						// Any nonzero RunAtStartup adds a startup trigger, which can sit alongside
						// the daily one.
						int runAtStartup = properties.GetObject<int> ("RunAtStartup");
						if (0 != runAtStartup) {
							// At startup
							schedTask.Triggers.Add (new OnSystemStartTrigger ());
						}

						// SAVE
						schedTask.Save ();
						// Save comes before Close, so the settings are stored before the task
						// object is closed.
						schedTask.Close ();
					}
				}
			} catch (Exception e) {
				session.Log ("ExecScheduledTasks:  CustomActionException {0}", e.ToString ());

				return ActionResult.Failure;
			}

			finally {
				if (scheduler != null) {
					scheduler.Dispose ();
				}
			}
			return ActionResult.Success;
		}

		/// <summary>
		/// Schedule tasks to be installed or uninstalled.
		/// </summary>
		/// <param name="session">Current installation.</param>
		/// <param name="install">True if installing, false if uninstalling.</param>
		[CustomAction]
		private static ActionResult ScheduledTasks(Session session, bool install) {
			// Gathers everything ExecScheduledTasks needs, since that method reads only the
			// CustomActionData it is given and no table.
			try {
				// Handling Component_, TaskName, File, Arguments, Comment, StartTime, RunAtStartup
				using (View dbView = session.Database.OpenView ("SELECT `Component_`, `TaskName`, `File`, `Arguments`, `Comment`, `StartTime`, `RunAtStartup` FROM `ScheduledTasks`")) {
					CustomActionData data = new CustomActionData ();
					dbView.Execute ();
					foreach (Record record in dbView) {
						using (record) {
							// Get the component key for the job
							string key = record ["Component_"] as string;
							session.Log ("ScheduledTasks:  Component: {0}", key);

							// The filter keeps Install and Reinstall on the install pass and only
							// Uninstall on the uninstall pass. Unknown is skipped in every case,
							// e.g. for a component missing from the session.
							ComponentToDo todo = Wrapper.GetComponentToDo (session, key);
							if (ComponentToDo.Unknown == todo) {
								session.Log ("ScheduledTasks:  Unknown action");
								continue;
							} else if (install && ComponentToDo.Uninstall == todo) {
								session.Log ("ScheduledTasks:  Skipping action uninstall");
								continue;
							} else if (!install && ComponentToDo.Uninstall != todo) {
								session.Log ("ScheduledTasks:  Skipping action not uninstall");
								continue;
							}	

							CustomActionData properties = new CustomActionData ();
							// session.Format expands property references in each column's text, so
							// the stored values are already resolved.
							properties ["TaskName"] = session.Format (record ["TaskName"] as string);
							properties ["File"] = session.Format (record ["File"] as string);
							properties ["Arguments"] = session.Format (record ["Arguments"] as string);
							properties ["Comment"] = session.Format (record ["Comment"] as string);
							properties ["StartTime"] = session.Format (record ["StartTime"] as string);

							properties.AddObject<int> ("RunAtStartup", record.GetInteger ("RunAtStartup"));

							// Command to execute depends on the current state - everything else is in the data 
							properties.AddObject<ComponentToDo> ("ToDo", todo);

							// Entries are keyed by component, so two rows for one component leave
							// only the later one.
							data [key] = properties.ToString ();
						}
					}

					// We only wish to run the task if changes are actually made, similar how files work
					if (data.Count != 0) {
						// the data variable contains all the Components that actually are to be executed
						session.DoAction ("ScheduledTasks", data);
						// Both actions get the same bundle; when no component qualified, neither
						// is scheduled.
						session.DoAction ("ScheduledTasksRollback", data);
					}
				}
			} catch (Exception e) {
				session.Log ("ScheduledTasks:  CustomActionException {0}", e.ToString ());

				return ActionResult.Failure;
			}
			return ActionResult.Success;
		}
	}
}
