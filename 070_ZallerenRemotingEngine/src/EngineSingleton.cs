/*
 * Starts and stops a remoting-hosted engine for this process, with a named system mutex letting
 * only one process hold the instance. Start first adds or removes an inbound firewall block rule
 * based on a registry secure-mode flag, then may upgrade email and SMS settings. It then registers
 * a custom channel on port 8025 and an IPC channel, and exposes two singleton services over that
 * IPC channel. Through those proxies it obtains a permission level and starts the engine
 * asynchronously. Stop reuses that permission level and the static RemotingLayer proxy to dispose
 * the engine, waits on a shared event set by the completion callback, then unregisters the custom
 * channel. The IPC channel is registered and unregistered at several points, so each use first
 * checks whether one is already present.
 */
using log4net;
using Microsoft.Win32;
using NetFwTypeLib;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Net2SvrComms;
using Zalleren.Net2.Utils;
using Zalleren.Remoting.Channel;
using Zalleren.RemotingLayer.Channel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters;
using System.Security;
using System.Threading;

namespace Zalleren.Remoting.Engine
{
    public sealed class EngineSingleton
    {
        #region Data Members
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These delegates let StartEngine and Dispose run through BeginInvoke, so the callbacks
        /// can recover the delegate from AsyncResult and call EndInvoke on it.
        /// </summary>
        private delegate bool EngineStartDelegate(PaPermissionLevel perms);
        private delegate void EngineStopDelegate(PaPermissionLevel perms);

        private const string EngineRunningMesg = "Engine running.";
        private const string EngineStartFailedMesg = "Engine start failed!";
        private const string EngineStoppedMesg = "Engine stopped.";
        /// <summary>
        /// Held as a string and parsed with the invariant culture in Start, once for "port" and
        /// once for "listenPort".
        /// </summary>
        private const string EngineTcpRemotingPortNo = "8025";
        private const string TooManyEngineInstances = "Another instance of EngineSingleton is running.";
        /// <summary>
        /// CheckFirewallRules compares this by exact string equality with each rule's LocalPorts,
        /// so rules written in another format are not matched.
        /// </summary>
        private const string SecurePortsStr = "6474,6475";
        private const string FirewallRuleName = "Net2 Secure Mode";

        private static EngineSingleton instance;
        private static readonly object _instanceCreationLock = new object();
        private static string mutexName = "Net2RemotingEngineMutex";
        /// <summary>
        /// Kept in a static field so the mutex handle stays open for the life of the process;
        /// nothing in this class releases it.
        /// </summary>
        private static Mutex _instanceMutex;
        private static RemotingLayer _remotingLayer;
        private ZallerenChannel _secureChannel;
        private PaPermissionLevel _eEnginePermissions;
        /// <summary>
        /// Starts unsignalled; OnEngineStopped sets it and Stop waits on it, and auto-reset means
        /// each Set releases a single wait.
        /// </summary>
        private static AutoResetEvent _stopCompletionSignal = new AutoResetEvent(false);
        #endregion Data Members


        private EngineSingleton()
        {
            
        }

        #region Properties
        public static EngineSingleton Instance
        {
            get {
                lock (_instanceCreationLock)
                {
                    // The mutex is taken only on the first successful access; later calls skip
                    // straight to the instance check.
                    if (_instanceMutex == null)
                    {
                        var createMutex = new Mutex(false, mutexName);
                        bool acquired;
                        try
                        {
                            // Waits 1 ms; if another process holds the mutex, WaitOne returns
                            // false and this property throws.
                            acquired = createMutex.WaitOne(1, true);
                        }
                        catch (AbandonedMutexException)
                        {
                            // An abandoned mutex means the previous owner exited without releasing
                            // it; the wait still grants ownership, so it counts as acquired.
                            acquired = true;
                        }
                        if (!acquired)
                        {
                            // _instanceMutex stays null here, so a later access tries to acquire
                            // the mutex again.
                            createMutex.Dispose();
                            throw new InvalidOperationException(TooManyEngineInstances);
                        }
                        _instanceMutex = createMutex;
                    }
                    if (instance == null)
                    {
                        instance = new EngineSingleton();
                    }
                    return instance;
                }
            }
        }
        #endregion Properties

