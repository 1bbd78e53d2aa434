/*
 * Connects this client to a remoting server, logs operators on through a permissions layer, and
 * then reads doors and access levels from a remote layer, turning its XML replies into typed data
 * sets. Initialise finds or registers a channel and prepares the channel data and base URL that
 * later calls depend on. The authenticate overloads build the permissions layer lazily, and a
 * successful logon obtains the remote layer proxy, stores the allowed method names, user id and
 * ticket, and registers with the heartbeat. The view and add methods call that remote layer, so
 * they need a prior successful logon. Apart from Initialise, which rethrows, failures set
 * LastErrorMessage and return null, false or PERMISSIONS_NOT_FOUND instead of throwing.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Lifetime;
using System.Text;
using log4net;
using Zalleren.Net2.Utils;
using Zalleren.Remoting.Channel;
using Zalleren.Remoting.RemotingLayerInterfaces;

#endregion

namespace Zalleren.Net2.OemClientLibrary
{
    public partial class OemClient : IDisposable
    {
        #region initialise

        /// <summary>
        /// Looks for a channel first by session name and then by host and port, and registers a new
        /// one only if both lookups fail. It then sets up the channel data, reference count and
        /// base URL, and resets the logon state. Any exception is recorded and logged, then
        /// rethrown, so the flags set at the end are only set when every step succeeded.
        /// </summary>
        private void Initialise()
        {
            try
            {
                // The cast gives null when the channel registered under this name is of another
                // type, so the search by host and port below still runs.
                if (ClientSessionName != null)
                {
                    _remotingChannel = ChannelServices.GetChannel(ClientSessionName) as ZallerenChannel;
                }
                else
                {
                    _logger.Info("Was not existing channel");
                }


                // With no channel found by name, an already registered ZallerenChannel is reused
                // when both its port and host match, so two clients aimed at the same server share
                // one channel instead of registering a second.
                if (_remotingChannel == null)
                {
                    foreach (var channel in ChannelServices.RegisteredChannels)
                    {
                        if (channel is ZallerenChannel zallerenChannel)
                        {
                            // These are unboxing casts, so a channel whose properties lack a port
                            // or host throws here, and the catch below logs and rethrows that
                            // exception.
                            var port = (int)zallerenChannel
                                .Properties[ChannelProperties.RemotingPort];
                            var host = (string)zallerenChannel
                                .Properties[ChannelProperties.RemotingHost];

                            if (port == _remotingPort &&
                                host == _remotingHost)
                            {
                                _remotingChannel = zallerenChannel;
                                break;
                            }
                        }
                    }
                }


                
                // Reached only when neither lookup found a channel. The new channel gets the OEM
                // channel name, the target port and host, and Rijndael encryption, and is
                // registered with ensureSecurity set to false.
                if (_remotingChannel == null)
                {
                    _logger.Info($"Existing channel was null");
                    Dictionary<string, object> channelProperties = new Dictionary<string, object>();

                    channelProperties[ChannelProperties.ChannelName] = OemConstants.OEM_CHANNEL_NAME;
                    channelProperties[ChannelProperties.RemotingPort] = _remotingPort;
                    channelProperties[ChannelProperties.RemotingHost] = _remotingHost;
                    channelProperties[ChannelProperties.EncryptionType] = OemConstants.ENCRYPTION_RIJNDAEL;

                    _remotingChannel = new ZallerenChannel(channelProperties);

                    ChannelServices.RegisterChannel(_remotingChannel, false);

                    _logger.Info("Registered new remoting channel");
                }

                else
                {
                    _logger.Info("Existing channel was not null");
                }

                // Overwriting the session name with the channel's actual name means a later
                // Initialise finds this same channel in its first lookup.
                ClientSessionName = _remotingChannel.ChannelName;

                // This channel data travels with the proxy request in CheckUserPermissionLevel,
                // which also adds the session URI to it.
                _channelData = new OemChannelData();

                _channelData[ChannelDataParameters.ChannelName] = ClientSessionName;

                // Called with 1 on both the reused and the new channel paths, so every successful
                // Initialise counts as one user of the channel.
                UpdateChannelRefCount(1);

                // The URL is the channel's own scheme, host and port; e.g. host "srv", port 8025
                // gives "paxip://srv:8025", to which the server's object names are appended.
                _channelUrl = string.Format(CultureInfo.CurrentCulture,
                    "paxip://{0}:{1}",
                    _remotingHost,
                    _remotingPort.ToString(CultureInfo.CurrentCulture));

                _logger.Info("");

                // _channelCreated gates GetListOfOperators, and CanAuthenticate stays true until a
                // successful logon clears it.
                _channelCreated = true;
                _loggedOnUserName = string.Empty;
                CanAuthenticate = true;
            }
            catch (Exception ex)
            {
                // The message is kept for callers that read LastErrorMessage, but the rethrow
                // still makes the failure visible to the caller.
                LastErrorMessage = ex.Message;
                _logger.Error("OEM Client could not INITIALIZE");
                _logger.Error(ex);
                throw;
            }
        }

        #endregion initialise

        /// <summary>
        /// Needs only a created channel and not a logon, because it goes through the permissions
        /// layer. It returns null if the channel is missing, if the permissions layer cannot be set
        /// up, or on any exception, whose message is then in LastErrorMessage.
        /// </summary>
        public IOperators GetListOfOperators()
        {
            Operators operators = null;

            try
            {
                if (!_channelCreated)
                {
                    LastErrorMessage = "Channel has not been created";
                    return null;
                }

                // SetUpPermissionsObject can leave the field null, which is why it is checked
                // again before use.
                if (_permissionsLayer == null)
                {
                    SetUpPermissionsObject();

                    if (_permissionsLayer == null)
                        return null;
                }

                string xmlStr = _permissionsLayer.GetListOfOperators();

                // The result is cast with as, so anything DeriveSimpleList returns that is not an
                // Operators becomes null.
                operators = DeriveSimpleList(xmlStr, OemXmlConstants.OPERATORS_TABLE,
                    typeof(OperatorSet),
                    typeof(Operators)) as Operators;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return operators;
        }

        /// <summary>
        ///     Gets the operator level of particular operator.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <returns>
        ///     integer value representing the Operator's level.
        ///     PERMISSIONS_NOT_FOUND = 0,
        ///     ADMINISTRATOR = 1,
        ///     READ_ONLY_OPERATOR = 2,
        ///     OPERATOR = 3
        /// </returns>
        public int GetOperatorLevel(int userID)
        {
            int operatorLevel;
            try
            {
                operatorLevel = _permissionsLayer.GetOperatorLevel(userID);

                // LastErrorMessage is set even on success and then describes the level; for
                // example, a level of ADMINISTRATOR leaves "Operator is an administrator". Any
                // other value, including PERMISSIONS_NOT_FOUND, clears it to empty.
                switch (operatorLevel)
                {
                    case EnumOperatorLevel.ADMINISTRATOR:
                        LastErrorMessage = "Operator is an administrator";
                        break;
                    case EnumOperatorLevel.READ_ONLY_OPERATOR:
                        LastErrorMessage = "Operator is a read only operator";
                        break;
                    case EnumOperatorLevel.OPERATOR:
                        LastErrorMessage = "Operator is an operator";
                        break;
                    default:
                        LastErrorMessage = string.Empty;
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception is turned into PERMISSIONS_NOT_FOUND (0), so callers cannot tell a
                // failed call from an operator without permissions except by reading
                // LastErrorMessage.
                LastErrorMessage = ex.Message;
                operatorLevel = EnumOperatorLevel.PERMISSIONS_NOT_FOUND;
            }

            return operatorLevel;
        }

        /// <summary>
        ///     Gets the level of permissions for the specified operator
        /// </summary>
        /// <param name="userGUID">The user GUID.</param>
        /// <returns>
        ///     integer value representing the Operator's level.
        ///     PERMISSIONS_NOT_FOUND = 0,
        ///     ADMINISTRATOR = 1,
        ///     READ_ONLY_OPERATOR = 2,
        ///     OPERATOR = 3
        /// </returns>
        public int GetOperatorLevel(Guid userGUID)
        {
            int operatorLevel;
            try
            {
                // Same mapping as the int overload, with the level looked up by GUID.
                operatorLevel = _permissionsLayer.GetOperatorLevel(userGUID);

                switch (operatorLevel)
                {
                    case EnumOperatorLevel.ADMINISTRATOR:
                        LastErrorMessage = "Operator is an administrator";
                        break;
                    case EnumOperatorLevel.READ_ONLY_OPERATOR:
                        LastErrorMessage = "Operator is a read only operator";
                        break;
                    case EnumOperatorLevel.OPERATOR:
                        LastErrorMessage = "Operator is an operator";
                        break;
                    default:
                        LastErrorMessage = string.Empty;
                        break;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                operatorLevel = EnumOperatorLevel.PERMISSIONS_NOT_FOUND;
            }

            return operatorLevel;
        }

        /// <summary> Authenticates the user specified by the userIdent.
        /// </summary>
        /// <param name="userIdent">The identifier of the user.</param>
        /// <param name="password">The users password.</param>
        ///<returns> Hashtable containing logged on users allowable OEM client functions.
        /// </returns>
        public Dictionary<string, int> AuthenticateUser(int userIdent, string password)
        {
            // Only for the User ident is the password treated as Rijndael-encrypted text and
            // decrypted before sending; any other ident passes its password on unchanged.
            if (userIdent == EnumAuthentication.User)
            {
                password = Net2Encryption.RijndaelDecrypt(password);
            }
            // Clearing the previous logon first means a failed attempt returns null and leaves
            // IsOperatorLoggedOn false, even if an earlier logon had succeeded.
            _userMethodList = null;
            IsOperatorLoggedOn = false;

            try
            {
                if (!SecurityMethodCanBeCalled())
                {
                    return null;
                }

                if (_permissionsLayer == null)
                {
                    SetUpPermissionsObject();

                    if (_permissionsLayer == null)
                        return null;
                }
                
                var userPerms = _permissionsLayer.AuthenticateUser(userIdent, password);
                
                // The method list is filled only if authentication succeeds and the remote layer
                // proxy is obtained, so a null return signals failure, and LastErrorMessage holds
                // the reason.
                CheckUserPermissionLevel(userPerms);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return _userMethodList;
        }

        /// <summary>
        ///     Authenticates the user specified by the operator GUid.
        /// </summary>
        /// <param name="operatorGuid">The operator GUID.</param>
        /// <param name="password">The password.</param>
        /// <returns>Hashtable containing logged on users allowable OEM client functions.
        /// </returns>
        public Dictionary<string, int> AuthenticateUser(Guid operatorGuid, string password)
        {
            // Unlike the int overload, the password is sent as given, and exceptions are recorded
            // in LastErrorMessage without being logged.
            _userMethodList = null;
            IsOperatorLoggedOn = false;

            try
            {
                if (!SecurityMethodCanBeCalled())
                {
                    return null;
                }

                if (_permissionsLayer == null)
                {
                    SetUpPermissionsObject();

                    if (_permissionsLayer == null)
                        return null;
                }

                CheckUserPermissionLevel(_permissionsLayer.AuthenticateUser(operatorGuid, password));
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return _userMethodList;
        }

        /// <summary>
        ///     Authenticates the user specified by the userId.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="password">The password.</param>
        /// <param name="methodsDictionary">The methods dictionary.</param>
        /// <returns>
        ///     True if the user was authenticated.
        /// </returns>
        public bool AuthenticateUser(int userId, string password,
            out Dictionary<string, int> methodsDictionary)
        {
            // The out dictionary starts out empty, so a failed logon hands the caller an empty
            // dictionary and false rather than null.
            methodsDictionary = new Dictionary<string, int>();
            var userMethods = AuthenticateUser(userId, password);

            if (userMethods == null)
            {
                return false;
            }

            methodsDictionary = userMethods;
            return true;
        }

        /// <summary>
        ///     Authenticates the user specified by the operator GUid.
        /// </summary>
        /// <param name="operatorGuid">The operator GUID.</param>
        /// <param name="password">The password.</param>
        /// <param name="methodsDictionary">The methods dictionary.</param>
        /// <returns>True if the user was authenticated.
        /// </returns>
        public bool AuthenticateUser(Guid operatorGuid, string password,
            out Dictionary<string, int> methodsDictionary)
        {
            // Same wrapper shape as the int version, with the logon done by GUID.
            methodsDictionary = new Dictionary<string, int>();
            var userMethods = AuthenticateUser(operatorGuid, password);

            if (userMethods == null)
            {
                return false;
            }

            methodsDictionary = userMethods;
            return true;
        }

        /// <summary>
        ///     Validates the credentials of a single operator
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="password">The password.</param>
        /// <returns>
        ///     True if the operator's credentials are valid.
        /// </returns>
        public bool ValidateOperator(int userId, string password, out Dictionary<string, int> availableMethods)
        {
            // Checks credentials without logging on: it changes neither _userMethodList nor
            // IsOperatorLoggedOn, fetches no remote layer and registers no heartbeat. On any
            // failure it returns false with an empty dictionary.
            availableMethods = new Dictionary<string, int>();
            try
            {
                if (!SecurityMethodCanBeCalled())
                {
                    return false;
                }

                if (_permissionsLayer == null)
                {
                    SetUpPermissionsObject();

                    if (_permissionsLayer == null)
                        return false;
                }

                IPermissionLevel userPerms =
                    _permissionsLayer.ValidateOperator(userId, password);

                // A null result returns false without setting LastErrorMessage, so a message left
                // by an earlier call may still be there.
                if (userPerms == null)
                {
                    return false;
                }

                if (!userPerms.HasAuthenticatedOk)
                {
                    LastErrorMessage = "User has not authenticated ok";
                }
                else
                {
                    // On success the caller receives the permissions layer's AllowableMethods
                    // dictionary itself, replacing the empty one created above.
                    availableMethods = userPerms.AllowableMethods;
                    return true;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// Copies the permission error message first, so on success LastErrorMessage holds whatever
        /// that message is. All logon state below changes only when HasAuthenticatedOk is true.
        /// </summary>
        private void CheckUserPermissionLevel(IPermissionLevel userPerms)
        {
            LastErrorMessage = userPerms.PermissionErrorMessage;

            if (userPerms.HasAuthenticatedOk)
            {
                string remotingObjectUrl = $"{_channelUrl}{RemotingConstants.RemotingSessionURI}";

                // Activator.GetObject creates a client proxy for IRemotingLayer at that URL,
                // passing the channel data that Initialise prepared.
                _remotingLayer = Activator.GetObject(typeof(IRemotingLayer),
                    remotingObjectUrl, _channelData) as IRemotingLayer;

                _channelData.AddUri(remotingObjectUrl);

                // If no proxy was obtained, _userMethodList stays null and AuthenticateUser
                // returns null, yet the logon flags and heartbeat registration below still run.
                if (_remotingLayer == null)
                {
                    LastErrorMessage = "Unable to create remote layer";
                }
                else
                {
                    // Filling _userMethodList is what makes AuthenticateUser return non-null, and
                    // CurrentUserID is later sent with AddAccessLevel.
                    _userMethodList = userPerms.AllowableMethods;
                    CurrentUserID = userPerms.UserId;
                    // Asking the remote layer here is the first real call through the new proxy.
                    AdvancedPermissionsEnabled =
                        _remotingLayer.AdvancedPermissionsEnabled();

                    _logger.InfoFormat("Logged on as {0}",
                        userPerms.UserDisplayName);

                    _userTicket = userPerms.UserTicket;

                    _logger.InfoFormat("Advanced Permissions Enabled: {0}",
                        AdvancedPermissionsEnabled);
                }

                // After a successful logon, CanAuthenticate is false until Initialise sets it back
                // to true.
                CanAuthenticate = false;
                IsOperatorLoggedOn = true;

                // The heartbeat receives three callbacks on this instance, for server info,
                // disconnection and connection checks. The sequence number it returns is kept in
                // _channelInstanceSeq.
                _channelInstanceSeq = ClientHeartBeat.RegisterClient(ClientSessionName,
                    _remotingHost, GetServerInfo, ServerDisconnected, CheckServerConnection);
            }
        }

        /// <summary>
        ///     Determines whether [is user permission valid] [the specified permission].
        /// </summary>
        /// <param name="methodName">
        ///     Name of the method.
        /// </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool UserCanCallMethod(string methodName)
        {
            // Matches the name against the method list from the last successful logon. Before a
            // logon, or after a failed one, that list is null, so this needs a prior successful
            // AuthenticateUser.
            return _userMethodList.ContainsKey(methodName);
        }


        /// <summary>
        ///     Gets the user permissions on database level
        /// </summary>
        /// <param name="userIdent">The user ident.</param>
        /// <param name="password">The password.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, int> ConnectTimesheetClient(int userIdent, string password)
        {
            // Logs on through AuthenticateUser and then registers the user with the remote layer
            // as a timesheet client. The method list is returned even if that registration fails,
            // and the remote layer's error is then left in LastErrorMessage.
            Dictionary<string, int> userMethods = null;

            try
            {
                userMethods = AuthenticateUser(userIdent, password);

                if (userMethods != null)
                {
                    if (!_remotingLayer.ConnectTimesheetClient(userIdent))
                    {
                        LastErrorMessage =
                            _remotingLayer.LastErrorMessage;
                    }
                }
            }
            catch (SocketException ex)
            {
                LastErrorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return userMethods;
        }

        #region ViewDoors

        /// <summary>
        ///     Views the doors.
        /// </summary>
        public IDoors ViewDoors()
        {
            // Uses the remote layer obtained at logon. Any exception, socket or otherwise, leaves
            // the result null with its message recorded.
            Doors doors = null;

            try
            {
                string xmlStr = _remotingLayer.ViewDoors();

                doors =
                    DeriveSimpleList(xmlStr, OemXmlConstants.DOORS_TABLE, typeof(DoorsSet),
                        typeof(Doors)) as Doors;
            }
            catch (SocketException ex)
            {
                LastErrorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }


            return doors;
        }

        /// <summary>
        /// Unlike ViewDoors, it loads table 0 straight into a typed DoorsSet through
        /// PopulateTypedDataSet. A null XML reply counts as failure and sets its own message.
        /// </summary>
        public IDoors ViewDoorsSet()
        {
            IDoors doors = null;
            try
            {
                var xmlStr = _remotingLayer.ViewDoors();
                if (xmlStr != null)
                {
                    var newDoorsSet = new DoorsSet();
                    PopulateTypedDataSet(newDoorsSet, xmlStr, OemXmlConstants.DOORS_TABLE, 0);
                    doors = new Doors(newDoorsSet);
                }
                else
                {
                    LastErrorMessage = "Failed to get door";
                    return null;
                }
            }
            catch (SocketException ex)
            {
                LastErrorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return doors;
        }

        /// <summary>
        ///     Views the doors.
        /// </summary>
        /// <param name="serialNo">The serial no.</param>
        public IDoors ViewDoors(int serialNo)
        {
            // Same as the parameterless ViewDoors, except the serial number is passed on to the
            // remote layer.
            Doors doors = null;

            try
            {
                string xmlStr = _remotingLayer.ViewDoors(serialNo);

                doors =
                    DeriveSimpleList(xmlStr, OemXmlConstants.DOORS_TABLE, typeof(DoorsSet),
                        typeof(Doors)) as Doors;
            }
            catch (SocketException ex)
            {
                LastErrorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return doors;
        }

        #endregion ViewDoors

        #region ViewAccessLevels

        /// <summary>
        ///     Views the access levels.
        /// </summary>
        public IAccessLevels ViewAccessLevels()
        {
            AccessLevels accessLevels = null;

            try
            {
                string xmlStr = _remotingLayer.ViewAccessLevels();

                accessLevels = DeriveSimpleList(xmlStr, OemXmlConstants.ACCESS_LEVELS_TABLE,
                    typeof(AccessLevelsSet),
                    typeof(AccessLevels)) as AccessLevels;
            }
            catch (SocketException ex)
            {
                LastErrorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return accessLevels;
        }

        /// <summary>
        ///     Views the access levels.
        /// </summary>
        /// <param name="userId">The user id.</param>
        public IIndividualReaderAreas ViewAccessLevels(int userId)
        {
            // Reads the XML into an untyped DataSet and copies its tables by position into a typed
            // set: the reader areas first, then the time zones. It returns null on any exception.
            IndividualReaderAreasSet individualReaderAreasSet = null;
            IndividualReaderAreas individualReaderAreas = null;

            try
            {
                uint uUserId;
                // The timesheet exception code is sent as user 0. Any other id is cast to uint, so
                // in the default unchecked context a negative id such as -2 wraps to 4294967294.
                if (userId == ExceptionCodes.TimesheetExceptionCode)
                {
                    uUserId = 0;
                }
                else
                {
                    uUserId = (uint)userId;
                }

                string xmlStr = _remotingLayer.ViewAccessLevels(uUserId);

                string tableName = OemXmlConstants.INDIVIDUAL_READER_AREAS_TABLE;

                using (DataSet ds = new DataSet())
                {
                    using (StringReader stringReader = new StringReader(xmlStr))
                    {
                        // The invariant locale keeps the parsing of numbers and dates in the XML
                        // independent of the machine's culture.
                        ds.Locale = CultureInfo.InvariantCulture;
                        ds.ReadXml(stringReader);

                        // The index moves forward only when table 0 is the reader-areas table, so
                        // time zones are then looked for at index 1.
                        int tableIndex = 0;

                        if (ds.Tables[tableIndex].TableName.Equals(tableName))
                        {
                            individualReaderAreasSet = new IndividualReaderAreasSet();
                            DataTableReader dr = new DataTableReader(ds.Tables[tableIndex]);

                            // OverwriteChanges replaces any existing row with the same key with
                            // the incoming values.
                            individualReaderAreasSet.Load(dr, LoadOption.OverwriteChanges,
                                individualReaderAreasSet.IndividualReaderAreas);

                            dr.Dispose();

                            tableIndex++;
                        }

                        tableName = OemXmlConstants.TIME_ZONES;

                        // When the first table is reader areas, this checks index 1 for the time
                        // zones table and loads it into the Timezones table of the same typed set.
                        if (ds.Tables[tableIndex].TableName.Equals(tableName))
                        {
                            DataTableReader dr = new DataTableReader(ds.Tables[tableIndex]);

                            individualReaderAreasSet.Load(dr, LoadOption.OverwriteChanges,
                                individualReaderAreasSet.Timezones);

                            dr.Dispose();
                        }
                    }
                }

                individualReaderAreas = new IndividualReaderAreas(individualReaderAreasSet);
            }
            catch (SocketException ex)
            {
                LastErrorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return individualReaderAreas;
        }
        #endregion ViewAccessLevels

        #region AccessLevelDetails

        /// <summary>
        ///     Views the access level detail.
        /// </summary>
        /// <param name="accessLevelId">The access level id.</param>
        public IAccessLevelDetails ViewAccessLevelDetail(int accessLevelId)
        {
            // The id is cast to uint before the call. Table 0 of the reply is then loaded into a
            // typed AccessLevelDetailSet through PopulateTypedDataSet.
            AccessLevelDetailSet accessLevelDetailSet = null;
            AccessLevelDetails accessLevelDetails = null;

            try
            {
                string xmlStr =
                    _remotingLayer.ViewAccessLevelDetail((uint)accessLevelId);

                accessLevelDetailSet = new AccessLevelDetailSet();

                PopulateTypedDataSet(accessLevelDetailSet, xmlStr,
                    OemXmlConstants.ACCESS_LEVEL_DETAIL_TABLE, 0);

                accessLevelDetails = new AccessLevelDetails(accessLevelDetailSet);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

        // Stays null when the call or the parsing throws, and the message is then in
        // LastErrorMessage.
        return accessLevelDetails;
    }

        #endregion AccessLevelDetails

        #region AccessLevels

        /// <summary>
        ///     Adds the access level.
        /// </summary>
        /// <param name="accessLevelName">Name of the access level.</param>
        /// <param name="accessLevelDetail">The access level detail.</param>
        public bool AddAccessLevel(string accessLevelName,
            AccessLevelDetailSet accessLevelDetail)
        {
            // Sends the access level as its name plus the detail rows flattened into text, and
            // tags the change with the logged-on CurrentUserID. A false result carries the remote
            // layer's error message.
            bool success = false;

            try
            {
                StringBuilder readerAreasData = new StringBuilder();
                foreach (AccessLevelDetailSet.AccessLevelDetailRow row in accessLevelDetail.AccessLevelDetail.Rows)
                {
                    // Each row adds "timezone,area" followed by a space, using invariant
                    // formatting; rows (1,5) and (2,7) give "1,5 2,7 ". An empty detail table
                    // sends an empty string.
                    readerAreasData.AppendFormat(CultureInfo.InvariantCulture,
                        "{0},{1} ", row.TimezoneID, row.AreaID);
                }

                success = _remotingLayer.AddAccessLevel(accessLevelName,
                    readerAreasData.ToString(), CurrentUserID);

                if (!success)
                {
                    // The remote layer's own message explains the refusal, and it replaces
                    // whatever LastErrorMessage held before.
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }


            return success;
        }
        #endregion
    }
}
