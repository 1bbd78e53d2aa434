/*
 * Runs one licensing step, chosen by the first command-line argument. Each recognised token either
 * writes product key, exempt-region and application licence state through Licencing, or launches
 * the activation wizard. Main returns 0 on success, 1 with no arguments, 2 when the upgrade token
 * lacks its CD key, 3 for an unknown token and 4 when a step throws, logging each case.
 */
using System;
using System.Reflection;
using Zalleren.Net2.Utils;
using static Zalleren.Net2.Utils.Licencing;
using log4net;
using Zalleren.Net2.Activation;

namespace Zalleren.Net2.Activation
{
    public static class Program
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [STAThread]
        public static int Main(string[] args)
        {
            int intReturn;

            logger.Info("");
            logger.Info("Net2.Activator called with the following arguments:");

            // This runs before args[0] is indexed and outside the try block, so an empty argument
            // list yields 1 rather than 4.
            if (args.Length == 0)
            {
                logger.Error("No arguments were specified. Please see the command line help.");
                intReturn = 1;
                return intReturn;
            }

            try
            {
                // With ignoreCase true, Compare returns 0 for a case-insensitive match, so the
                // lower-case UpgradedStandard token and the upper-case others accept input in
                // either case.
                if (string.Compare(Guids.LiteLicence, args[0], true) == 0)
                {
                    logger.Info("Licensing as Net2 Lite");

                    // Empties the saved key and clears the professional app licences before the
                    // Lite set is created.
                    Licencing.SaveProductKey(string.Empty);
                    Licencing.ClearApplicationLicences<LicencedAppsPro>();
                    // Saving the region comes before IsExemptRegion, which picks between the
                    // exempt and standard Lite licence sets.
                    Licencing.SaveExemptRegion();

                    if (Licencing.IsExemptRegion())
                        Licencing.CreateApplicationLicences<LicencedAppsLiteExempt>();
                    else
                        Licencing.CreateApplicationLicences<LicencedAppsLite>();

                    intReturn = 0;
                    return intReturn;
                }

                if (string.Compare(Guids.ProLicence, args[0], true) == 0)
                {
                    logger.Info("Licensing as Net2 Professional/Standard with Product Key");

                    Licencing.SaveExemptRegion();

                    if (Licencing.IsExemptRegion())
                        Licencing.CreateApplicationLicences<LicencedAppsLiteExempt>();
                    else
                        Licencing.CreateApplicationLicences<LicencedAppsLite>();

                    // The Net2-only licences are cleared only when no key is stored; an existing
                    // key leaves them untouched.
                    if (String.IsNullOrEmpty(Licencing.GetProductKey()))
                        Licencing.ClearApplicationLicences<LicencedAppsNet2Only>();
                    // No product key licensed applications

                    intReturn = 0;
                    return intReturn;
                }

                if (string.Compare(Guids.UpgradedProfessional, args[0], true) == 0)
                {
                    logger.Info("Licensing as Net2 Professional/Standard rather than LITE");

                    // Exactly two arguments are required, with the legacy CD key in args[1]; any
                    // other count returns 2 before anything is saved.
                    if (2 != args.Length)
                    {
                        logger.Error("No arguments were specified. Please see the command line help.");

                        intReturn = 2;
                        return intReturn;
                    }

                    Licencing.SaveExemptRegion();
                    Licencing.SaveProductKey("PRODUCT-KEY-PLACE-HOLDER-NET2P1");
                    Licencing.SaveLegacyCdKey(args[1]);
                    Licencing.CreateApplicationLicences<LicencedAppsLiteExempt>();

                    intReturn = 0;
                    return intReturn;
                }

                if (string.Compare(Guids.UpgradedStandard, args[0], true) == 0)
                {
                    logger.Info("Licensing as Net2 Professional/Standard onwards");

                    Licencing.SaveExemptRegion();
                    // Unlike the Professional upgrade, no key is saved here.
                    Licencing.CreateApplicationLicences<LicencedAppsLiteExempt>();

                    intReturn = 0;
                    return intReturn;
                }

                if (string.Compare(Guids.RunActivationWizard, args[0], true) == 0)
                {
                    // Initialise must precede RunActivationWizard; the wizard's outcome is not
                    // checked, so this path returns 0.
                    Net2Activator net2Activator = new Net2Activator();

                    net2Activator.Initialise();
                    net2Activator.RunActivationWizard();

                    intReturn = 0;
                    return intReturn;
                }

                logger.ErrorFormat("Unknown parameter passed in to Net2.Activator: {0}", args[0]);
                intReturn = 3;
            }
            catch (Exception exception)
            {
                // This catch does not undo writes already made by the failing branch.
                logger.Error(exception);
                intReturn = 4;
            }

            return intReturn;
        }
    }
}