        #region Publics
        public void Start()
        {
            try
            {
                
                // Runs before any channel is registered; a missing registry key throws here and is
                // logged and rethrown by the general catch below.
                HandleSecureMode();

                bool isUpgrade = RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(RegistryFunctions.Net2SoftwareRegKey), RegistryFunctions.UpgradeRegValueName);

                if(isUpgrade)
                {
                    Email.UpgradeEmailSettings();
                    Sms.UpgradeSmsSettings();
                }

                // Guards against a second Start registering a channel with the same name, which
                // RegisterChannel would reject.
                if (_secureChannel == null)
                {
                    // specify communication protocol and port used for this .NET remoting service
                    Dictionary<string, object> properties = new Dictionary<string, object>
                    {
                        ["ssl"] = false,
                        ["name"] = "https",
                        ["port"] = int.Parse(EngineTcpRemotingPortNo, CultureInfo.InvariantCulture),
                        // ZallerenChannel listens only with "listen"; its server side binds "listenPort" when "exclusiveAddressUse" is set.
                        ["listen"] = true,
                        ["exclusiveAddressUse"] = true,
                        ["listenPort"] = int.Parse(EngineTcpRemotingPortNo, CultureInfo.InvariantCulture),
                        ["keepAlive"] = false,
                        ["connectionTimeout"] = 900000,
                        ["cacheDomain"] = "localhost"
                    };

                    _secureChannel = new ZallerenChannel(properties);
                    ChannelServices.RegisterChannel(_secureChannel, false);

                    if (RemotingConfiguration.CustomErrorsMode != CustomErrorsModes.Off)
                    { // Change the CustomErrorsMode so we can see detailed errors returned via .NET remoting
                        RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;
                    }
                }

                ConnectToIpcChannel();
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(Permissions), "NCPabPermissions", WellKnownObjectMode.Singleton);
                Permissions u = null;
                
                // Singleton mode makes every client of a URI share one server object; this process
                // hosts both services and then reaches them through its own IPC channel.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemotingLayer), "NCPabRemotingLayer", WellKnownObjectMode.Singleton);
                _remotingLayer = (RemotingLayer)Activator.GetObject(typeof(RemotingLayer), "ipc://PabChannel/NCPabRemotingLayer");
                u = (Permissions)Activator.GetObject(typeof(Permissions), "ipc://PabChannel/NCPabPermissions");
                // The returned level is cast to PaPermissionLevel and kept in a field, because
                // Stop passes the same value to Dispose.
                this._eEnginePermissions = (PaPermissionLevel) u.AuthenticateUser(-1, this.GetType().FullName);
                EngineStartDelegate engineStarter = new EngineStartDelegate(_remotingLayer.StartEngine);
                // Start returns without waiting; OnEngineRunning reports whether StartEngine
                // returned true.
                engineStarter.BeginInvoke(this._eEnginePermissions, OnEngineRunning, null);
                _logger.Info("Engine initialisation complete");
                
