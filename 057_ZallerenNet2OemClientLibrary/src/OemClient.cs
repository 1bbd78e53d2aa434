/*
 * Holds the client-side state for a session with a server reached over remoting at a given host
 * and port. This includes the channel and layer references, the user ticket, the logged-on
 * operator, and the keyed sets of monitored ACUs and device interests. The constructor stores the
 * host and port, calls Initialise, then creates the dictionaries and the interest list.
 * Disconnection, reconnection, access and door status changes are exposed as events, and the user
 * name is looked up on demand and cached.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Runtime.Remoting;
using System.ComponentModel;
using System.Net.NetworkInformation;
using log4net;
using Zalleren.Remoting.Channel;
using Zalleren.Remoting.Exceptions;
using Zalleren.Remoting.RemotingLayerInterfaces;
using Zalleren.Net2.Utils;
using ServerSDKMcsUtil;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// Establish a connection to the ZallerenNet² software.  Use to notify events to external software and to control.
    /// </summary>
    [Serializable]
    public partial class OemClient : IDisposable
    {
        #region Members
        private readonly int _remotingPort;
        private int _channelInstanceSeq;
        private bool _alreadyDisposed;
        private bool _channelCreated = false;
        private bool _clientWantsOwnStatusEvents;
        private readonly string _remotingHost;
        ZallerenChannel _remotingChannel;
        IRemotingLayer _remotingLayer;
        IPermissions _permissionsLayer;
        Guid _userTicket = Guid.Empty;
        string _channelUrl;
        /// <summary>
        /// Both map a UInt32 key to a Guid. They are assigned in the constructor only after
        /// Initialise returns, so they are still null while Initialise runs.
        /// </summary>
        private readonly Dictionary<UInt32, Guid> _monitoredAcus;
        private readonly Dictionary<UInt32, Guid> _monitoredStatusAcus;

        protected readonly EventDrivenList<Guid> _deviceInterests;

        string _loggedOnUserName;

        DateTime _securityMethodLastCalled;
        Dictionary<string, int> _userMethodList;
        private OemChannelData _channelData;

        #region Const strings
        private const String REF_COUNT_KEY = "RefCount";
        private const String PERMISSIONS_LAYER_URL = "/RPerms";
        private const String REMOTING_LAYER_URL = "/RLayer";
        #endregion
        #endregion

        #region Properties

        public string LastErrorMessage { get; private set; }

        public DateTime ServerLastChecked { get; private set; }

        public String UserName
        {
            get
            {
                // A cached name is reused. A null or empty value triggers a fresh operator lookup
                // on every read, so an empty name is fetched again each time.
                if (string.IsNullOrEmpty(this._loggedOnUserName))
                {
                    var nameAssocList = GetListOfOperators().UsersDictionary();

                    // Indexes the operator dictionary by CurrentUserID, so that ID must already be
                    // set when the name is first read.
                    _loggedOnUserName = nameAssocList[CurrentUserID];
                }
                return _loggedOnUserName;
            }
        }

        public int CurrentUserID { get; private set; }

        public String ServerHostName { get; private set; }

        public DateTime ServerLastStarted { get; private set; }

        public bool CanAuthenticate { get; private set; }

        public int LastCreatedUserId { get; set; }

        public Guid LastCreatedUserGuid { get; set; }

        public bool IsOperatorLoggedOn { get; private set; }

        public string ClientSessionName { get; private set; }

        public bool AdvancedPermissionsEnabled { get; private set; }

        #endregion

        #region Events & conn-setup
        #region Inter-thread messages
        public event Net2ServerDisconnectedHandler Net2ServerDisconnected;
        public event Net2ServerReconnectedHandler Net2ServerReconnected;
        public event Net2AcuEventHandler Net2AccessEvent;
        public event Net2AcuEventHandler Net2DoorStatusChangedEvent;
        #endregion

        #region Caller Events
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event EasyproxDiagnosticValuesReceivedEventHandler EasyproxDiagnosticValuesReceivedEvent;
        #endregion

        public OemClient(string remotingHost, int remotingPort)
        {
            // A null host ends construction here. Only LastErrorMessage is set; Initialise is not
            // called, and the host, port and collections stay unassigned.
            if (remotingHost == null)
            {
                this.LastErrorMessage = "null host";
                return;
            }

            _remotingHost = remotingHost;
            _remotingPort = remotingPort;

            // Host and port are already stored when Initialise runs.
            Initialise();
            _monitoredAcus = new Dictionary<uint, Guid>();
            _monitoredStatusAcus = new Dictionary<uint, Guid>();
            _deviceInterests = new EventDrivenList<Guid>();
        }
        #endregion
    }
}
