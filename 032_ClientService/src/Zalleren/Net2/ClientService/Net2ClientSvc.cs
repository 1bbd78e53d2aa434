using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using log4net;
using Zalleren.Net2.DesktopReaderInterfaces;
using System.Configuration;
using Zalleren.Net2.Utils;
using System.ServiceProcess;
using System.IO;
using System.Reflection;

namespace Zalleren.Net2.ClientService
{
    public class Net2ClientSvc : ServiceBase
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private Thread _starterWorker;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor
        /// Builds the Net2 Client Service
        /// </summary>
        public Net2ClientSvc()
        {
            InitializeComponent();
            _logger.Info("Constructing Net2 Client Service");
        }

        /// <summary>
        /// ServiceBase method
        /// Called by container to instruct Net2 Client Service to start up
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // Failures are logged before being rethrown, so the cause is recorded even if the
            // service control manager reports only a generic start failure.
            try
            {
                _logger.Info("Start Called");
                // Start a ThreadStarter thread
                _starterWorker = new Thread(new ParameterizedThreadStart(ThreadStarter));
                _starterWorker.Start(args);
                _logger.Info("OnStart Exits");
            }
            catch (Exception exc)
            {
                _logger.Error(exc);
                throw;
            }
        }

        /// <summary>
        /// ServiceBase Method
        /// Called by container to stop Net2 Client Service
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                _logger.Info("Stop Called");

                _logger.Info("Net2 Stop - setting shutdown flag");
                // The flag is set before modules are stopped, so code that polls App.ShuttingDown
                // sees it while OnStop calls run.
                Zalleren.Net2.Utils.App.ShuttingDown = true;
                // Tell modules we are supposed to be stopping
                if (SubServicesManager.ServicesLoaded() > 0)
                {
                    SubServicesManager.StopSubServices();
                }

                _logger.Info("Net2 Stop - sub-services stopped");
                _logger.Info("Net2 Stop Exit");
            }
            catch (Exception exc)
            {
                _logger.Error(exc);
                throw;
            }
        }


        /// <summary>
        /// ServiceBase method
        /// Called by container to instruct the Net2 Client Service to close down
        /// This may be because the windows operating system is itself shutting down
        /// </summary>
        protected override void OnShutdown()
        {
            _logger.Info("Net2 Shutdown Called");

            _logger.Info("Net2 Shutdown - setting shutdown flag");
            // Only the flag is set here. Modules are not told to stop on system shutdown.
            App.ShuttingDown = true;
        }

        /// <summary>
        /// Handles Application domain level application exceptions.
        /// </summary>
        private static void thisAppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _logger.Info("AppDomain_UnhandledException is Called");
            _logger.Error("==UNHANDLED EXCEPTION==");

            // IsTerminating only picks the log level. Both branches go on to the exit below.
            if (e.IsTerminating)
            {
                _logger.Fatal(e.ExceptionObject);
            }
            else
            {
                _logger.Error(e.ExceptionObject);
            }

            _logger.Error("==UNHANDLED EXCEPTION ENDS==");

            _logger.Info("AppDomain_UnhandledException is Called");
            // Exit code 1 ends the process even when IsTerminating is false, so the service never
            // runs on after an unhandled exception.
            Environment.Exit(1);
        }

        /// <summary>
        /// Runs on its own thread so OnStart can return before modules load. It hooks the AppDomain
        /// handler, loads modules and starts them, or stops the service if none loaded.
        /// </summary>
        private void ThreadStarter(object prms)
        {
            try
            {
                // Registered here rather than in the constructor, so the handler is active before
                // any module code runs. Any unhandled exception then ends the process.
                AppDomain.CurrentDomain.UnhandledException += thisAppDomain_UnhandledException;

                // Load and start sub-services
                SubServicesManager.LoadSubServices();

                // Start Modules
                // Tell modules to start
                _logger.InfoFormat("Net2 Start - Starting modules");

                // A count of zero covers both a config with no module keys and one where every
                // module failed to load.
                if (SubServicesManager.ServicesLoaded() > 0)
                {
                    _logger.Info("Net2 Start - starting sub-services");

                    // Interpret the parameters
                    var parms = prms as string[];
                    // When the args array is missing, an empty array is passed instead, so modules
                    // never receive null.
                    if (parms == null)
                    {
                        parms = new string[0];
                        _logger.Warn("Net2 Start - no parameters passed to Net2ClientService");
                    }

                    // Start the modules
                    SubServicesManager.StartSubServices(parms);
                }
                else
                {
                    _logger.Error("Net2 Start - no modules were loaded");
                    // With nothing to host, the service stops itself. OnStop still runs, sees zero
                    // modules and skips StopSubServices.
                    Stop();
                }

                _logger.Info("ThreadStarter Exits");
            }
            catch (Exception exc)
            {
                _logger.Error(exc);
                throw;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.CanShutdown = true;
            this.CanStop = true;
            this.ServiceName = "Net2 Client Service";
            this.AutoLog = true;
        }
    }

    /// <summary>
    /// Holds the loaded modules in one static list. Modules start and stop in the order their keys
    /// appear in appSettings.
    /// </summary>
    public static class SubServicesManager
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly List<ILoadableServer> _loadableServices = new List<ILoadableServer>();

        /// <summary>
        /// Loads sub-service DLLs from app settings.
        /// </summary>
        public static void LoadSubServices()
        {
            _logger.Info("LoadSubServices Called");

            // Find the keys which have declarations for the type name
            var assemblyTypeKeys = ConfigurationManager.AppSettings.AllKeys.Where(stg => stg.StartsWith("Net2SubServiceAssemblyType"))
                .ToArray();
            if (assemblyTypeKeys.Length == 0)
            {
                _logger.Error("No Net2 sub-services found");
                return;
            }

            // Determine the path of the application to build default paths.
            string assyPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            _logger.InfoFormat("Sub-Services installation path:{0}", assyPath);

            // Find out which directory to look for sub-service DLLs in
            string subServicesPath;
            // AllKeys is checked so that a key with an empty value still overrides the default
            // folder, which is the executable's own directory.
            if (ConfigurationManager.AppSettings.AllKeys.Any(stg=>stg == "Net2SubServicesInstallationPath"))
            {
                subServicesPath = ConfigurationManager.AppSettings["Net2SubServicesInstallationPath"];
            }
            else
            {
                subServicesPath = assyPath;
            }

            // A missing folder aborts all loading, so ServicesLoaded then returns zero.
            if (!Directory.Exists(subServicesPath))
            {
                _logger.ErrorFormat("Sub-Services installation path does not exist:{0}", subServicesPath);
                return;
            }

            // Loop through the sub-service dll keys
            for (var i = 0; i < assemblyTypeKeys.Length; i++)
            {
                // Look at the current sub-service dll key
                var assemblyTypeKey = assemblyTypeKeys[i];

                // Express the dll key as a string with a "*FileName" suffix
                var assemblyNameKey = assemblyTypeKey.Replace("Net2SubServiceAssemblyType", "Net2SubServiceAssemblyFileName");

                // Fetch the App.config appSettings value associated with the the dll key
                var assemblyTypeValue = ConfigurationManager.AppSettings[assemblyTypeKey];

                // The Net2SubServiceAssembly...FileName key should be 
                // paired with an app setting value which represents the DLL path and 
                // another app settings value which represents the Net2SubServiceAssembly...FileName stg
                if (ConfigurationManager.AppSettings.AllKeys.Any(stg => stg == assemblyNameKey))
                {
                    // Fetch the App.config appSettings value associated with the the dll key "FileName" suffix
                    var assemblyNameValue = ConfigurationManager.AppSettings[assemblyNameKey];

                    // load the ILoadableServer assembly
                    var loadableServer = LoadSubServiceAssembly(assemblyTypeValue, subServicesPath, assemblyNameValue);
                    // A null result has already been logged with its reason. It is logged again
                    // here and the module is left out of the list, while the other modules still
                    // load.
                    if (loadableServer != null)
                    {
                        _logger.InfoFormat("Loaded sub-service:{0}", assemblyNameValue);

                        // If we have it, then add it to the list.
                        _loadableServices.Add(loadableServer);
                        _logger.InfoFormat("LoadSubServiceAssembly Called");
                    }
                    else
                    {
                        _logger.ErrorFormat("LoadSubServiceAssembly Failed to load dll:{0}",
                            assemblyNameValue);
                    }
                }
                else
                {
                    _logger.WarnFormat(
                        "Configuration key {0}='{1}' will be ignored as its corresponding FileName key (ending in '*FileName') was not found in the config file",
                        assemblyTypeKey, assemblyTypeValue);
                }
            }

            return;
        }

        public static int ServicesLoaded()
        {
            _logger.InfoFormat("ServicesLoaded called, count:{0}", _loadableServices.Count);
            return _loadableServices.Count;
        }

        /// <summary>
        /// Initialise any client sub-services.
        /// </summary>
        public static void StartSubServices(string[] args)
        {
            // Each OnStart is wrapped on its own, so one module that throws does not stop the rest
            // from starting. The failed module stays in the list and still gets OnStop.
            for (var i = 0; i < _loadableServices.Count; i++)
            {
                try
                {
                    _logger.InfoFormat("Calling _nets[{0}].OnStart ", i);
                    _loadableServices[i].OnStart(args);
                }
                catch (Exception exc)
                {
                    _logger.Error(exc);
                    _logger.Error("Ignoring sub-service that failed OnStart");
                }
            }
        }

        /// <summary>
        /// Stops any client sub-services.
        /// </summary>
        public static void StopSubServices()
        {
            // Unlike start, nothing is caught here. An exception from one module skips the modules
            // after it and reaches OnStop's handler, which rethrows it.
            for (var i = 0; i < _loadableServices.Count; i++)
            {
                _loadableServices[i].OnStop();
            }
        }

        /// <summary>
        /// Attempts to load specific ILoadable server from an assembly within a DLL.
        /// Upon success, this assembly object is returned in loadableServer
        /// </summary>
        public static ILoadableServer LoadSubServiceAssembly(string typeName, string dllPath, string dllName)
        {
            // Config values are trimmed so that stray spaces around values in the config file do
            // not break lookup.
            var trimmedTypeName = typeName.Trim();
            dllPath = dllPath.Trim();

            _logger.InfoFormat("LoadSubServiceAssembly Called - MethodName:{0}, DLLPath:{1}",
                trimmedTypeName, dllPath);

            // Determine the full path for the DLL, ensuring the path part has a trailing "\"
            string fullName;
            // Joins folder and file with exactly one separator. For example, "C:\Svc" and
            // "Mod.dll" give "C:\Svc\Mod.dll".
            if (!dllPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullName = dllPath + Path.DirectorySeparatorChar + dllName.Trim();
            }
            else
            {
                fullName = dllPath + dllName.Trim();
            }

            if (fullName.Length < 1)
            {
                _logger.ErrorFormat("Invalid empty fullName for type '{0}': '{1}'", trimmedTypeName, fullName);
                return null;
            }

            // Load this assembly
            Assembly dllAssy;
            // Rooted paths load straight from disk. Relative ones go through the loader's probing
            // first.
            if (Path.IsPathRooted(fullName))
            {
                // Rooted paths must point at an existing file
                if (!File.Exists(fullName))
                {
                    _logger.ErrorFormat("Unable to find sub-service DLL, neither in the application folder nor working folder:{0}",
                        fullName);
                    return null;
                }

                dllAssy = Assembly.LoadFrom(fullName);
            }
            else
            {
                try
                {
                    // Try to load the DLL directly (it works if it's in the application folder).
                    dllAssy = Assembly.Load(fullName);
                }
                catch (IOException exc)
                {
                    // Only "not found" and "cannot load" failures go on to the fallbacks below.
                    // Other IO errors end loading of this module.
                    if (!(exc is FileLoadException) && !(exc is FileNotFoundException))
                    {
                        _logger.Error(exc);
                        _logger.ErrorFormat("Unable to load sub-service DLL:{0}",
                            fullName);
                        return null;
                    }

                    // Retry by assembly name, then by file path
                    try
                    {
                        // Retries with the bare assembly name, for example "Mod" from "Mod.dll",
                        // so probing can find it by identity.
                        dllAssy = Assembly.Load(Path.GetFileNameWithoutExtension(fullName));
                    }
                    catch (IOException exc2)
                    {
                        if (!(exc2 is FileLoadException) && !(exc2 is FileNotFoundException))
                        {
                            _logger.Error(exc);
                            _logger.ErrorFormat("Unable to find sub-service DLL when searching global assembly cache:{0}",
                                fullName);
                            return null;
                        }

                        // Last resort: load by path relative to the working directory. Exceptions
                        // from here are not caught and reach the caller.
                        dllAssy = Assembly.LoadFrom(fullName);
                    }
                }
            }

            // Interpret the type reference which starts the sub-service running
            ILoadableServer loadableServer = null;
            // An empty type name is rejected only after the assembly has already been loaded.
            if (trimmedTypeName.Length >= 1)
            {
                Type server;
                try
                {
                    // GetType with throwOnError true and ignoreCase true, so a type name with the
                    // wrong case in config still resolves, and a missing type throws instead of
                    // returning null.
                    server = dllAssy.GetType(trimmedTypeName, true, true);
                }
                catch (Exception exc)
                {
                    _logger.Error(exc);
                    _logger.ErrorFormat("Invalid type:'{0}' for load assembly:'{1}'",
                        trimmedTypeName, fullName);
                    return null;
                }

                try
                {
                    // The interface is matched by its simple name only, so a type implementing
                    // another interface that has the same name would also pass.
                    string interfaceName = typeof(ILoadableServer).Name;
                    if (server.GetInterface(interfaceName) == null)
                    {
                        _logger.ErrorFormat("Type '{0}' does not implement interface ILoadableServer",
                            typeName);
                        return null;
                    }
                }
                catch (Exception exc)
                {
                    _logger.Error(exc);
                    _logger.ErrorFormat("Type '{0}' does not implement interface ILoadableServer", typeName);
                    return null;
                }
                _logger.InfoFormat("Creating instance of client assembly '{0}'", typeName);
                // CreateInstance uses the public parameterless constructor. A constructor that
                // throws is not caught here and ends LoadSubServices.
                loadableServer = (ILoadableServer)dllAssy.CreateInstance(trimmedTypeName, true);
            }
            else
            {
                _logger.ErrorFormat("Invalid type name for load assembly:'{0}'",
                    fullName);
                return null;
            }

            return loadableServer;
        }
    }
}
