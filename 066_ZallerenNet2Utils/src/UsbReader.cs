/*
 * Sends encoded commands to a HID reader as output reports and waits for each answer. SendMessage
 * encodes the command, clears the shared _replyReceived flag, resets _readEvent, writes the
 * report, then blocks for up to 300 ms. HandleDataReceived is the override that handles incoming
 * reports. It drops the first byte and decodes the rest. When decoding succeeds, it stores the
 * result in _reply, sets the flag and signals the event. Dispose closes and nulls the event, so
 * SendMessage must not run after it.
 */
using log4net;
using Zalleren.Net2.Utils.UsbReaderSupport;
using System;
using System.Threading;

namespace Zalleren.Net2.Utils
{
    public class UsbReader : HIDDevice
    {
        public AutoResetEvent _readEvent;
        public bool _replyReceived;
        public usbReaderData _reply;
        public delegate void UsbDataReceivedHandler(usbReaderData args);
        public event UsbDataReceivedHandler OnDataReceived;

        public const int ZALLEREN_USB_DESKTOP_READER_PRODUCT_ID = 0x01;

        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public override InputReport CreateInputReport()
        {
            return new UsbReaderInputReport();
        }

        protected override void HandleDataReceived(InputReport oInRep)
        {
            usbReaderData oReplyBuffer = null;
            // The copy is one byte shorter than the report. For a 9-byte buffer, input holds bytes
            // 1 to 8.
            byte[] input = new byte[oInRep.Buffer.Length - 1];
            Array.Copy(oInRep.Buffer, 1, input, 0, input.Length);

            oReplyBuffer = new usbReaderData();
            if (oReplyBuffer.DecodeMessage(input))
            {
                _reply = oReplyBuffer;
                _replyReceived = true;
                _readEvent.Set();
            }
            else
            {
                // A failed decode leaves _replyReceived unchanged and does not signal the event,
                // so a waiting sender keeps waiting.
                _reply = null;
            }

            // Handlers receive oReplyBuffer even when decoding failed, while _reply is then null.
            if (!(OnDataReceived != null))
            {
                return;
            }
            else { OnDataReceived(oReplyBuffer); }
        }

        protected override void Dispose(bool bDisposing)
        {
            if ((_readEvent != null))
            {
                _readEvent.Close();
                // Nulling the event lets a repeated Dispose skip the Close.
                _readEvent = null;
            }

            _reply = null;
            base.Dispose(bDisposing);
        }

        public void SendReport(byte[] data)
        {
            UsbReaderOutputReport oOutRep;

            oOutRep = new UsbReaderOutputReport(this);
            oOutRep.sendReport(data);

            try
            {
                Write(oOutRep);
            }
            catch (HIDDeviceException hidex)
            {
                _logger.Warn("Error sending USB Command", hidex);
            }
        }

        /// <summary>
        /// Sends a secure (masked) message; see SendMessage(BOARD_CMD, byte[], bool).
        /// </summary>
        public bool SendMessage(BOARD_CMD cmd, byte[] message)
        {
            return SendMessage(cmd, message, true);
        }

        public bool SendMessage(BOARD_CMD cmd, byte[] message, bool secure)
        {
            byte[] input;
            UsbReaderOutputReport oOutRep;
            usbReaderData usbMessage;

            oOutRep = new UsbReaderOutputReport(this);

            usbMessage = new usbReaderData();
            message = usbMessage.EncodeMessage((byte)cmd, message, secure);

            {
                // Byte 0 stays zero and the encoded message starts at byte 1. A message longer
                // than BufferLength minus one makes Array.Copy throw.
                input = new byte[oOutRep.BufferLength];
                input[0] = 0;
                Array.Copy(message, 0, input, 1, message.Length);

                // Clearing these before the write stops an earlier reply from ending this wait.
                _replyReceived = false;
                _readEvent.Reset();
                oOutRep.sendReport(input);

                try
                {
                    Write(oOutRep);
                }
                catch (HIDDeviceException hidex)
                {
                    _logger.Warn("Error sending USB Command", hidex);
                }

                // Write errors are only logged, so a failed write ends as a timeout and a false
                // result.
                _readEvent.WaitOne(300, false);

                // check that we received a reply
                _logger.Debug("Usb Reader done waiting for reply");
                if (!_replyReceived)
                {
                    _logger.InfoFormat("Usb Reader did not receive a reply for command {0}", cmd);
                }
            }

            // The result only reports whether a decoded reply arrived. The reply itself is read
            // from _reply.
            return _replyReceived;
        }

        public UsbReader():base()
        {
            // The event starts unsignaled, so the first wait blocks until a reply arrives.
            _readEvent = new AutoResetEvent(false);
        }
    }
}
