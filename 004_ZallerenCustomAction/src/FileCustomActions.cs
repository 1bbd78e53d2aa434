/*
 * Installer custom actions that apply text replacements to files listed in the SearchAndReplace
 * table. SearchAndReplace reads the table and skips rows whose component action is Unknown or
 * Uninstall. It expands property references in the file, search and replace columns, and packs
 * each row as a nested CustomActionData string keyed by the row Id. It then schedules
 * ExecSearchAndReplace with that data, which unpacks each entry and rewrites the file in place.
 */
using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;

namespace Zalleren.CustomAction
{
    public static class FileCustomActions
    {
        /// <summary>
        /// Creates and populates a custom action data record to be passed in to a custom rollback action.
        /// </summary>
        /// <param name="session">The Windows Installer session.</param>
        /// <returns>Errors indicating problems or success.</returns>
        /// <remarks>
        /// Needs to be called in the script <b>before</b> mapping ExecSearchAndReplace to a Custom Action, as Rollback will(potentially) run the first time against the file(s)
        /// </remarks>
        [CustomAction]
        public static ActionResult SearchAndReplace(Session session)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session", "Invalid session parameter");
            }

            session.Log("SearchAndReplace:  Begin");

            try
            {
                using (var view = session.Database.OpenView("SELECT `Id`, `Component_`, `File`, `Search`, `Replace` FROM `SearchAndReplace`"))
                {
                    var customActionData = new CustomActionData();
                    view.Execute();

                    foreach (var record in view)
                    {
                        using (record)
                        {
                            string id = record["Id"] as string;

                            string componentName = record["Component_"] as string;
                            session.Log("SearchAndReplace:  Component: {0}", componentName);
                            // Rows for components whose action is Unknown or Uninstall are left
                            // out, so their files are not edited.
                            var action = Wrapper.GetComponentToDo(session, componentName);

                            if (ComponentToDo.Unknown == action)
                            {
                                session.Log("SearchAndReplace:  Unknown action");
                                continue;
                            }
                            else if (ComponentToDo.Uninstall == action)
                            {
                                session.Log("SearchAndReplace:  Skipping action uninstall");
                                continue;
                            }

                            var actionData = new CustomActionData();

                            // session.Format expands bracketed property references into their
                            // current values here, because the scheduled action receives only this
                            // data and cannot read properties.
                            actionData["File"] = session.Format(record["File"] as string);
                            actionData["Search"] = session.Format(record["Search"] as string);
                            actionData["Replace"] = session.Format(record["Replace"] as string);

                            // Each row becomes one serialized string stored under its Id; a later
                            // row with the same Id overwrites the earlier one.
                            customActionData[id] = actionData.ToString();
                        }
                    }

                    // ExecSearchAndReplace is only scheduled when at least one row passed the
                    // filter.
                    if (0 != customActionData.Count)
                    {
                        session.DoAction("ExecSearchAndReplace", customActionData);
                    }
                } 
            }
            catch (Exception ex)
            {
                session.Log("SearchAndReplace:  CustomActionException {0}", ex.ToString());
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult ExecSearchAndReplace(Session session)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session", "Invalid session parameter");
            }

            try
            {
                session.Log("ExecSearchAndReplace:  Begin");
                
                foreach (var serializedData in session.CustomActionData.Values)
                {
                    // Each value is one row's serialized data, parsed back into its File, Search
                    // and Replace keys.
                    var actionData = new CustomActionData(serializedData);

                    var file = actionData["File"];
                    var search = actionData["Search"];
                    var replacement = actionData["Replace"];
                    
                    // The whole file is read into memory, and every ordinal, case-sensitive match
                    // is replaced. An empty search string makes Replace throw, which ends the loop
                    // and fails the action, and files rewritten earlier in the loop stay changed.
                    var content = File.ReadAllText(file);
                    content = content.Replace(search, replacement);
                    File.WriteAllText(file, content);
                }

                session.Log("ExecSearchAndReplace:  End");
            }
            catch (Exception ex)
            {
                session.Log("ExecSearchAndReplace:  CustomActionException {0}", ex.ToString());
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }
    }
}