                EngineManager.StartNet2SqlServer();
            }
            catch (SecurityException sx)
            {
                _logger.Error("Failed to start Engine due to a security exception - Have you got permission to run a service?", sx);
            }
            catch (Exception ex)
            {
                _logger.Error("EngineSingleton.Start", ex);
                throw;
            }            
        }

        private void HandleSecureMode()
        {
            bool isSecureMode;

            // Reads the 64-bit registry view. Only a SecureMode value whose text is exactly "1"
            // turns secure mode on; if InstallFolder is absent, the folder segment of the path is
            // empty.
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                using (RegistryKey pathKey = baseKey.OpenSubKey(@"Software\Net2"))
                {
                    var installFolder = pathKey.GetValue("InstallFolder");

                    string folder = installFolder?.ToString();

                    using (RegistryKey netconfigKey = baseKey.OpenSubKey($@"SOFTWARE\\{folder ?? string.Empty}\net2Config"))
                    {
                        isSecureMode = netconfigKey.GetValue("SecureMode").ToString() == "1";
                    }
                }
            }

            _logger.Info("Is secure mode? " + isSecureMode);
            if (isSecureMode)
            {
                GenerateBlockingFirewallRules();
            }
            else
            {
                DeleteSecurePortsFWRule();
            }              
        }

        /// <summary>
        /// Creates the firewall policy object by ProgID and returns every rule that matches both
        /// the rule name and the exact port string; the list is empty when none match.
        /// </summary>
        private List<INetFwRule> CheckFirewallRules()
        {
            List<INetFwRule> fwRules = new List<INetFwRule>();

            Type objectType = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
            INetFwPolicy2 firewallPolicy = Activator.CreateInstance(objectType) as INetFwPolicy2;

            fwRules = firewallPolicy.Rules.OfType<INetFwRule>()
                          .Where(n => n.Name == FirewallRuleName && n.LocalPorts == SecurePortsStr).ToList();

            return fwRules;
        }

        private void DeleteSecurePortsFWRule()
        {
            try
            {
                Type objectType = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
                INetFwPolicy2 firewallPolicy = Activator.CreateInstance(objectType) as INetFwPolicy2;

                // Failures are logged and not rethrown, so Start continues even if the rules
                // cannot be removed.
                var fwRules = CheckFirewallRules();
                if (fwRules.Count > 0)
                {
                    // Removal is by name, so each matched rule removes entries under the shared
                    // rule name.
                    foreach (INetFwRule fwRule in fwRules)
                    {
                        firewallPolicy.Rules.Remove(fwRule.Name);
                        _logger.InfoFormat("Removing Net2 fireWall rule : {0}", fwRule.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error deleting firewall rule", ex);
            }
        }

        private void GenerateBlockingFirewallRules()
        {
            try
            {
                Type objectType = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
                INetFwPolicy2 firewallPolicy = Activator.CreateInstance(objectType) as INetFwPolicy2;

                // A rule is added only when no matching one exists, so repeated Starts do not
                // stack duplicate rules.
                if (CheckFirewallRules().Count == 0)
                {
                    INetFwRule wr = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));

                    wr.Name = FirewallRuleName;
                    // Blocks inbound TCP to both listed ports on every interface type.
                    wr.Action = NET_FW_ACTION_.NET_FW_ACTION_BLOCK;
                    wr.Enabled = true;
                    wr.LocalPorts = SecurePortsStr;
                    wr.Description = "Blocks access on correct Net2 ports";
                    wr.InterfaceTypes = "All";

                    wr.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
                    wr.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;

                    firewallPolicy.Rules.Add(wr);
                }
                else
                {
                    _logger.Info("Netgem Security Manager firewall rules already exist.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error generating firewall rule", ex);
            }
        }

        private static void OnEngineRunning(IAsyncResult ar)
        {
            string mesg = "";
            try
            {
                // EndInvoke rethrows any exception from StartEngine; in that case
                // DisconnectIpcChannel is skipped and the finally prints an empty message.
                mesg = (((EngineStartDelegate)((AsyncResult)ar).AsyncDelegate).EndInvoke(ar)) ? EngineRunningMesg : EngineStartFailedMesg;
                // The IPC channel is unregistered once the engine has started, which is why Stop
                // re-registers it before calling into the engine.
                DisconnectIpcChannel();
            }
            finally
            {
                Console.WriteLine(mesg);
            }
        }

        private static void OnEngineStopped(IAsyncResult ar)
        {
            string mesg = "";
            try
            {
                ((EngineStopDelegate)((AsyncResult)ar).AsyncDelegate).EndInvoke(ar);
                // If EndInvoke throws, the exception text replaces this message instead.
                mesg = EngineStoppedMesg;
            }
            catch (Exception ex)
            {
                mesg = ex.Message;
                _logger.Error("EngineSingleton.OnEngineStopped", ex);
            }
            finally
            {
                Console.WriteLine(mesg);
                // Set in the finally, so Stop's wait ends whether Dispose succeeded or failed.
                _stopCompletionSignal.Set();
            }
        }

        public void Stop()
        {
            try
            {
                _logger.Info("Waiting for Engine to stop.");
                ConnectToIpcChannel();
                EngineStopDelegate engineStopper = new EngineStopDelegate(_remotingLayer.Dispose);
                // Uses the permission level obtained in Start; if Start never reached
                // authentication, this is the field's default value.
                engineStopper.BeginInvoke(this._eEnginePermissions, OnEngineStopped, null);

                // After five minutes without a signal, the timeout is logged and cleanup continues
                // anyway.
                if (_stopCompletionSignal.WaitOne(TimeSpan.FromMinutes(5)))
                {
                    _logger.Info(EngineStoppedMesg);
                }
                else
                {
                    _logger.Error("Stop Wait Timeout!");
                }

                _logger.Info("Unregistering (dead) channels");
                // Refreshes the static proxy and makes sure an IPC channel is registered again,
                // since ConnectToIpcChannel adds one only if none is found.
                _remotingLayer = (RemotingLayer)Activator.GetObject(typeof(RemotingLayer), "ipc://PabChannel/NCPabRemotingLayer");
                ConnectToIpcChannel();

                _logger.Info("Unregistering secure channel");
                if (_secureChannel != null)
                {
                    ChannelServices.UnregisterChannel(_secureChannel);
                    // The field is cleared afterwards so a later Start builds and registers a new
                    // channel.
                    _secureChannel.Dispose(true);
                    _secureChannel = null;
                }
                
                _logger.Info("EngineSingleton.Stopped");
            }
            catch (Exception ex)
            {
                _logger.Error("EngineSingleton.Stop", ex);
                throw;
            }

        }

        private static void ConnectToIpcChannel()
        {
            try
            {
                // Registration is skipped if any IpcChannel is registered, whatever its name.
                if (FindCurrentChannel() == null)
                {
                    // The engine's own calls pass only serializable permissions: no callback objects or delegates
                    BinaryServerFormatterSinkProvider binaryProv = new BinaryServerFormatterSinkProvider();
                    // Low restricts deserialization to basic serializable types.
                    binaryProv.TypeFilterLevel = TypeFilterLevel.Low;

                    Dictionary<string, object> ipc_properties = new Dictionary<string, object>();
                    ipc_properties["portName"] = "PabChannel";
                    ipc_properties["name"] = "NCPabChannel";
                    IpcChannel ipc_channel = new IpcChannel(ipc_properties, null, binaryProv);

                    ChannelServices.RegisterChannel(ipc_channel, false);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers go on and may then fail when they
                // call a proxy.
                _logger.Error("EngineSingleton.ConnectToIpcChannel", ex);
            }
        }

        private static void DisconnectIpcChannel()
        {
            try
            {
                IpcChannel ipc = FindCurrentChannel();
                if (ipc != null)
                {
                    ChannelServices.UnregisterChannel(ipc);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("EngineSingleton.DisconnectIpcChannel", ex);
            }
        }

        /// <summary>
        /// Returns the first registered IpcChannel of any name, or null when there is none or the
        /// lookup throws.
        /// </summary>
        private static IpcChannel FindCurrentChannel()
        {
            IpcChannel ipc = null;
            try
            {
                // find the existing channel
                IChannel[] channels = ChannelServices.RegisteredChannels;
                if (channels != null)
                {

                    for (int chnlIdx = 0; chnlIdx < channels.Length; chnlIdx++)
                    {
                        ipc = (channels[chnlIdx] as IpcChannel);
                        if (ipc != null)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("EngineSingleton.FindCurrentChannel", ex);
            }

            return ipc;
        }

        #endregion
    }
}
