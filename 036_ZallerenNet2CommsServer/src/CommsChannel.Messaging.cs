using log4net;
using Zalleren.Net2.Comms.N2CE;
using Zalleren.Net2.CommsServer.DataAccess;
using Zalleren.Net2.CommsServer.Exceptions;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Zalleren.Net2.CommsServer
{
    public abstract partial class CommsChannel : ICommsChannel, IDisposable
    {
        /// <summary>
        /// Create the message for the Comms Server Messages Queue for Serial and
        /// Remote encrypted messages.
        /// </summary>
        private byte[] CreateEncryptedMessage(INet2Message outboundMsg)
        {
            // CounterValue is fixed for now
            uint counterValue = 0x01;

            // The clone keeps the caller's message unchanged while the last two bytes are dropped,
            // so only the first Length - 2 bytes are encrypted.
            var messageCopy = (byte[])outboundMsg.Message.Clone();
            var tempMessageHolder = new byte[messageCopy.Length - 2];
            // A key is fetched and set only when none is set yet; if setting it fails, null is
            // returned for Write.
            if (!AssociatedACUs[outboundMsg.Address].EncryptionLibrary.IsKeySet)
            {
                _logger.Info("No encryption key set in N2CE");
                var encryptionKey = RequestEncryptionKey(outboundMsg.Address);
                if (!AssociatedACUs[outboundMsg.Address].EncryptionLibrary.SetKey(ref encryptionKey))
                {
                    _logger.Info($"N2CE.SetKey did not return 0, therefore encryption key was not set for ACUAddress {outboundMsg.Address}. Encryption will be aborted for this firmware update.");
                    return null;
                }
            }
            // Copy message to temp holder code.
            Array.Copy(messageCopy, 0, tempMessageHolder, 0, tempMessageHolder.Length);
            // Encrypt the message
            AssociatedACUs[outboundMsg.Address].EncryptionLibrary.EncryptPacket(ref tempMessageHolder, ref counterValue);

            // Both branches return the same buffer; the check only decides whether to log that it
            // was not encrypted.
            if (AssociatedACUs[outboundMsg.Address].EncryptionLibrary.IsEncrypted(ref tempMessageHolder))
            {
                return tempMessageHolder;
            }
            else
            {
                _logger.Info($"Message not encrypted function code: {outboundMsg.FunctionCode}");
                return tempMessageHolder;
            }
        }

        /// <summary>
        /// Send a message to the Net2 system and ensure its response is valid
        /// </summary>
        /// <param name="outboundMsg">The message to send to Net2</param>
        /// <returns>Net2Message The message received back from Net2. Null if message not sent successfully</returns>
        public INet2Message SendMessage(INet2Message outboundMsg, out uint messageSendAttempts)
        {
            int timeoutCount = 0;
            messageSendAttempts = 0;
            _logger.Debug("(SendMessage)");

            INet2Message inboundMsg = null;

            if (outboundMsg.Address != 0) // unicast message
            {
                bool sendMessage;
                do
                {
                    DateTime messageSendTimeout;
                    _receivedETX = false;
                    sendMessage = false;
                    timeoutCount = 0;
                    // Up to 13 sends in all; the post-increment means the counter reads 13 after
                    // the last allowed send, and it carries over whenever the outer loop
                    // starts another pass.
                    while (!_receivedETX && messageSendAttempts++ < 13)
                    {
                        _logger.InfoFormat("__ Send fnc:{0} to addr:{1} via cha:{2}. msg:{3}", outboundMsg.FunctionCode, outboundMsg.Address, _channelId, outboundMsg.DataHexEncoded);

                        if (!IsEncryptedFunctionCode(outboundMsg.FunctionCode))
                        {
                            Write(outboundMsg);
                            _logger.InfoFormat("Unencrypted function code: {0}, sent to ACU.", outboundMsg.FunctionCode);
                        }
                        else
                        {
                            // An encrypted code is sent in plain form when the device does not
                            // need encryption or has no encryption library.
                            if (IsEncryptionRequiredByDevice(_associatedACUs[outboundMsg.Address]) && _associatedACUs[outboundMsg.Address].EncryptionLibrary != null)
                            {
                                Write(CreateEncryptedMessage(outboundMsg));
                                _logger.InfoFormat("Encrypted Function code: {0}, sent to ACU", outboundMsg.FunctionCode);
                            }
                            else
                            {
                                Write(outboundMsg);
                                _logger.InfoFormat("Encrypted Function code: {0}, sent as Normal Function code, will throw exception at ACU", outboundMsg.FunctionCode);
                            }
                        }

                        // GetExtendedAcuStatus gets no wait at all; SendMessage returns null
                        // straight after the first send.
                        if (outboundMsg.FunctionCode != FunctionCodes.GetExtendedAcuStatus) //* Don't wait for response to this function code - expected timeout from the server
                        {
                            if (outboundMsg.FunctionCode == FunctionCodes.SetSerialAddress)
                            {
                                // SetSerialAddress waits 500 ms plus the network delay, every
                                // other code waits 1000 ms plus the delay; the ETX flag is checked
                                // every 50 ms.
                                messageSendTimeout = DateTime.Now.AddMilliseconds(500 + _networkDelayCoefficientMs);
                            }
                            else
                            {
                                messageSendTimeout = DateTime.Now.AddMilliseconds(1000 + _networkDelayCoefficientMs);
                            }
                            _logger.Info("Sleeping.....");
                            while (!_receivedETX)
                            {
                                Thread.Sleep(50);
                                if (DateTime.Now.CompareTo(messageSendTimeout) > 0)//* timeout, no response from Acu
                                {
                                    timeoutCount++;
                                    _logger.Info("timeout!");
                                    break;
                                }
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    _logger.InfoFormat("Send timeout... {0}, attempts:{1} extratimeout:{2}", _receivedETX, messageSendAttempts, timeoutCount);
                    if (_receivedETX)
                    {
                        _logger.Info("About to call _net2ReceievedMessages.CreateList()");
                        try
                        {
                            _net2ReceievedMessages.CreateList(_inBuffer, _totalBytesRead, CreateEncryptedAcuDictionary());
                        }
                        catch (MessageDecryptionFailedException)
                        {
                            inboundMsg = null;
                            sendMessage = true;
                            HandleAuthenication(outboundMsg.Address);
                            // The key has just been reset for this address, so another pass
                            // with the remaining sends is made with the new key.
                            continue;
                        }
                        
                        if (_net2ReceievedMessages.Count > 0)
                        {
                            // Get first net2 message - we may have just sent a message that the ACU did not process
                            // and returned an acu disconnected message
                            if (_net2ReceievedMessages.Any(x => x.FunctionCode == FunctionCodes.HostReportAcuDisconnected))
                            {
                                // A HostReportAcuDisconnected reply is treated as acked but still
                                // sets sendMessage, so the same message is sent again after
                                // re-authentication.
                                inboundMsg = _net2ReceievedMessages.First(x => x.FunctionCode == FunctionCodes.HostReportAcuDisconnected);
                            }
                            else
                            {
                                inboundMsg = _net2ReceievedMessages.First.Value;
                            }

                            _logger.InfoFormat("Received {0} from address:{1} via cha:{2}. msg:{3}", inboundMsg.FunctionCode, inboundMsg.Address, _channelId, inboundMsg.DataHexEncoded);

                            // A reply counts as an acknowledgement when it is a host-reported
                            // disconnect, when its function code is the sent code plus 128 (for
                            // example 5 is answered by 133), or when a SoftwareReset is answered
                            // by either disconnected handshake reply.
                            if (inboundMsg.FunctionCode == FunctionCodes.HostReportAcuDisconnected || inboundMsg.FunctionCode == (FunctionCodes)((int)outboundMsg.FunctionCode + 128)
                                || (outboundMsg.FunctionCode == FunctionCodes.SoftwareReset && (inboundMsg.FunctionCode == FunctionCodes.AcuDisconnectedHanshakeOrStatusReponse || inboundMsg.FunctionCode == FunctionCodes.ExtendedAcuDisconnectedHandshakeOrStatusReponse)))
                            {
                                inboundMsg.AckReceived = true;

                                //if we have sent over the wrong key/ CN mismatch, then the acu will establish comms unencrypted.
                                if (inboundMsg.FunctionCode == FunctionCodes.AcuReportsAcuDisconnected && outboundMsg.FunctionCode != FunctionCodes.SetSerialAddress && outboundMsg.FunctionCode != FunctionCodes.DataDownload && outboundMsg.FunctionCode != FunctionCodes.SetEncryptionKey)
                                {
                                    sendMessage = true;
                                }
                                if (inboundMsg.FunctionCode == FunctionCodes.HostReportAcuDisconnected)
                                {
                                    sendMessage = true;
                                    if (AssociatedACUs[inboundMsg.Address].EncryptionLibrary != null)
                                    {
                                        HandleAuthenication(inboundMsg.Address);
                                    }
                                }

                                // This check runs after the ack flags are set, so the exception
                                // reaches the caller and the input buffer is not cleared.
                                if (inboundMsg.FunctionCode == FunctionCodes.EncryptedAcuDisconnectedHandshakeOrStatusReponse)
                                {
                                    throw new CommandNotEncryptedException();
                                }   
                            }
                            else
                            {
                                _logger.WarnFormat("FnCode:{0} is an unexpected response from Net2, dont consider this message to have been acked", inboundMsg.FunctionCode);
                                inboundMsg.AckReceived = false;
                            }

                            if (inboundMsg.AckReceived)
                            {
                                // The input buffer is cleared only on an acknowledged reply;
                                // otherwise its bytes stay for whatever reads it next.
                                ClearInBuffer();
                            }

                            // Any parsed reply, acked or not, resets the poll miss count.
                            _pollsWithoutResponse = 0;
                        }
                        else
                        {
                            _logger.WarnFormat("Expected response but received zero messages. {0} messages detected", _net2ReceievedMessages.Count);
                            inboundMsg = null;
                            sendMessage = true;
                        }
                    }
                    else
                    {
                        _logger.WarnFormat("FnCode:{0} never received at expected address:{1}", outboundMsg.FunctionCode, outboundMsg.Address);
                        inboundMsg = null;
                        sendMessage = true;
                    }
                }
                while (messageSendAttempts < 13 && sendMessage);

                // Only a pass that ran out of sends throws; a pass that ends with a good reply
                // returns that reply even if earlier passes failed.
                if (messageSendAttempts >= 13)
                {
                    _logger.WarnFormat("SendMessage failed to send FnCode:{0} to address:{1} after {2} attempts", outboundMsg.FunctionCode, outboundMsg.Address, messageSendAttempts);
                    throw new AcuUnavailableException(outboundMsg.Address) { MessageSendCount = messageSendAttempts };
                }
            }
            else  // broadcast message
            {
                // Broadcasts are never retried and never wait for a reply; the caller gets an
                // empty message marked not acked.
                BroadCast(outboundMsg);
                inboundMsg = new Net2Message();
                inboundMsg.AckReceived = false;
            }

            return inboundMsg;
        }

        /// <summary>
        /// Handles Serial and Remote Authentication requests during Encrypted Communications
        /// PortReader passes the N2CE to the ACUs, however Non-Serial Channels is expected to handle authentication
        /// so it necessary to override this function to handle it.
        /// N2CE overload of ACU DataMembers - wont be possible as Encrypted information must not be constant stored like this
        /// </summary>
        private bool HandleAuthenication(uint address)
        {
            // Used both after a failed decryption and after a host-reported disconnect, so the
            // ACU's library gets a freshly requested key.
            var encryptionKey = RequestEncryptionKey(address);
            _logger.Info($"N2CE.SetKey called for ACUAddress {address}");
            var successfulKeySet = AssociatedACUs[address].EncryptionLibrary.SetKey(ref encryptionKey);
            if (!successfulKeySet)
            {
                _logger.Info($"N2CE.SetKey did not return 0, therefore encryption key was not set for ACUAddress {address}. Encryption will be aborted.");
            }
            return successfulKeySet;
        }

        /// <summary>
        /// Create an ACU Dictionary of mapped N2CE cores to a variable to be passed to net2 Messages for encryption handling
        /// </summary>
        public Dictionary<uint, IN2CE> CreateEncryptedAcuDictionary()
        {
            // Built anew on each call, so ACUs added or removed later are seen by the next
            // receive.
            Dictionary<uint, IN2CE> mappedN2CEToAcus = new Dictionary<uint, IN2CE>();
            foreach (KeyValuePair<uint, ACU> item in AssociatedACUs)
            {
                mappedN2CEToAcus.Add(item.Key, item.Value.EncryptionLibrary);
            }
            return mappedN2CEToAcus;
        }

        /// <summary>
        /// Send a message to the Net2 system and ensure its response is valid
        /// Take into account the number of retries
        /// </summary>
        /// <param name="net2FWMsg">The message to send to Net2</param>
        /// <returns>Net2Message The message received back from Net2. Null if message not sent successfully</returns>
        public Net2FirmwareMessage SendFirmwareMessage(Net2FirmwareMessage net2FWMsg, uint sendAttempts)
        {
            Net2FirmwareMessage responseMessage = null;
            // Tries stop once a reply is kept; only the first reply with
            // data is returned.
            for (int loopcount = 0; loopcount < sendAttempts; loopcount++)
            {
                Net2FirmwareMessage reply = SendFirmwareMessage(net2FWMsg);
                if (responseMessage == null && reply != null && reply.Data != null)
                {
                    responseMessage = reply;
                    break;
                }
                if (sendAttempts > 1)
                {
                    _logger.WarnFormat("Retrying send of FW message>> iteration:{0}", sendAttempts);
                    Thread.Sleep(2);
                }
            }

            return responseMessage;
        }
        
        /// <summary>
        /// Send a message to the Net2 system and ensure its response is valid
        /// </summary>
        /// <param name="net2FWMsg">The message to send to Net2</param>
        /// <returns>Net2Message The message received back from Net2. Null if message not sent successfully</returns>
        public Net2FirmwareMessage SendFirmwareMessage(Net2FirmwareMessage net2FWMsg)
        {
            long timeoutTicks;
            int waitTimeMs;
            long deadlineTicks = 0;
            int attempts = 0;

            if (net2FWMsg == null)
            {
                throw new ArgumentNullException("net2FWMsg", "Parameter cannot be null");
            }

            _logger.DebugFormat("(SendfirmwareMessage) {0}", net2FWMsg.MsgType);

            // Between checks the wait is one hundredth of the firmware reply timeout.
            waitTimeMs = FIRMWARE_REPLY_TIMEOUT / 100;
            // AcuTransferStart waits only 128 ms plus the network delay; other firmware messages
            // wait the full reply timeout plus the delay.
            if (net2FWMsg.MsgType == Net2FirmwareMessageType.AcuTransferStart)
            {
                timeoutTicks = (128 + _networkDelayCoefficientMs) * TimeSpan.TicksPerMillisecond;
            }
            else
            {
                timeoutTicks = (FIRMWARE_REPLY_TIMEOUT + _networkDelayCoefficientMs) * TimeSpan.TicksPerMillisecond;
            }

            Net2FirmwareMessage inboundMsg = null;

            try
            {
                // Expecting a single response unless specifically mentioned later
                _expectingSingleResponse = true;

                // Prepare the inbound buffer for receiving data
                ClearInBuffer();
                // The buffer and ETX flag are reset once before the loop, so a reply to any
                // earlier try can still be parsed on a later one.
                _receivedETX = false;
                
                // The post-increment allows RequestedRetryCount + 1 sends in all, for example 3
                // sends when the retry count is 2.
                while (!_receivedETX && attempts++ <= net2FWMsg.RequestedRetryCount)
                {
                    DateTime sendTime = DateTime.Now;
                    _logger.DebugFormat("Time now {0}, timeout at {1}, operation is {2}ms", deadlineTicks, timeoutTicks, deadlineTicks - timeoutTicks);
                    // The deadline is set from this send's time, so every retry gets the full
                    // timeout.
                    deadlineTicks = sendTime.Ticks + timeoutTicks;
                    Write(net2FWMsg.Message);

                    // give a little tome to receive any USB response from Net2
                    while (DateTime.Now.Ticks <= deadlineTicks)
                    {
                        if (_receivedETX)
                        {
                            // An ETX alone is not enough; the buffer must parse as a reply to this
                            // message or waiting goes on until the deadline.
                            if (Net2FirmwareMessage.TryParseResponse(net2FWMsg, _inBuffer, _totalBytesRead, out inboundMsg))
                            {
                                break;
                            }
                        }
                        Thread.Sleep(waitTimeMs);
                    }
                }


                if (inboundMsg != null)
                {
                    _logger.DebugFormat("Data received {0} stating data {1} plus data {2}", inboundMsg.MsgType, inboundMsg.Data, inboundMsg.PlusData);
                }
                else
                {
                    string receivedMessage = string.Empty;
                    if (_totalBytesRead > 0)
                    {
                       var receivedAsBuffer = new byte[_totalBytesRead];
                       Array.Copy(_inBuffer, receivedAsBuffer, _totalBytesRead);
                       receivedMessage = HexFunctions.ByteArrayToHexEncStr(receivedAsBuffer);
                    }
                    _logger.DebugFormat("Timeout SendFirmwareMessage(), received {0}, attemts {1}, Channel command {2}, Channel Reply (Hex) {3}", 
                                        _receivedETX, attempts, HexFunctions.ByteArrayToHexEncStr(net2FWMsg.Message), receivedMessage);
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and turned into a null reply, the same result a timeout gives.
                _logger.Error("*****EXCEPTION*** Send failed message not sent or no response received.", exc);
                inboundMsg = null;
            }

            return inboundMsg;
        }

        /// <summary>
        /// Tell the communications method to do a Detect.
        /// </summary>
        public void Detect()
        {
            _logger.InfoFormat("Detect Requested for channel {0}", _channelId);
            _detectRequested = true;
        }
        /// <summary>
        /// Tell the communication method to update the firmware of its ACUs
        /// </summary>
        public void UpdateFirmware()
        {
            _logger.InfoFormat("Firmware update requested for ACU {0}", ID);

            // Any earlier cancel is cleared before the request flag is set.
            _cancelFirmwareUpdate = false;
            _firmwareUpdateRequested = true;
        }

        /// <summary>
        /// Remove the ACU from the list of ACUs associated with this channel
        /// </summary>
        /// <param name="addrs">Address of the ACU to remove from channel</param>
        public void RemoveACU(uint addrs)
        {
            _associatedACUs.Remove(addrs);
        }
        private void CreateAssociatedACUs()
        {
            // Events are unhooked before the old set is dropped so handlers are not left on ACUs
            // no longer held here.
            if (_associatedACUs != null)
            {
                UnregisterForACUEvents();
                _associatedACUs.Clear();
                _associatedACUs = null;
            }

            _associatedACUs = new ACUs();

            // The DAO fills _associatedACUs through this channel, which is why a new empty set
            // must exist first.
            CommsChannelDAO.GetACUsFromDB(this);

            // Make sure that if polling is required then all ACUs have a polling slot assigned
            // Check for new polling slots
            foreach (ACU acu in _associatedACUs.Values)
            {
                // An ACU with a polling slot below 1 has none yet; it is given one and added to
                // the database.
                if (acu.PollingSlot < 1)
                {
                    ACUDAO.AssignPollingSlot(acu);

                    //ADD ACU TO DB
                    ACUDAO.AddACUToDatabase(acu);
                }

                // Only ACUs that need encryption get an encryption library; others keep whatever
                // they had, which SendMessage checks for null.
                if (IsEncryptionRequiredByDevice(acu))
                {
                    acu.EncryptionLibrary = new N2CEWrapper(acu.Address);
                }
            }
        }
        private void MarkNonResponsiveACUsAsOfflineInDB()
        {
            foreach (ACU acu in _associatedACUs.Values)
            {
                // Only ACUs that did not answer the last detect are changed; ones that did answer
                // are not set back online here.
                if (!acu.RespondedToLastDetect)
                {
                    acu.Online = false;
                }
            }
        }

        /// <summary>
        /// Checks for an ACU in download mode with a particular address
        /// </summary>
        private bool IsACUReallyInDownloadMode(uint acuAddress)
        {
            var isDownloadMode = false;
            IDictionary<uint, AcuInDownloadMode> inDownloadMode = AddressOfACUsInDownloadMode(out uint acusWithBadReplies, AttemptsToConfirmInDownloadMode);
            // The answer is yes only when exactly one ACU reports download mode, its serial number
            // equals the address, and the bad replies do not exceed the accepted limit.
            if (inDownloadMode.Count == 1)
            {
                if (inDownloadMode.Values.First().serialNumber == acuAddress && acusWithBadReplies <= _acceptableNumberCorruptedMsgs)
                {
                    isDownloadMode = true;
                }
            }

            _logger.DebugFormat("ACU {0} in download mode:{1}", acuAddress, isDownloadMode);

            return isDownloadMode;
        }

        private bool IsACUReallyInNormalMode(uint acuAddress)
        {
            return IsACUReallyInNormalMode(acuAddress, 1);
        }
    }
}
