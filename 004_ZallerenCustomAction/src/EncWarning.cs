using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Zalleren.Net2.Utils;
using Zalleren.CustomAction.CustomForms;
using System;
using System.Windows.Forms;

namespace Zalleren.CustomAction
{
    public class EncWarning
    {
        /// <summary>
        /// Warn user about encryption on sensitive data when upgrading from an earlier version.
        /// </summary>
        [CustomAction]
        public static ActionResult ShowEncWarningDialog(Session session)
        {
            // Check if Symmetric key exists (Only for upgrades)
            // 6.07.14023.5015, laid out as the registry's "0.00.00000.0000".
            var SymmetricKeyFirstCreatedVersion = new Version(6, 7, 14023, 5015);
            try
            {
                // Get current language selected.
                var translations = LanguageHelper.GetCurrentLanguageTranslations(session["INSTALLLOCATION"]);

                EncryptionInstallWarning enc = new EncryptionInstallWarning(session, translations);
                var installedVersion = GetInstalledVersion();
                // Zero means no readable installed version, i.e. a fresh install, so no warning
                // appears.
                if (installedVersion <= SymmetricKeyFirstCreatedVersion && installedVersion != new Version(0, 0, 0, 0))
                {
                    switch (enc.ShowDialog())
                    {
                        case DialogResult.OK:
                            return ActionResult.Success;

                        case DialogResult.Cancel:
                            return ActionResult.UserExit;                        

                        // Abort and any unexpected result both fail the install; Cancel is
                        // reported as a user exit.
                        case  DialogResult.Abort:
                            return ActionResult.Failure;

                        default:
                            return ActionResult.Failure;

                    }
                }
                else
                {
                    return ActionResult.Success;
                }
            }
            catch (Exception Ex)
            {
                session.Log(Ex.Message);
                return ActionResult.Failure;
            }
        }

        private static Version GetInstalledVersion()
        {
            // Get build number eg: "6.01.0392.0000"
            var serverBuildRegKeyPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Zalleren Access\Access Control";
            var serverBuildRegKeyName = "Version";
            var serverBuildDetails = (string)Registry.GetValue(serverBuildRegKeyPath, serverBuildRegKeyName, "0.00.00000.0000");
            // Registry.GetValue returns null when the key itself is missing, unlike a missing
            // value, which gives the default.
            if (serverBuildDetails == null) serverBuildDetails = "0.00.00000.0000";

            // Each part compares as a number, so a shorter build part is no smaller version.
            Version BuildNumber;
            // An unparsable string gives 0.0.0.0, which is treated as not installed.
            if (!Version.TryParse(serverBuildDetails, out BuildNumber)) BuildNumber = new Version(0, 0, 0, 0);

            return BuildNumber;
        }
    }
}
