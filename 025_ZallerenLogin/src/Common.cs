/*
 * Accepts a rights value for a named application only when it lies in an inclusive range, which
 * starts at 5 and has a different upper limit for some applications.
 */
using Zalleren.Login.Utilities;
using System;

namespace Zalleren.Login
{
    public static class Common
    {
        #region Public Methods

        public static bool CheckUserRightsForApplication(int rights)
        {
            return CheckUserRightsForApplication(string.Empty, rights);
        }

        public static bool CheckUserRightsForApplication(string appName, int rights)
        {
            bool valid;
            // A null appName throws here.
            switch (appName.ToUpperInvariant())
            {
                case Constants.Applications.NET2:
                    // Inclusive range 5 to 77: for example, 77 gives true and 78 gives false.
                    valid = rights < 5 ? false : rights > 77 ? false : true;
                    break;
                case Constants.Applications.ACS:
                    // Upper bound 78, so 78 passes here.
                    valid = rights < 5 ? false : rights > 78 ? false : true;
                    break;
                case Constants.Applications.NET_2_SELF_SERVICE_KIOSK:
                    // Upper bound 79.
                    valid = rights < 5 ? false : rights > 79 ? false : true;
                    break;
                default:
                    // Unmatched names use the same 5 to 77 range.
                    valid = rights < 5 ? false : rights > 77 ? false : true;
                    break;
            }

            return valid;
        }

        #endregion Public Methods
    }
}
