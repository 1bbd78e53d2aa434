/*
 * Holds the command-line tokens that select each activation action, which Program compares against
 * its first argument.
 */
namespace Zalleren.Net2.Activation
{
    public static class Guids
    {
        public static string LiteLicence;
        public static string ProLicence;
        public static string UpgradedProfessional;
        public static string UpgradedStandard;
        public static string RunActivationWizard;

        /// <summary>
        /// The static constructor assigns all five values before any member is first accessed.
        /// </summary>
        static Guids()
        {
            LiteLicence = "BF2CCA26-EF3E-46b6-975B-930436FB2652";
            ProLicence = "B2553D9A-2147-46eb-87BB-29F09ED7CD83";
            UpgradedProfessional = "12205018-6252-45fa-8E92-9BDF06E1AA1E";
            UpgradedStandard = "cb033ce7-12d4-4181-9d33-bff421f86654";
            RunActivationWizard = "01387C1C-6F35-4DD3-8C26-ACDD42E4477E";
        }
    }
}
