/*
 * Windows Installer custom actions that copy the NET2 SQL Server instance's TCP port, install path
 * and default data folder from the local machine registry into installer properties. They also
 * judge whether the folder named by DATABASEDIR can hold data, and cut a folder's access list down
 * to three accounts. The registry readers share GetNet2InstanceKey, which names the instance
 * subkey, and AddDirectorySeparator, which normalises folder paths. Each public action logs and
 * returns Failure on an exception, and Success otherwise. A missing key or an unusable folder is
 * therefore reported through a property value, not the return code.
 */
using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Zalleren.CustomAction
{
    public static class CustomActions
    {
        /// <summary>
        /// Read the NET2 SQL TCP port from the registry
        /// </summary>
        /// <param name="session">The Windows Installer session.</param>
        /// <returns><c>ActionResult.Success</c>, or <c>ActionResult.Failure</c> on error.</returns>
        [CustomAction]
        public static ActionResult ReadSqlTcpPort(Session session)
        {
            try
            {
                session.Log("ReadSqlTcpPort:  Begin");

                // Unlike the other readers, this path names NET2 directly instead of resolving the
                // instance key through GetNet2InstanceKey.
                using (var sqlTcpKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\NET2\MSSQLServer\SuperSocketNetLib\Tcp"))
                {
                    if (null != sqlTcpKey)
                    {
                        // A missing TcpPort value yields the empty-string default, so a key
                        // without the value gives an empty SqlTcpPort, the same as a missing key.
                        string sqlTcpPort = sqlTcpKey.GetValue("TcpPort", string.Empty).ToString();
                        session.Log("ReadSqlTcpPort:  SqlTcpPort '{0}'", sqlTcpPort);
                        session["SqlTcpPort"] = sqlTcpPort;
                    }
                    else
                    {
                        session.Log("ReadSqlTcpPort:  Registry key not found");
                        session["SqlTcpPort"] = string.Empty;
                    }
                }                
            }
            catch (Exception ex)
            {
                session.Log("ReadSqlTcpPort:  CustomActionException {0}", ex.ToString());
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Read the SQLPath value for NET2 SQL
        /// </summary>
        /// <param name="session">The Windows Installer session.</param>
        /// <returns><c>ActionResult.Success</c>, or <c>ActionResult.Failure</c> on error.</returns>
        [CustomAction]
        public static ActionResult ReadNet2SqlPath(Session session)
        {
            try
            {
                //Default value
                session.Log("ReadNet2SqlPath:  Begin");
                // Cleared first so that, when the key or value is missing, the property ends up
                // empty rather than keeping whatever it held before.
                session["Net2SqlPath"] = string.Empty;

                // The instance name from GetNet2InstanceKey is spliced between the SQL Server root
                // and Setup; for an instance value such as MSSQL.1 the key opened is
                // SOFTWARE\Microsoft\Microsoft SQL Server\MSSQL.1\Setup.
                using (var sqlKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\" + GetNet2InstanceKey() + @"\Setup"))
                {
                    if (null != sqlKey)
                    {
                        // A present key without SQLPath gives an empty string, which
                        // AddDirectorySeparator returns unchanged, so the property stays empty.
                        session["Net2SqlPath"] = AddDirectorySeparator(sqlKey.GetValue("SQLPath", string.Empty).ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                session.Log("ReadNet2SqlPath:  CustomActionException {0}", ex.ToString());
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Read the DefaultData value for NET2 SQL
        /// </summary>
        /// <param name="session">The Windows Installer session.</param>
        /// <returns><c>ActionResult.Success</c>, or <c>ActionResult.Failure</c> on error.</returns>
        [CustomAction]
        public static ActionResult ReadNet2DataPath(Session session)
        {
            try
            {
                //Default value
                session.Log("ReadNet2DataPath:  Begin");
                // Cleared first, as in ReadNet2DataPath's sibling readers, so every path below
                // that does not find a usable folder leaves the property empty.
                session["Net2DataPath"] = string.Empty;

                using (var sqlKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\" + GetNet2InstanceKey() + @"\MSSQLServer"))
                {
                    if (null != sqlKey)
                    {
                        var dataPath = sqlKey.GetValue("DefaultData", string.Empty).ToString();
                        if (!string.IsNullOrEmpty(dataPath))
                        {
                            // The folder is only published when it exists on this machine; an
                            // exception from the existence check is swallowed, so the property
                            // stays empty and the action still succeeds.
                            try
                            {
                                if (Directory.Exists(dataPath))
                                {
                                    session["Net2DataPath"] = AddDirectorySeparator(dataPath);
                                }
                            }
                            catch
                            {
                                //Ignore
                            }
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                session.Log("ReadNet2DataPath:  CustomActionException {0}", ex.ToString());
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Determine if the Data Path is valid
        /// A valid data folder is a local folder on a fixed drive and not compressed or in a compressed folder.
        /// </summary>
        /// <param name="session">The Windows Installer session.</param>
        /// <returns><c>ActionResult.Success</c>, or <c>ActionResult.Failure</c> on error.</returns>
        [CustomAction]
        public static ActionResult IsValidDataPath(Session session)
        {
            try
            {
                session.Log("IsValidDataPath:  Begin");

                // DataPathValid is set to "0" or "1" on every branch below, and the action returns
                // Success either way; only an exception gives Failure.
                var dataPath = session["DATABASEDIR"];
                if (string.IsNullOrEmpty(dataPath))
                {
                    session.Log("IsValidDataPath:  Folder not specified");
                    session["DataPathValid"] = "0";
                }
                else
                {
                    // Check folder location
                    // Folder must be on a fixed drive
                    var directoryInfo = new DirectoryInfo(dataPath);
                    // DirectoryInfo does not require the folder to exist, so the root of a path
                    // such as E:\Data\New is checked on its own first; a drive letter with no
                    // drive behind it stops here.
                    if (!directoryInfo.Root.Exists)
                    {
                        session.Log("IsValidDataPath:  Root doesn't exist");
                        session["DataPathValid"] = "0";
                    }
                    else
                    {
                        // Any drive type other than DriveType.Fixed, such as network or removable,
                        // marks the path invalid.
                        var driveInfo = new DriveInfo(directoryInfo.Root.FullName);
                        if (DriveType.Fixed != driveInfo.DriveType)
                        {
                            session.Log("IsValidDataPath:  Invalid drive type {0}", driveInfo.DriveType.ToString());
                            session["DataPathValid"] = "0";
                        }
                        else
                        {
                            // Walk up tree to the nearest existing folder
                            while (!directoryInfo.Exists)
                            {
                                // The chosen folder may not be created yet, so attributes come
                                // from the closest existing ancestor. For D:\Data\New where only
                                // D:\Data exists, one step up ends the loop at D:\Data; if nothing
                                // below the root exists, the loop stops at D:\ and the root's
                                // attributes decide.
                                directoryInfo = directoryInfo.Parent;
                                // Stopping once the parent equals the root keeps the walk from
                                // going above the top of the tree.
                                if (string.Compare(directoryInfo.Root.FullName, directoryInfo.FullName, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    break;
                                }
                            }

                            // Check for compressed folder
                            if (System.IO.FileAttributes.Compressed == (System.IO.FileAttributes.Compressed & directoryInfo.Attributes))
                            {
                                // Reached when the Compressed bit is set on the folder or its
                                // nearest existing ancestor; other attribute bits do not affect
                                // the mask test.
                                session.Log("IsValidDataPath:  Folder is compressed");
                                session["DataPathValid"] = "0";
                            }
                            else
                            {
                                // Folder is now valid
                                session["DataPathValid"] = "1";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                session.Log("IsValidDataPath:  CustomActionException {0}", ex.ToString());
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Returns the NET2 entry under Instance Names\SQL, or an empty string when the key or
        /// value is absent; callers then splice the empty string into their path, giving
        /// ...Microsoft SQL Server\\Setup.
        /// </summary>
        private static string GetNet2InstanceKey()
        {
            using (var sqlKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
            {
                if (null != sqlKey)
                {
                    return sqlKey.GetValue("NET2", string.Empty).ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Trims the path and appends the platform separator when absent, so " C:\SQL\Data "
        /// becomes "C:\SQL\Data\" while "C:\SQL\" is kept as it is; an empty string comes back
        /// empty.
        /// </summary>
        private static string AddDirectorySeparator(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // Trim before use
                path = path.Trim();

                // Check if it ends with a '\'
                if (!path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    path = path + Path.DirectorySeparatorChar;
                }
            }

            // Trim before return
            return path.Trim();
        }

        /// <summary>
        /// Custom action that sets specific permissions on the data folder
        /// Removes all inherited permissions and adds only necessary ones.
        /// </summary>
        [CustomAction]
        public static ActionResult SetDataFolderPermissions(Session session)
        {
            try
            {
                session.Log("SetDataFolderPermissions: Begin");

                // Installer properties can't be read in a deferred action, so the folder arrives
                // as the whole CustomActionData string, which the scheduling side must set to the
                // bare path.
                var folderPath = session.CustomActionData.ToString();
                session.Log("DATAFOLDER VALUE: {0}", folderPath);

                if (string.IsNullOrEmpty(folderPath))
                {
                    session.Log("SetDataFolderPermissions: CustomActionData is empty");
                    // Unlike the registry readers, an empty input here is treated as an error and
                    // returns Failure.
                    return ActionResult.Failure;
                }

                session.Log("SetDataFolderPermissions: Setting permissions for folder '{0}'", folderPath);

                // Ensure folder exists
                if (!Directory.Exists(folderPath))
                {
                    session.Log("SetDataFolderPermissions: Folder does not exist, creating it");
                    // CreateDirectory also creates any missing parent folders; the new folder
                    // starts with inherited permissions that the next step replaces.
                    Directory.CreateDirectory(folderPath);
                }

                // Apply permissions
                SetSecureFolderPermissions(folderPath, session);

                session.Log("SetDataFolderPermissions: Permissions updated successfully");
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                // CustomActionData is read again because the try block's local is out of scope
                // here.
                var folderPath = session.CustomActionData != null ? session.CustomActionData.ToString() : "<unknown>";
                session.Log("SetDataFolderPermissions: Exception setting permissions on '{0}': {1}", folderPath, ex.ToString());
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Sets secure NTFS permissions on the specified folder.
        /// Removes inherited permissions and sets specific ACLs for SYSTEM, NETWORK SERVICE, and Administrators.
        /// </summary>
        /// <param name="folderPath">The folder path to secure.</param>
        /// <param name="session">The session for logging.</param>
        private static void SetSecureFolderPermissions(string folderPath, Session session)
        {
            try
            {
                session.Log("SetSecureFolderPermissions: Configuring permissions for '{0}'", folderPath);

                var folder = new DirectoryInfo(folderPath);
                // All changes go to this in-memory security descriptor and reach the disk only at
                // SetAccessControl, so a failure before then leaves the folder's permissions as
                // they were.
                var folderSecurity = folder.GetAccessControl();

                //Explicitly disable inheritance and remove all inherited access rules
                session.Log("SetSecureFolderPermissions: Disabling inheritance and removing all existing rules");
                // preserveInheritance false drops inherited entries instead of copying them as
                // explicit ones; this must come before the removal loop, which only sees explicit
                // rules.
                folderSecurity.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);

                session.Log("SetSecureFolderPermissions: Removing all explicit access rules");
                // GetAccessRules(true, false, ...) lists only explicit rules, keyed by SID;
                // RemoveAccessRuleAll removes every rule for that account and allow/deny type, so
                // the descriptor is empty after the loop.
                foreach (FileSystemAccessRule rule in folderSecurity.GetAccessRules(true, false, typeof(SecurityIdentifier)))
                {
                    folderSecurity.RemoveAccessRuleAll(rule);
                }

                // Add explicit permissions for required accounts only
                // SYSTEM - Full Control
                session.Log("SetSecureFolderPermissions: Adding SYSTEM permissions");
                // ContainerInherit and ObjectInherit with no propagation flags make each entry
                // apply to the folder, its subfolders and its files.
                var systemAccessRule = new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow
                );
                // SetAccessRule replaces any existing allow rule for the same account, so running
                // the action again does not stack duplicate entries.
                folderSecurity.SetAccessRule(systemAccessRule);

                // NETWORK SERVICE - Full Control
                session.Log("SetSecureFolderPermissions: Adding NETWORK SERVICE permissions");
                var networkServiceAccessRule = new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null),
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow
                );
                folderSecurity.SetAccessRule(networkServiceAccessRule);

                // Administrators - Full Control
                session.Log("SetSecureFolderPermissions: Adding Administrators permissions");
                var administratorsAccessRule = new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow
                );
                folderSecurity.SetAccessRule(administratorsAccessRule);

                // Apply the modified ACL
                session.Log("SetSecureFolderPermissions: Applying permissions to folder");
                // Written in one call; afterwards only SYSTEM, NETWORK SERVICE and Administrators
                // have access, each with full control.
                folder.SetAccessControl(folderSecurity);

                session.Log("SetSecureFolderPermissions: Permissions set successfully");
            }
            catch (Exception ex)
            {
                session.Log("SetSecureFolderPermissions: Exception {0}", ex.ToString());
                // Rethrown so SetDataFolderPermissions logs the failure again with the folder path
                // and returns Failure.
                throw;
            }
        }
    }
}
