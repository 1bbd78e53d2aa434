using Zalleren.Net2.AirCommsServer.Properties;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Dictionary for assigning a persistent code to a Nano, key is Nano's address.
    /// Also provides unique key generation function and a class variable for easy externalisation of unique key generation algorithms.
    /// </summary>
    public sealed partial class Nanos : Dictionary<System.UInt64, INano>, INanos
    {
        private const string strOnlineCountdownSet = "Online status countdown set for {0}";

        /// <summary>
        /// Returns true only when one of the counting queries returns exactly 1. A parse failure or
        /// a FormatException leaves the result false and cardPinOrCodeNumber at 0.
        /// </summary>
        private static bool IsKnownCardPinOrCode(byte[] data, System.UInt64 deviceAddress, out uint cardPinOrCodeNumber)
        {
            bool knownCredential = false;
            cardPinOrCodeNumber = (uint)0;

            try
            {
                byte[] credentials = new byte[data.Length];

                int j = 0;
                // The credential bytes arrive least significant first. Reversing them puts the
                // most significant byte first for the hex string, so bytes 0x34,0x12 become
                // "1234".
                for (int i = data.Length - 1; i >= 0; --i)
                {
                    credentials[j] = data[i];
                    ++j;
                }

                // The hex text is parsed as a decimal uint, not as hex, so "1234" becomes 1234. A
                // string containing A-F, or a value above uint.MaxValue, fails to parse and is
                // logged rather than matched.
                if (uint.TryParse(HexFunctions.ByteArrayToHexEncStr(credentials), out cardPinOrCodeNumber))
                {
                    // This is our counting query. Count checks for the assigned cardPinOrCodeNumber and the lead controller serialnumber
                    knownCredential = (DataProvider.ExecuteScalar(strQueryKnownCredential, new SqlParameter("@CardNumber", (long)cardPinOrCodeNumber)) == 1);

                    // Only if the plain credential lookup does not find a match, try again with
                    // the serial number derived from the sending unit's address as well.
                    if (!knownCredential)
                    {
                        knownCredential = (DataProvider.ExecuteScalar(strQueryKnownCredentialSN, new SqlParameter("@CardNumber", (long)cardPinOrCodeNumber), new SqlParameter("@SerialNumber", (long)EUI64MAC.MacAddressToSerialNumber(deviceAddress))) == 1);
                    }
                }
                else
                {
                    _logger.ErrorFormat(Lang.LoadStringParam(StringId.IDS_HEX_DATA_CONVERSION_ERROR), HexFunctions.ByteArrayToHexEncStr(credentials));
                }

                _logger.InfoFormat(Lang.LoadStringParam(StringId.IDS_CARDCODE_KNOWN), cardPinOrCodeNumber, knownCredential);
            }
            catch (System.FormatException)
            {
                _logger.WarnFormat(Lang.LoadStringParam(StringId.IDS_MESSAGE_DATA_CONVERSION_FAILURE), HexFunctions.ByteArrayToHexEncStr(data));
            }

            return knownCredential;
        }

        /// <summary>
        /// Update a Nano on the database.
        /// </summary>
        /// <param name="channelMacAddress">MAC address of the channel with which the Nano communicates</param>
        /// <param name="nanoAddress">Nano's MAC address</param>
        /// <param name="acuType">ACU type i.e. R2W or C4</param>
        private void UpdateNanoOnDb(EUI64MAC channelMacAddress, UInt64 nanoAddress, byte acuType)
        {
            // refresh the siteId 
            uint channelSiteId = channelMacAddress.SerialNumber;

            // Both the stored address and the site id are the 32-bit serial numbers, not the full
            // 64-bit MAC.
            EUI64MAC nanoMacAddress = new EUI64MAC(nanoAddress);

            Net2Notification updateNano = new Net2Notification(NOTIFICATION_TYPE.UPDATE_ALV_NANO);

            // got site id for nano (aircomms site id is the only thing we can rely on at this stage)
            SqlParameter[] updateNanoParameters = new SqlParameter[]
            {
                    // MAC ADDRESS OF THE NANO
                    new SqlParameter("@Address", System.Data.SqlDbType.Int) { Value = nanoMacAddress.SerialNumber },
                    // SITE ID OF THE CHANNEL CURRENTLY CONNECTED TO
                    new SqlParameter("@SiteId", System.Data.SqlDbType.Int) { Value = channelSiteId },
                    new SqlParameter("@HW_Type", System.Data.SqlDbType.TinyInt) { Value = acuType },
            };
            UpdateNanoInDb(updateNanoParameters);

            RaiseNet2EventNotificationEvent(updateNano);

            _logger.InfoFormat(Lang.LoadStringParam(StringId.IDS_ALV_NANO_FOUND), EUI64MAC.AddressToFormattedValue(nanoAddress), channelSiteId);
        }

        /// <summary>
        /// Add a Nano to the database.
        /// </summary>
        /// <param name="channelMacAddress">MAC address of the channel with which the Nano communicates</param>
        /// <param name="nanoAddress">Nano's MAC address</param>
        /// <param name="acuType">ACU type i.e. R2W or C4</param>
        private void AddNanoToDb(EUI64MAC channelMacAddress, UInt64 nanoAddress, byte acuType)
        {
            // refresh the siteId 
            uint channelSiteId = channelMacAddress.SerialNumber;

            EUI64MAC nanoMacAddress = new EUI64MAC(nanoAddress);

            // Uses the same notification type as an update, so listeners cannot tell an added unit
            // from an updated one.
            Net2Notification addNano = new Net2Notification(NOTIFICATION_TYPE.UPDATE_ALV_NANO);

            // got site id for nano (aircomms site id is the only thing we can rely on at this stage)
            SqlParameter[] addNanoParameters = new SqlParameter[]
            {
                    // MAC ADDRESS OF THE NANO
                    new SqlParameter("@Address", System.Data.SqlDbType.Int) { Value = nanoMacAddress.SerialNumber },
                    new SqlParameter("@Data", System.Data.SqlDbType.NVarChar, (int)AddNano.NAME)
                    {
                        Value = Lang.LoadStringParam(StringId.IDS_SN_ACU, nanoMacAddress.SerialNumber.ToString(CultureInfo.InvariantCulture))
                    },
                    new SqlParameter("@DisplayData", System.Data.SqlDbType.NVarChar, (int)AddNano.NAME)
                    {
                        Value = Lang.LoadStringParam(StringId.IDS_SN_ACU, nanoMacAddress.SerialNumber.ToString(CultureInfo.InvariantCulture)) +
                        Translations.SPACE_HYPHEN_SPACE +
                        Lang.LoadString(StringId.IDS_NEW_ALV_NANO) +
                        Translations.CLOSE_BRACKET
                    },
                    // SITE ID OF THE CHANNEL CURRENTLY CONNECTED TO
                    new SqlParameter("@SiteId", System.Data.SqlDbType.Int) { Value = channelSiteId },
                    new SqlParameter("@HW_Type", System.Data.SqlDbType.TinyInt) { Value = acuType },
                    new SqlParameter("@Type", System.Data.SqlDbType.Bit) { Value = 0 },
            };

            UpdateNanoInDb(addNanoParameters);

            RaiseNet2EventNotificationEvent(addNano);

            _logger.InfoFormat(Lang.LoadStringParam(StringId.IDS_NEW_ALV_NANO_FOUND), EUI64MAC.AddressToFormattedValue(nanoAddress), channelSiteId);
        }

        /// <summary>
        /// Check to see if AirComms should be interested in this message type.
        /// </summary>
        /// <param name="channelMacAddress">MAC address that the channel is running on</param>
        /// <param name="e">Net2NanoEventArgs containing the message and the MAC address of the Nano that sent it</param>
        /// <returns>true if AirComms should be!! interested</returns>
        private bool PrefilterNanoMessages(EUI64MAC channelMacAddress, Net2NanoMessageEventArgs e, bool commissionModeEnabled)
        {
            // Stays false unless a branch below explicitly accepts the message. The caller drops
            // anything not accepted.
            bool process = false;

            // Only addresses with the expected prefix are handled
            if (EUI64MAC.AddressToFormattedValue(e.Net2NanoEvent.Address).Substring(0,"00:00".Length).Equals("00:00"))
            {
                // Not an address we know .. maybe add it to our list so we know about it
                if (!ContainsKey(e.Net2NanoEvent.Address))
                {
                    // are we in comissioning mode?
                    if (commissionModeEnabled)
                    {
                        // Lets check it is a request first as we know that we won't know about it
                        if (e.Net2NanoEvent.MsgType == MESSAGE_TYPE.REQUEST)
                        {
                            // need to retreive the card number from the received event
                            if (IsKnownCardPinOrCode(e.Net2NanoEvent.MessageData, e.Net2NanoEvent.Address, out uint cardPinOrCode))
                            {
                                // The serial number is the site identity used for both DB lookups.
                                EUI64MAC nanoMacAddress = null;

                                nanoMacAddress = new EUI64MAC(e.Net2NanoEvent.Address);

                                // test to see if an enumeration is underway
                                if (!Instance.EnumeratorRequested)
                                {
                                    // The unit is validated on the low 32 bits of its address
                                    // only.
                                    if (AuthoriseACUDealer.IsACUValid((uint)e.Net2NanoEvent.Address))
                                    {
                                        // create one (its enqueued - so should be processed before reacting to the next received message)
                                        Add(nanoMacAddress, channelMacAddress, AirCommsServer.GetSiteId());
                                        process = true;

                                        // The encryption key must be set straight after Add so the
                                        // first reply to this unit can be encrypted.
                                        Instance[nanoMacAddress.Value].SetEncryptionKey(e.Net2NanoEvent.EncryptionKey);
                                    }
                                }
                                else
                                {
                                    _logger.Info(strEnumerationUnderway);
                                }
                            }
                            else
                            {
                                _logger.DebugFormat(strUnknownCardNumber, e.Net2NanoEvent.Address, cardPinOrCode);
                            }
                        }
                        else
                        {
                            // get details for this nano
                            SqlParameter[] par = { new SqlParameter("@ACUId", System.Data.SqlDbType.Int) { Value = EUI64MAC.MacAddressToSerialNumber(e.Net2NanoEvent.Address) } };

                            // This is our counting query. Count will be >0 if the unkown Nano is already in our list
                            if (DataProvider.ExecuteScalar(strQueryNanoExist, par) == 0)
                            {
                                _logger.WarnFormat(strUnknownMessageType, e.Net2NanoEvent.MsgType, EUI64MAC.AddressToFormattedValue(e.Net2NanoEvent.Address), channelMacAddress.FormattedValue);
                                EUI64MAC nanoMacAddress = new EUI64MAC(e.Net2NanoEvent.Address);

                                if (!Instance.EnumeratorRequested)
                                {
                                    if (AuthoriseACUDealer.IsACUValid((uint)e.Net2NanoEvent.Address))
                                    {

                                        // lets pretend we know the Nano (its a pending request - we will have it later) - just don't go backwards and ask again.
                                        Add(nanoMacAddress, channelMacAddress, AirCommsServer.GetSiteId());

                                        Instance[nanoMacAddress.Value].SetEncryptionKey(e.Net2NanoEvent.EncryptionKey);

                                        process = true;

                                        // handle it as a request so that the Nano gets bound
                                        e.Net2NanoEvent.MsgType = MESSAGE_TYPE.REQUEST;
                                    }
                                }
                                else
                                {
                                    _logger.Info(strEnumerationUnderway);
                                }
                            }

                        }
                    }
                    else
                    {
                        _logger.InfoFormat(Lang.LoadStringParam(StringId.IDS_COMISSIONING_NANO), EUI64MAC.MacAddressToSerialNumber(e.Net2NanoEvent.Address));
                    }
                }
                else
                {
                    if (commissionModeEnabled)
                    {
                        // We do not expect to receive a request from an ACU on the network.
                        if (e.Net2NanoEvent.MsgType == MESSAGE_TYPE.REQUEST)
                        {

                            _logger.WarnFormat(Lang.LoadStringParam(StringId.IDS_UNEXPECTED_REQUEST), EUI64MAC.MacAddressToSerialNumber(e.Net2NanoEvent.Address));
                            // Let the filter think this has been handled.
                            return true;
                        }
                    }

                    // if the this Nano should be using another channel: update it and change which way the message will be passed onwards
                    if (channelMacAddress != null)
                    {
                        bool usingCorrectMAC = true;

                        // ACU Address correct for AirChannel or EventRequest?
                        if (e.Net2NanoEvent.MsgType >= MESSAGE_TYPE.SEND_EVENT)
                        {
                            IAirChannel usingChannel = this[e.Net2NanoEvent.Address].UsingAirChannel;

                            // Address binding correct
                            if (usingChannel == null)
                            {
                                _logger.WarnFormat(Lang.LoadStringParam(StringId.IDS_WRONG_AIR_CHANNEL), EUI64MAC.MacAddressToSerialNumber(e.Net2NanoEvent.Address));
                                usingCorrectMAC = false;
                            }
                            else
                            {
                                EUI64MAC macCheck = usingChannel.Eui64MacAddress;

                                if ((macCheck == null) || (macCheck.Value != channelMacAddress.Value))
                                {
                                    _logger.WarnFormat(Lang.LoadStringParam(StringId.IDS_EXPECTED_FROM_TO), EUI64MAC.MacAddressToSerialNumber(e.Net2NanoEvent.Address));
                                    usingCorrectMAC = false;
                                }
                            }
                        }

                        // The unit is rebound to the receiving channel only when its current
                        // binding is missing or differs. The new binding is made only if that
                        // channel is registered in AirChannels.
                        if (!usingCorrectMAC)
                        {
                            // if the frist part of this check is true - the Nano is somewhere on the ALV
                            // and not currently covered by our channel - lets believe it and hope the first part
                            // of the above check were not always true - and we are not competing with an ALV.
                            if (AirChannels.Instance.ContainsKey(channelMacAddress.Value))
                            {
                                _logger.InfoFormat(Lang.LoadStringParam(StringId.IDS_FROM_TO), EUI64MAC.MacAddressToSerialNumber(e.Net2NanoEvent.Address), EUI64MAC.MacAddressToSerialNumber(channelMacAddress.Value));
                                this[e.Net2NanoEvent.Address].UsingAirChannel = AirChannels.Instance[channelMacAddress.Value];
                            }
                            else
                            {
                                _logger.ErrorFormat(Lang.LoadStringParam(StringId.IDS_UNKNOWN_FROM_TO), EUI64MAC.MacAddressToSerialNumber(e.Net2NanoEvent.Address), EUI64MAC.MacAddressToSerialNumber(channelMacAddress.Value));
                            }
                        }

                        // Even with a correct channel, the message is processed only if the
                        // firmware check passes. The restrictedMode output is not used here.
                        if (this[e.Net2NanoEvent.Address].FirmwareVersionCheck(out bool restrictedMode))
                        {
                            process = true;
                        }
                    }
                }
            }
            else
            {
                _logger.WarnFormat(Lang.LoadStringParam(StringId.IDS_INVALID_ACU_ADDRESSS), EUI64MAC.AddressToFormattedValue(e.Net2NanoEvent.Address));
            }

            return process;
        }


        /// <summary>
        /// Delegate for incoming nano messages.
        /// </summary>
        /// <param name="sender">The IChannel object for which the handler was registered</param>
        /// <param name="net2NanoEventArg">Net2NanoEvent containing message</param>
        private void MessageHandler(object sender, Net2NanoMessageEventArgs net2NanoEventArg)
        {
            try
            {
                if (sender == null)
                {
                    throw new System.ArgumentNullException(ThreadName, strSenderNullMsg);
                }
                else if (net2NanoEventArg == null)
                {
                    throw new System.ArgumentNullException(ThreadName, strMessageNullMsg);
                }
                else if (net2NanoEventArg.Net2NanoEvent == null)
                {
                    throw new System.ArgumentNullException(ThreadName, strNanoEventNullMsg);
                }

                // The commissioning flag is read from the registry on every message, so turning it
                // on or off takes effect without a restart.
                bool commissionModeEnabled = RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(ZALLEREN_REGISTRY_KEY), COMMISSION_MODE);

                if (PrefilterNanoMessages(((IAirChannel)sender).Eui64MacAddress, net2NanoEventArg, commissionModeEnabled))
                {
                    // If we are in commissioning mode -- things change a little bit
                    // Just assume that the first thing we get is a request and that is how we 
                    // Get our link...with a bit of luck. Whilst commissioning... we did not add the sender (channel) to the channel list
                    // So we cant translate the message.
                    if ((net2NanoEventArg.Net2NanoEvent.MsgType == MESSAGE_TYPE.REQUEST) && commissionModeEnabled)
                    {
                        _logger.InfoFormat(Lang.LoadStringParam(StringId.IDS_ALV_SCV_COMMISSIONING), net2NanoEventArg.Net2NanoEvent.Address);

                        // This assumes the prefilter has added the unit and given it a channel. A
                        // null UsingAirChannel would throw here, and the outer catch would log it.
                        if (!this[net2NanoEventArg.Net2NanoEvent.Address].UsingAirChannel.Equals((IAirChannel)sender))
                        {
                            _logger.InfoFormat(Lang.LoadStringParam(StringId.IDS_ASSIGN_AIRCHANNEL), ((IAirChannel)sender).Eui64MacAddress.FormattedValue, ((IAirChannel)sender).Eui64MacAddress.SerialNumber);
                            this[net2NanoEventArg.Net2NanoEvent.Address].UsingAirChannel = (IAirChannel)sender;
                        }

                        // The database write and the timers are set up only after a successful
                        // bind. A failed bind only logs, and the next request tries again.
                        if (this[net2NanoEventArg.Net2NanoEvent.Address].Bind())
                        {
                            // At bind time WHILST IN COMMISSIONING MODE
                            // counters are RESET
                            _logger.InfoFormat(Lang.LoadStringParam(StringId.IDS_NANO_CONFIGURED), EUI64MAC.AddressToFormattedValue(net2NanoEventArg.Net2NanoEvent.Address));

                            // force one fresh Comms priority on commissioning to ensure all hardware gets bound time
                            _logger.InfoFormat(strGetCommsPriority, EUI64MAC.AddressToFormattedValue(net2NanoEventArg.Net2NanoEvent.Address));

                            AcuDetails acuDetails = new AcuDetails();

                            // GetAcuDetail supplies the hardware type written to the database. If
                            // it fails, the unit is bound but no database row is written and no
                            // timers start.
                            if (this[net2NanoEventArg.Net2NanoEvent.Address].GetAcuDetail(ref acuDetails))
                            {
                                SqlParameter[] par = new SqlParameter[]
                                {
                                new SqlParameter("@ACUId", System.Data.SqlDbType.Int) { Value = EUI64MAC.MacAddressToSerialNumber(net2NanoEventArg.Net2NanoEvent.Address) },
                                };

                                // This is our counting query. Count checks for the existance of a Nano
                                bool newNano = (DataProvider.ExecuteScalar(strQueryNanoExist, par) == 0);

                                if (newNano)
                                {
                                    AddNanoToDb(((IAirChannel)sender).Eui64MacAddress, net2NanoEventArg.Net2NanoEvent.Address, acuDetails.HwType);
                                }
                                else
                                {
                                    UpdateNanoOnDb(((IAirChannel)sender).Eui64MacAddress, net2NanoEventArg.Net2NanoEvent.Address, acuDetails.HwType);
                                }

                                this[net2NanoEventArg.Net2NanoEvent.Address].TimeSetOnBind = false;

                                // NANO2 units get the standard initial countdown. Every other type
                                // goes through the restricted online time with the value 3.
                                if (this[net2NanoEventArg.Net2NanoEvent.Address].Type == DAL.ACU_TYPE.NANO2)
                                {
                                    // we have more time, set channel first
                                    this[net2NanoEventArg.Net2NanoEvent.Address].SetOnlineStatusCountdown((uint)OnlineStatusCountdown.INITIAL_COUNTDOWN, net2NanoEventArg.Net2NanoEvent.Received);
                                }
                                else
                                {
                                    AirChannel.SetRestrictedOnlineTime(net2NanoEventArg.Net2NanoEvent.Address, net2NanoEventArg.Net2NanoEvent.Received, 3);
                                }

                                _logger.InfoFormat(strOnlineCountdownSet, net2NanoEventArg.Net2NanoEvent.Address);

                                // Call back works out the channel to query
                                if(this[net2NanoEventArg.Net2NanoEvent.Address].FirmwareVersionCheck(out bool restrictedMode))
                                {
                                    _logger.InfoFormat(Lang.LoadStringParam(StringId.IDS_ZERO_ONLINE_COUNTDOWN), EUI64MAC.MacAddressToSerialNumber(net2NanoEventArg.Net2NanoEvent.Address), EUI64MAC.AddressToFormattedValue(net2NanoEventArg.Net2NanoEvent.Address));
                                    // first time commisisoned from air to air - force a reinstate
                                    this[net2NanoEventArg.Net2NanoEvent.Address].RequestReinstate();
                                }
                            }
                            else
                            {
                                _logger.Error(strBindFailureMessage);
                            }
                        }
                        else
                        {
                            // we cant find the sender - but it might eventually work - just keep looking.
                            _logger.WarnFormat(Lang.LoadStringParam(StringId.IDS_UNKNOWN_AIRCHANNEL), EUI64MAC.AddressToFormattedValue(net2NanoEventArg.Net2NanoEvent.Address));
                        }
                    }
                    else if (net2NanoEventArg.Net2NanoEvent.MsgType == MESSAGE_TYPE.SEND_EVENT)
                    {
                        HandleNewNanoEvents(net2NanoEventArg.Net2NanoEvent.Address,
                            net2NanoEventArg.Net2NanoEvent.MessageData,
                            net2NanoEventArg.Net2NanoEvent.CrcFlash,
                            net2NanoEventArg.Net2NanoEvent.CrcEeprom,
                            net2NanoEventArg.Net2NanoEvent.Received);
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
            }
        }

        /// <summary>
        /// Static function to compute an array of event records from the message data of a 'New Event' message from the Nano.
        /// </summary>
        /// <param name="data">Byte array of message data</param>
        /// <returns>An array of EventRecords</returns>
        private static IEnumerable<EventRecord> ExtractEventRecords(byte[] data)
        {
            // Each record is 12 bytes after a 3-byte header, so 27 bytes gives (27-3)/12 = 2
            // records. Trailing bytes short of a full record are dropped. Data shorter than 3
            // bytes gives a negative count, and creating the array then throws.
            int numEvents = (data.Length - 3) / 12;
            EventRecord[] ret = new EventRecord[numEvents];

            for (int i = 0; i < numEvents; i++)
            {
                byte[] eventData = new byte[12];
                // Record i starts at offset 3 + i*12, so the second record starts at 15 and ends
                // at 26.
                System.Array.Copy(data, 3 + (i * 12), eventData, 0, 12);
                ret[i] = new EventRecord();
                ret[i].SetFromByteArray(eventData);
                _logger.DebugFormat(Lang.LoadStringParam(StringId.IDS_SEQUENCE_ID_EVENT), ret[i]._sequenceID);
            }

            return ret;
        }
    }
}
