/*
 * Starts or stops the Windows service named NginxService based on a registry presence value,
 * falling back to a licence file search when that value is absent. RunNginxServer starts the
 * service when the value converts to 1. It also starts it when the value is missing but
 * LicenceFilePresent finds a licence file. In every other case it stops the service. All failures,
 * including those rethrown by LicenceFilePresent, end in the outer catch and are only logged, so
 * callers never see an exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using Zalleren.Net2.Utils;
using log4net;
using Microsoft.Win32;

namespace Zalleren.Net2.CommsServerUtils
{
    public static class NginxServiceController
    {
        public static void RunNginxServer()
        {
            _logger.Info("Attempting to start NGINX");
            try
            {
                // Status is queried from the service control manager when read, so a missing
                // service throws InvalidOperationException there and lands in the outer catch.
                ServiceController NginxServiceController = new ServiceController("NginxService");

                // OpenSubKey returns null for a missing key, causing a NullReferenceException
                // caught below; GetValue returns null for a missing value, which selects the
                // licence-file branch.
                object IPSPresence = Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey("IpsrRegistryKey")).GetValue("IpsrPresence");
                _logger.Info("IPSR presence value: " + IPSPresence);

                // Convert.ToInt32 turns null into 0, so a missing value falls through to the next
                // test; a non-numeric string throws FormatException and leaves the service
                // untouched.
                if (Convert.ToInt32(IPSPresence) == 1)
                {
                    if (NginxServiceController.Status != ServiceControllerStatus.Running)
                    {
                        NginxServiceController.Start();
                    }
                    _logger.Info("Nginx started");
                }
                else if (IPSPresence == null)
                {
                    _logger.Info("IPSR presence value not found, checking for a licence file");
                    if (!LicenceFilePresent())
                    {
                        _logger.Info("IPSR not detected, so no need to run the Nginx service");
                        try
                        {
                            if (NginxServiceController.Status == ServiceControllerStatus.Running)
                            {
                                NginxServiceController.Stop();
                            }
                            _logger.Info("Stopped Nginx server");
                        }
                        catch (Exception e)
                        {
                            _logger.Error("Was unable to stop the Nginx service");
                            _logger.Error(e.Message);
                        }
                    }
                    else
                    {
                        _logger.Info("Licence file found");
                        if (NginxServiceController.Status != ServiceControllerStatus.Running)
                        {
                            NginxServiceController.Start();
                        }
                        _logger.Info("Nginx started");
                    }
                }
                else
                {
                    // Reached for any present value other than 1, such as 0 or 2.
                    _logger.Info("IPSR detected, so no need to run the Nginx service");
                    try
                    {
                        if (NginxServiceController.Status == ServiceControllerStatus.Running)
                        {
                            NginxServiceController.Stop();
                        }

                        _logger.Info("Stopped Nginx server");
                    }
                    catch (Exception e)
                    {
                        _logger.Error("Was unable to stop the Nginx service");
                        _logger.Error(e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("Could not run the Nginx service");
                _logger.Error(e.Message);
            }
        }

        private static bool LicenceFilePresent()
        {
            try
            {
                string advlicensedir = Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey("NVAppData")).GetValue("AdvLicenseDir").ToString();
                // Plain concatenation, so a directory of C:\Data\ yields C:\Data\licences\.
                string advanced_license_location = advlicensedir + @"licences\";
                // Only the folder itself is searched, not subfolders, and a single match is
                // enough.
                string[] files = Directory.GetFiles(advanced_license_location, "*.net2adv");
                if (files.Length != 0) return true;
            }
            catch (Exception e)
            {
                _logger.Error("Checking for the presence of an IPSR could not be completed, please check the logs", e);
                // Rethrown so RunNginxServer neither starts nor stops the service when the check
                // fails.
                throw;
            }

            return false;
        }

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
