/*
 * Drives fingerprint readers over TCP, and optionally a USB scanner, to enroll fingers, copy
 * templates between a reader and a work item, store them in a SQL Server database and delete them
 * from numbered slots. Each public operation opens its own DeviceConnection, builds a Commands
 * object sized from the reader's revision, runs a fixed sequence of reader calls, treats any
 * negative result as failure, and closes the connection in a finally block. Only fingerprint
 * enrollment is serialized through the shared static lock. It chooses between capture on the
 * reader itself and upload of images from the USB scanner. Both enrollment paths reserve a slot
 * through EnrolPrepare, take two samples three seconds apart, raise FingerPrintImageReady for each
 * sample, finalize the template and write the slot's enumeration record. Negative reader codes are
 * turned into TelbenorReaderStatus values by ConvertErrorCodeToClientReaderStatus.
 */
namespace Zalleren.Net2.TelbenorReaderComms
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Reflection;
    using System.Threading;
    using Telbenor.Base;
    using log4net;

    using Zalleren.Net2.TelbenorReaderInterfaces;

    /// <summary>
    /// Provides methods to work with telbeNor Readers.
    /// </summary>
    public static class ReaderComms
    {
        /// <summary>
        /// The log
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// telbeNor communications channel.
        /// </summary>
        private enum TelbeNorCommsChannel
        {
            /// <summary>
            /// All channels.
            /// </summary>
            AllChannels = 0
        }

        /// <summary>
        /// The finger print image ready delegate
        /// </summary>
        public static event EventHandler<TelbenorFingerprintImageArgs> FingerPrintImageReady;

        /// <summary>
        /// The object lock
        /// </summary>
        private static object _objLock;

        /// <summary>
        /// Initializes static members of the <see cref="ReaderComms"/> class.
        /// </summary>
        static ReaderComms()
        {
            // Created once for the life of the process. EnrollFingerprint locks on it, so at most
            // one enrollment runs at a time. The other public methods never take this lock.
            _objLock = new object();
            UseEthernetReader = false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use ethernet reader].
        /// <c>true</c> if [use ethernet reader]; otherwise, <c>false</c>.
        /// </summary>
        public static bool UseEthernetReader { get; set; }

        /// <summary>
        /// Determines whether [is lumi USB device present].
        /// </summary>
        /// <returns>True if [is lumi USB device present] otherwise returns false.</returns>
        public static bool IsLumiUSBDevicePresent()
        {
            // Delegates to UnsafeMethods.FindLumiUSBDevice, which is the same presence check that
            // the USB enrollment path runs before it opens a capture context.
            return UnsafeMethods.FindLumiUSBDevice();
        }

        /// <summary>
        /// Gets the index of the slot ids by user.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        /// <returns>Slot identifier.</returns>
        public static ushort[] GetSlotIdsByUserId(TelbenorReaderWorkItem workItem)
        {
            // Stays false unless TcpConnect succeeds, so the finally block closes only a
            // connection that actually opened.
            bool isConnectedToReader = false;
            DeviceConnection telbeNorConn = new DeviceConnection();

            try
            {
                // The reader's address, port, password and device id all come from the work item.
                // DeviceId is narrowed to ushort for the call.
                isConnectedToReader = telbeNorConn.TcpConnect(
                    workItem.TargetReader.ReaderIpAddress.ToString(),
                    workItem.TargetReader.ReaderPort,
                    workItem.TargetReader.ReaderPassword,
                    (ushort)workItem.TargetReader.DeviceId);

                if (!isConnectedToReader)
                {
                    // This exception is thrown inside the try, so the catch below logs it and the
                    // method falls through to return an empty array, the same result a caller
                    // would get from a reader with no matching slots.
                    throw new OperationCanceledException("It wasn't possible to connect to the telbeNor 200 and can't to get the Slot Id.");
                }
                else
                {
                    ushort[] slotIds;
                    // The first size argument depends on the reader: revision 4 with Is50K true
                    // gives 1024, revision 4 without it gives 440, and any other revision gives
                    // 1024. The second argument is always 440. Every method in this class builds
                    // Commands with this same expression.
                    Commands cmd = new Commands(telbeNorConn.IsRevision4() ? telbeNorConn.Is50K() ? 1024 : 440 : 1024, 440, telbeNorConn);
                    // EnumCheckID fills slotIds with the slots that the reader associates with
                    // this user id.
                    cmd.EnumCheckID(workItem.UserId, out slotIds);
                    return slotIds;
                }
            }
            catch (Exception ex)
            {
                // Every exception, including the connect failure thrown above, is logged and
                // swallowed here rather than passed to the caller.
                _logger.Error(ex);
            }
            finally
            {
                // Close is skipped when TcpConnect failed, because there is no open connection to
                // close.
                if (isConnectedToReader)
                {
                    telbeNorConn.Close();
                }
            }

            // Reached only after the catch block has run. An empty array, never null, signals both
            // an error and the absence of results.
            return new ushort[0];
        }

        /// <summary>
        /// Enrolls the fingerprint.
        /// </summary>
        /// <param name="workItem">The enrollment item.</param>
        /// <returns>TelbenorReaderStatus.</returns>
        public static TelbenorReaderResponse EnrollFingerprint(TelbenorReaderWorkItem workItem)
        {
            // The lock is held for the whole enrollment, including the three-second pauses and any
            // capture timeouts. A second caller therefore waits until the first enrollment has
            // finished.
            lock (_objLock)
            {
                // The path is chosen from the work item's own flag, not from the static
                // UseEthernetReader property.
                if (workItem.UseUSBReaderForFingerScan)
                {
                    return ReaderComms.EnrollFingerprintUsingLumiUSBDevice(workItem);
                }
                else
                {
                    return ReaderComms.EnrollFingerprintUsingEthernetDevice(workItem);
                }
            }
        }

        /// <summary>
        /// Enrolls the fingerprint using ethernet reader.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        /// <returns>TelbenorReaderStatus.</returns>
        private static TelbenorReaderResponse EnrollFingerprintUsingEthernetDevice(TelbenorReaderWorkItem workItem)
        {
            // One response object is returned on every path. Status is set before each return, and
            // SlotId is set only in the duplicate-finger case.
            var result = new TelbenorReaderResponse();

            bool isConnectedToReader = false;
            DeviceConnection telbeNorConn = new DeviceConnection();
            Commands telbeNorCmd = null;

            try
            {
                isConnectedToReader = telbeNorConn.TcpConnect(
                    workItem.TargetReader.ReaderIpAddress.ToString(),
                    workItem.TargetReader.ReaderPort,
                    workItem.TargetReader.ReaderPassword,
                    (ushort)workItem.TargetReader.DeviceId);

                // No DeviceConnection was opened, so the finally block does nothing and
                // ConnectFailed is returned.
                if (!isConnectedToReader)
                {
                    result.Status = TelbenorReaderStatus.ConnectFailed;
                    return result;
                }

                // Same sizing rule as in GetSlotIdsByUserId.
                telbeNorCmd = new Commands(telbeNorConn.IsRevision4() ? telbeNorConn.Is50K() ? 1024 : 440 : 1024, 440, telbeNorConn);

                // first, Prepare enrol
                if (!EnrolPrepare(telbeNorCmd, workItem))
                {
                    // EnrolPrepare fails when the reader is full, when the requested slot is
                    // occupied and relocation is not allowed, or when no free slot is found. All
                    // of these cases are reported as ConnectFailed.
                    result.Status = TelbenorReaderStatus.ConnectFailed;
                    return result;
                }

                // TelbenorId may already have been replaced by EnrolPrepare with a free slot found on
                // the reader.
                int operationResult = telbeNorCmd.EnrollStart(Convert.ToInt32(workItem.TelbenorId));
                // Any negative EnrollStart code is reported as ConnectFailed, whatever its value.
                if (operationResult < 0)
                {
                    _logger.ErrorFormat(
                        "Error Enrolling UserId {0} and TelbenorId {1}. telbeNorCmd.EnrollStart(TelbenorId) returned {2}.",
                        workItem.UserId,
                        workItem.TelbenorId,
                        operationResult);
                    result.Status = TelbenorReaderStatus.ConnectFailed;
                    return result;
                }

                // CaptureImg retries the reader's capture until it succeeds or the client's
                // Ethernet timeout elapses. On failure it leaves the last capture error in
                // LastShortResult.
                if (!CaptureImg(telbeNorCmd, workItem.ClientContext.EthernetReaderTimeout))
                {
                    _logger.ErrorFormat("Error Enrolling UserId {0} and TelbenorId {1}. Lastshortresult {2}.", workItem.UserId, workItem.TelbenorId, telbeNorConn.LastShortResult);
                    // operationResult still holds the non-negative EnrollStart result, so it
                    // converts to Timeout if that result was 0 and to Failure if it was positive.
                    // The capture error itself appears only in the log line above.
                    result.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                    return result;
                }

                // Feeds the captured image to the reader as the first of the two samples used to
                // build the template.
                operationResult = telbeNorCmd.EnrollNth(1);

                if (operationResult < 0)
                {
                    // A result of -9, which otherwise converts to PoorQuality, is first checked
                    // for a duplicate. If Image256Identify returns 0, the captured finger already
                    // matches a template on the reader.
                    if (operationResult == -9)
                    {
                        if (telbeNorCmd.Image256Identify() == 0)
                        {
                            // After a successful identify, the matching slot number is read from
                            // the connection's LastLongResult.
                            var existingFingerprintSlot = (int)telbeNorConn.LastLongResult;

                            // Fingerprint template already exists.
                            _logger.InfoFormat("Duplicate template. Deleting Slot {0}.", existingFingerprintSlot);

                            // Try to delete the template on reader
                            telbeNorCmd.Delete(existingFingerprintSlot);

                            // Status converts -9 to PoorQuality, and SlotId carries the duplicate
                            // slot that was just sent for deletion. The result of that Delete call
                            // is not checked.
                            result.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                            result.SlotId = existingFingerprintSlot;
                            return result;
                        }
                    }

                    // Reached for -9 when no existing template matched, and for every other
                    // negative code.
                    _logger.ErrorFormat("Failure Enrol finger {0} for UserId {1} and TelbenorId {2}. Result Code {3}.", workItem.FingerIdx, workItem.UserId, workItem.TelbenorId, operationResult);

                    result.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                    return result;
                }

                // Fetches the current 256-by-256 image into gImg256, which is the buffer the event
                // below turns into a picture.
                operationResult = telbeNorCmd.Image256Get();
                if (operationResult < 0)
                {
                    _logger.ErrorFormat("telbeNorCmds.Image256Get() returned {0}", operationResult);
                    result.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                    return result;
                }

                _logger.Debug("Proceeding to first scan");

                // The raw 256-by-256 buffer is turned into an image by UnsafeMethods.BinaryToImage
                // and then scaled to a new 400-by-400 Bitmap. That Bitmap is sent with the client
                // id, and a fresh object is used as the sender.
                if (FingerPrintImageReady != null)
                {
                    FingerPrintImageReady(
                        new object(),
                        new TelbenorFingerprintImageArgs(
                            new System.Drawing.Bitmap(
                                UnsafeMethods.BinaryToImage(
                                    telbeNorCmd.gImg256,
                                    256,
                                    256),
                                400,
                                400),
                            workItem.ClientContext.ClientId));
                }

                // Pauses three seconds between the two samples while the enrollment lock is still
                // held.
                Thread.Sleep(3000);

                // Second capture, with the same retry and timeout behavior as the first.
                if (!CaptureImg(telbeNorCmd, workItem.ClientContext.EthernetReaderTimeout))
                {
                    _logger.ErrorFormat("Error Enrolling UserId {0} and TelbenorId {1}. Lastshortresult {2}.", workItem.UserId, workItem.TelbenorId, telbeNorConn.LastShortResult);
                    // operationResult holds the non-negative Image256Get result here, so the
                    // status is Timeout for 0 and Failure otherwise.
                    result.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                    return result;
                }

                // Second sample. The template is built from this sample and the first one.
                operationResult = telbeNorCmd.EnrollNth(2);
                if (operationResult < 0)
                {
                    _logger.ErrorFormat("Failure Enrol finger {0} for UserId {1} and TelbenorId {2}. Result Code {3}.", workItem.FingerIdx, workItem.UserId, workItem.TelbenorId, operationResult);
                    result.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                    return result;
                }

                // Refreshes gImg256 so that the event below shows the second sample.
                operationResult = telbeNorCmd.Image256Get();
                if (operationResult < 0)
                {
                    _logger.ErrorFormat("telbeNorCmds.Image256Get() returned {0}", operationResult);
                    result.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                    return result;
                }

                _logger.Debug("Proceeding to first scan");

                if (FingerPrintImageReady != null)
                {
                    FingerPrintImageReady(
                        new object(),
                        new TelbenorFingerprintImageArgs(
                            new System.Drawing.Bitmap(
                                UnsafeMethods.BinaryToImage(
                                    telbeNorCmd.gImg256,
                                    256,
                                    256),
                                400,
                                400),
                            workItem.ClientContext.ClientId));
                }

                // Completes the template on the reader from the two samples, storing it at slot
                // TelbenorId.
                operationResult = telbeNorCmd.EnrollEnd();
                if (operationResult < 0)
                {
                    _logger.ErrorFormat("Failure finalizing Enrollment for UserId {0} and TelbenorId {1}. Result Code {2}.", workItem.UserId, workItem.TelbenorId, operationResult);
                    result.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                    return result;
                }

                // need to clear these bytes otherwise the call to EnumerateOneWrite fails
                telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].Manager = 0;
                // This fills the slot's enumeration record with the owning user and finger, and
                // Valid = 1 marks the slot as used. TelbenorId is the index into gFpEnumerate, so it
                // must lie within that array.
                telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].ID = (int)workItem.UserId;
                // FingerNum records which finger the slot holds, taken from the work item.
                telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].FingerNum = workItem.FingerIdx;
                telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].Reserved = 0;
                telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].Valid = 1;

                // Sends the record prepared above for this slot. A negative result produces a
                // mapped failure status even though EnrollEnd has already succeeded.
                operationResult = telbeNorCmd.EnumerateOneWrite((int)workItem.TelbenorId);
                if (operationResult < 0)
                {
                    _logger.ErrorFormat("Failure writing Enrollment for UserId {0} and TelbenorId {1}. Result Code {2}.", workItem.UserId, workItem.TelbenorId, operationResult);
                    result.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                    return result;
                }

                // Success is set only after every reader step has returned a non-negative result.
                result.Status = TelbenorReaderStatus.Success;
            }
            catch (Exception exp)
            {
                // Any exception, for example an out-of-range TelbenorId used as an index into
                // gFpEnumerate, is logged and reported as Failure.
                _logger.Error(exp);
                result.Status = TelbenorReaderStatus.Failure;
                return result;
            }
            finally
            {
                // Runs on every return path, including the early returns above.
                if (isConnectedToReader)
                {
                    telbeNorConn.Close();
                }
            }

            // Reached only on the success path.
            return result;
        }

        /// <summary>
        /// Captures the img.
        /// </summary>
        /// <param name="telbeNorCmd">The i evo dev.</param>
        /// <param name="timeOut">The time out.</param>
        /// <returns>
        ///   <c>true</c> if the image was captured, <c>false</c> otherwise.
        /// </returns>
        private static bool CaptureImg(Commands telbeNorCmd, int timeOut)
        {
            // Environment.TickCount is in milliseconds. The subtraction in the loop condition
            // wraps in unchecked int arithmetic, so the elapsed time stays correct across a
            // TickCount rollover.
            int start = Environment.TickCount;

            do
            {
                // Sometimes there is error -4 Unable to capture image - retry until successful or until timeout.
                var operationResult = telbeNorCmd.CaptureImg();
                // A result of 0 means the reader captured an image. The method then fetches that
                // image into gImg256 and returns true only if the fetch also returns 0. A failed
                // fetch is not retried.
                if (operationResult == 0)
                {
                    operationResult = telbeNorCmd.Image256Get();
                    return operationResult == 0;
                }
            } while (Environment.TickCount - start <= timeOut);

            // try one more time to get the error back.
            int capError = telbeNorCmd.CaptureImg();
            if (capError != 0)
            {
                // Only a non-zero code overwrites LastShortResult. The callers then write that
                // code into their error logs.
                telbeNorCmd.Conn.LastShortResult = capError;
            }

            return false;
        }

        /// <summary>
        /// Enrolls the fingerprint using LUMI USB reader.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        /// <returns>TelbenorReaderStatus.</returns>
        private static TelbenorReaderResponse EnrollFingerprintUsingLumiUSBDevice(TelbenorReaderWorkItem workItem)
        {
            // One response object is returned on every path. SlotId is set only in the
            // duplicate-finger case.
            var telbenorReaderResponse = new TelbenorReaderResponse();

            bool isConnectedToReader = false;
            // Tracks whether the USB capture context was opened, so that the finally block can
            // close it.
            bool isUsbContextCreated = false;
            DeviceConnection telbeNorConn = new DeviceConnection();
            Commands telbeNorCmd = null;

            try
            {
                // The scanner must be present before a capture context is opened. Otherwise
                // ConnectFailed is returned without touching the reader.
                if (!UnsafeMethods.FindLumiUSBDevice())
                {
                    telbenorReaderResponse.Status = TelbenorReaderStatus.ConnectFailed;
                    return telbenorReaderResponse;
                }

                // Opens the USB capture context. From this point on, the finally block calls
                // CloseLumiUSBCapture on every exit.
                isUsbContextCreated = UnsafeMethods.LumiUsbCmdConnect();
                if (!isUsbContextCreated)
                {
                    telbenorReaderResponse.Status = TelbenorReaderStatus.ConnectFailed;
                    return telbenorReaderResponse;
                }

                // The TCP reader connection is still required because images from the scanner are
                // uploaded to the reader, and the template is built and stored there.
                isConnectedToReader = telbeNorConn.TcpConnect(
                    workItem.TargetReader.ReaderIpAddress.ToString(),
                    workItem.TargetReader.ReaderPort,
                    workItem.TargetReader.ReaderPassword,
                    (ushort)workItem.TargetReader.DeviceId);

                if (!isConnectedToReader)
                {
                    telbenorReaderResponse.Status = TelbenorReaderStatus.ConnectFailed;
                    return telbenorReaderResponse;
                }

                // Same sizing rule as the other methods.
                telbeNorCmd = new Commands(telbeNorConn.IsRevision4() ? telbeNorConn.Is50K() ? 1024 : 440 : 1024, 440, telbeNorConn);

                // May change workItem.TelbenorId to a free slot before EnrollStart uses it.
                if (!EnrolPrepare(telbeNorCmd, workItem))
                {
                    telbenorReaderResponse.Status = TelbenorReaderStatus.ConnectFailed;
                    return telbenorReaderResponse;
                }

                // Starts enrollment at the slot that EnrolPrepare left in TelbenorId.
                int operationResult = telbeNorCmd.EnrollStart(Convert.ToInt32(workItem.TelbenorId));
                if (operationResult < 0)
                {
                    _logger.ErrorFormat(
                        "Error Enrolling UserId {0} and TelbenorId {1}. telbeNorCmd.EnrollStart(TelbenorId) returned {2}.",
                        workItem.UserId,
                        workItem.TelbenorId,
                        operationResult);
                    // Any negative EnrollStart code is reported as ConnectFailed.
                    telbenorReaderResponse.Status = TelbenorReaderStatus.ConnectFailed;
                    return telbenorReaderResponse;
                }

                Bitmap bmpImgData;
                // Captures a Bitmap from the USB scanner. A failed capture is reported as
                // ConnectFailed.
                if (!UnsafeMethods.LumiUSBCapture(out bmpImgData))
                {
                    telbenorReaderResponse.Status = TelbenorReaderStatus.ConnectFailed;
                    return telbenorReaderResponse;
                }

                // The scanner image is flattened to one byte per pixel and uploaded to the reader
                // with Image256Put. The uploaded image takes the place of a capture from the
                // reader's own sensor.
                telbeNorCmd.gImg256 = ImageToBinary(bmpImgData);
                operationResult = telbeNorCmd.Image256Put();
                // A negative upload result is converted to a status and returned.
                if (operationResult < 0 || bmpImgData == null)
                {
                    _logger.ErrorFormat(
                        "Getting first scan from LUMI USB failed for UserId {0} and TelbenorId {1}. telbeNorCmds.Image256Put returned {2}.",
                        workItem.UserId, workItem.TelbenorId, operationResult);
                    telbenorReaderResponse.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                    return telbenorReaderResponse;
                }

                // The handler is copied into a local, so the null check and the invocation use the
                // same delegate.
                EventHandler<TelbenorFingerprintImageArgs> imgReady = FingerPrintImageReady;
                if (imgReady != null)
                {
                    _logger.Info("FingerPrintImageReady event is not null");
                    // Sends a new 400-by-400 scaled copy of the scanner image, along with the
                    // client id.
                    imgReady(
                        new object(),
                        new TelbenorFingerprintImageArgs(
                            new System.Drawing.Bitmap(
                                bmpImgData,
                                400,
                                400),
                            workItem.ClientContext.ClientId));
                }

                // Builds the first sample from the image that was just uploaded.
                operationResult = telbeNorCmd.EnrollNth(1);

                if (operationResult < 0)
                {
                    // Same duplicate detection as on the Ethernet path: -9 followed by a
                    // successful Image256Identify means this finger is already stored in another
                    // slot.
                    if (operationResult == -9)
                    {
                        if (telbeNorCmd.Image256Identify() == 0)
                        {
                            // After a successful identify, the matching slot number is read from
                            // the connection's LastLongResult.
                            int existingFingerprintSlot = (int)telbeNorConn.LastLongResult;

                            // Fingerprint template already existing.
                            _logger.InfoFormat("Duplicate template with slot {0}. Deleting ..", existingFingerprintSlot);

                            // Try to delete the template on reader
                            telbeNorCmd.Delete(existingFingerprintSlot);

                            // Status converts -9 to PoorQuality, and SlotId carries the duplicate
                            // slot. The result of the Delete call above is not checked.
                            telbenorReaderResponse.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                            telbenorReaderResponse.SlotId = existingFingerprintSlot;
                            return telbenorReaderResponse;
                        }
                    }

                    // Reached for -9 when no existing template matched, and for every other
                    // negative code.
                    _logger.ErrorFormat(
                        "Failure Enrol finger {0} for UserId {1} and TelbenorId {2}. Result Code {3}.",
                        workItem.FingerIdx,
                        workItem.UserId,
                        workItem.TelbenorId,
                        operationResult);

                    telbenorReaderResponse.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                    return telbenorReaderResponse;
                }

                // Pauses three seconds before the second scan while the enrollment lock is still
                // held.
                System.Threading.Thread.Sleep(3000);

                // second scan
                if (!UnsafeMethods.LumiUSBCapture(out bmpImgData))
                {
                    // A failed second capture is reported as ConnectFailed. The finally block
                    // still closes both the USB context and the TCP connection.
                    telbenorReaderResponse.Status = TelbenorReaderStatus.ConnectFailed;
                    return telbenorReaderResponse;
                }

                // The second scan replaces gImg256 and is uploaded the same way as the first.
                telbeNorCmd.gImg256 = ImageToBinary(bmpImgData);
                operationResult = telbeNorCmd.Image256Put();
                if (operationResult < 0 || bmpImgData == null)
                {
                    _logger.ErrorFormat(
                        "Getting second scan from LUMI USB failed for UserId {0} and TelbenorId {1}. telbeNorCmds.Image256Put returned {2}.",
                        workItem.UserId,
                        workItem.TelbenorId,
                        operationResult);
                    // A negative upload result is converted to a status and returned.
                    telbenorReaderResponse.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                    return telbenorReaderResponse;
                }

                imgReady = FingerPrintImageReady;
                if (imgReady != null)
                {
                    _logger.Info("FingerPrintImageReady event is not null");
                    imgReady(
                        new object(),
                        new TelbenorFingerprintImageArgs(
                            new System.Drawing.Bitmap(
                                bmpImgData,
                                400,
                                400),
                            workItem.ClientContext.ClientId));
                }

                // Builds the second sample from the second uploaded image.
                operationResult = telbeNorCmd.EnrollNth(2);
                if (operationResult < 0)
                {
                    _logger.ErrorFormat(
                        "Failure Enrol finger {0} for UserId {1} and TelbenorId {2}. Result Code {3}.",
                        workItem.FingerIdx,
                        workItem.UserId,
                        workItem.TelbenorId,
                        operationResult);
                    telbenorReaderResponse.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                    return telbenorReaderResponse;
                }

                // Completes the template from the two samples at slot TelbenorId.
                operationResult = telbeNorCmd.EnrollEnd();
                if (operationResult < 0)
                {
                    _logger.ErrorFormat(
                        "Failure finalizing Enrollment for UserId {0} and TelbenorId {1}. Result Code {2}.",
                        workItem.UserId,
                        workItem.TelbenorId,
                        operationResult);
                    telbenorReaderResponse.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                    return telbenorReaderResponse;
                }

                // Logged only after EnrollEnd has succeeded, before the slot record is written.
                _logger.InfoFormat("Template generated successfully for UserId {0}.", workItem.UserId);

                // need to clear these bytes otherwise the call to EnumerateOneWrite fails
                telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].Manager = 0;
                // The slot record is filled exactly as on the Ethernet path. TelbenorId is the
                // index into gFpEnumerate, so it must lie within that array.
                telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].ID = (int)workItem.UserId;
                telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].FingerNum = workItem.FingerIdx;
                telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].Reserved = 0;
                telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].Valid = 1;

                // Sends the record for this slot to the reader.
                operationResult = telbeNorCmd.EnumerateOneWrite((int)workItem.TelbenorId);
                if (operationResult < 0)
                {
                    _logger.ErrorFormat(
                        "Failure writing Enrollment for UserId {0} and TelbenorId {1}. Result Code {2}.",
                        workItem.UserId,
                        workItem.TelbenorId,
                        operationResult);
                    telbenorReaderResponse.Status = ConvertErrorCodeToClientReaderStatus(operationResult);
                    return telbenorReaderResponse;
                }

                // Success requires every reader step and both USB captures to have succeeded.
                telbenorReaderResponse.Status = TelbenorReaderStatus.Success;
            }
            catch (Exception exp)
            {
                // Any exception is logged and reported as Failure. The finally block still
                // releases both devices.
                _logger.Error(exp);
                telbenorReaderResponse.Status = TelbenorReaderStatus.Failure;
                return telbenorReaderResponse;
            }
            finally
            {
                // The USB context is closed before the TCP connection, and only if it was opened.
                if (isUsbContextCreated)
                {
                    UnsafeMethods.CloseLumiUSBCapture();
                }

                if (isConnectedToReader)
                {
                    telbeNorConn.Close();
                }
            }

            // Reached only on the success path.
            return telbenorReaderResponse;
        }

        /// <summary>
        /// Images to binary.
        /// </summary>
        /// <param name="bmp">The BMP.</param>
        /// <returns>Byte array.</returns>
        private static byte[] ImageToBinary(Bitmap bmp)
        {
            // Locks the whole bitmap read-only, in its own pixel format.
            Rectangle rectLock = new Rectangle(0, 0, bmp.Width, bmp.Height);
            System.Drawing.Imaging.BitmapData bmpdata = bmp.LockBits(rectLock, System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp.PixelFormat);

            // rowStride is the absolute stride: the length of one row in bytes, including any
            // padding.
            int rowStride = Math.Abs(bmpdata.Stride);
            // Scan0 is the address of the first scan line. The copy below reads rowStride times
            // Height bytes starting there.
            IntPtr rgbvalues = bmpdata.Scan0;
            // Each row is padded to a multiple of four bytes. For example, an 8-bit image 256
            // pixels wide has a stride of 256 and holds 65536 bytes at height 256. At width 250
            // the stride is 252, and a height of 250 gives 63000 bytes.
            int bytesCount = rowStride * bmp.Height;

            byte[] imageData = new byte[bytesCount];
            // The copy is made while the bits are still locked, because Scan0 must not be used
            // after UnlockBits.
            System.Runtime.InteropServices.Marshal.Copy(rgbvalues, imageData, 0, bytesCount);

            bmp.UnlockBits(bmpdata);

            // The output has exactly Width times Height bytes, with all row padding dropped. A
            // 256-by-256 image gives 65536 bytes.
            byte[] pixels = new byte[bmp.Width * bmp.Height];
            int pixelIndex = 0;
            int rowStart;
            for (int i = 0; i < bmp.Height; i += 1)
            {
                rowStart = rowStride * i;
                // With a negative stride, rows are taken from the last row first. For example, at
                // height 256 the index i = 0 reads row 255.
                if (bmpdata.Stride < 0)
                {
                    rowStart = rowStride * (bmp.Height - i - 1);
                }

                for (int column = 0; column < bmp.Width; column += 1)
                {
                    // Copies byte number column of the row. Each output byte is one whole pixel
                    // only when the pixel format uses one byte per pixel, such as 8 bits per
                    // pixel.
                    pixels[pixelIndex++] = imageData[rowStart + column];
                }
            }

            return pixels;
        }

        /// <summary>
        /// Extracts the templatefrom device.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        /// <returns>template data.</returns>
        public static byte[] ExtractTemplatefromDevice(TelbenorReaderWorkItem workItem)
        {
            bool isConnectedToReader = false;
            DeviceConnection telbeNorConn = new DeviceConnection();
            Commands telbeNorCmd = null;
            // Stays null unless the template read succeeds, so null is returned for a failed
            // connection, a reader error or an exception.
            byte[] fpTemplate = null;
            try
            {
                int operationResult;
                isConnectedToReader = telbeNorConn.TcpConnect(
                    workItem.TargetReader.ReaderIpAddress.ToString(),
                    workItem.TargetReader.ReaderPort,
                    workItem.TargetReader.ReaderPassword,
                    (ushort)workItem.TargetReader.DeviceId);
                if (!isConnectedToReader)
                {
                    // Returns null before any reader command is sent. The finally block has
                    // nothing to close.
                    return null;
                }

                telbeNorCmd = new Commands(telbeNorConn.IsRevision4() ? telbeNorConn.Is50K() ? 1024 : 440 : 1024, 440, telbeNorConn);

                {
                    // Reads the template stored at slot TelbenorId into the gFpTemplate buffer of
                    // Commands.
                    operationResult = telbeNorCmd.TemplateIndexRead((int)workItem.TelbenorId);
                    if (operationResult < 0)
                    {
                        _logger.ErrorFormat(
                            "Error Extracting the {0} , finger for UserId {1} and TelbenorId {2}. Result Code {3}.",
                            workItem.FingerIdx,
                            workItem.UserId,
                            workItem.TelbenorId,
                            operationResult);
                        // A negative read result is logged and null is returned. The finally block
                        // still closes the connection.
                        return null;
                    }

                    // Returns the buffer that Commands just filled with the template.
                    fpTemplate = telbeNorCmd.gFpTemplate;
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged and not rethrown. fpTemplate is then still null.
                _logger.Error(exp);
            }
            finally
            {
                if (isConnectedToReader)
                {
                    telbeNorConn.Close();
                }
            }

            // Holds the template only when every step succeeded, and null otherwise.
            return fpTemplate;
        }

        /// <summary>
        /// Stores the template.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        /// <returns>True if template stored.</returns>
        public static bool StoreTemplate(TelbenorReaderWorkItem workItem)
        {
            bool isConnectedToReader = false;
            DeviceConnection telbeNorConn = new DeviceConnection();
            Commands telbeNorCmd = null;

            try
            {
                int operationResult;
                isConnectedToReader = telbeNorConn.TcpConnect(
                    workItem.TargetReader.ReaderIpAddress.ToString(),
                    workItem.TargetReader.ReaderPort,
                    workItem.TargetReader.ReaderPassword,
                    (ushort)workItem.TargetReader.DeviceId);

                if (!isConnectedToReader)
                {
                    return false;
                }

                telbeNorCmd = new Commands(telbeNorConn.IsRevision4() ? telbeNorConn.Is50K() ? 1024 : 440 : 1024, 440, telbeNorConn);

                // Loads the enumeration record for slot TelbenorId into gFpEnumerate at the same
                // index.
                operationResult = telbeNorCmd.EnumerateOneRead((int)workItem.TelbenorId);

                if (operationResult < 0)
                {
                    _logger.ErrorFormat("Error reading Enroll template with Index = {0} for UserId {1} and TelbenorId {2}. Result Code {3}.", workItem.FingerIdx, workItem.UserId, workItem.TelbenorId, operationResult);
                    return false;
                }
                else
                {
                    // The slot must belong to this user. A slot holding another user's id is
                    // refused before any template is read.
                    if (telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].ID != workItem.UserId)
                    {
                        _logger.ErrorFormat("mismatch UserId {0} and TelbenorId {1}.", workItem.UserId, workItem.TelbenorId);
                        return false;
                    }
                    else
                    {
                        // Reads the template for the slot into gFpTemplate.
                        operationResult = telbeNorCmd.TemplateIndexRead((int)workItem.TelbenorId);
                        if (operationResult < 0)
                        {
                            _logger.ErrorFormat("Error Extracting the {0} , finger for UserId {1} and TelbenorId {2}. Result Code {3}.", workItem.FingerIdx, workItem.UserId, workItem.TelbenorId, operationResult);
                            return false;
                        }
                        else
                        {
                            // The template is copied into the work item through Helpers.DeepCopy
                            // before it is written to the database.
                            workItem.RawTemplateData = Helpers<byte[]>.DeepCopy(telbeNorCmd.gFpTemplate);

                            // WriteTemplateToNet2Server logs database errors and passes them on, so
                            // this method returns false when the database write fails.
                            WriteTemplateToNet2Server(workItem);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Catches exceptions from the reader and from the database write, and turns them
                // into false.
                _logger.Error(exp);
                return false;
            }
            finally
            {
                if (isConnectedToReader)
                {
                    telbeNorConn.Close();
                }
            }

            // true means the slot matched the user, the template was read and the database insert
            // ran without an exception.
            return true;
        }

        /// <summary>
        /// Writes the template to net2 server.
        /// </summary>
        /// <param name="enrollmentItem">The enrollment item.</param>
        private static void WriteTemplateToNet2Server(TelbenorReaderWorkItem enrollmentItem)
        {
            try
            {
                // @UserID is always sent as the constant 1. The work item's user id goes in
                // @UserDatabaseID.
                SqlParameter userID = new SqlParameter { ParameterName = "@UserID", SqlDbType = SqlDbType.Int, Direction = ParameterDirection.Input, Value = 1 };
                // The template bytes are sent as an Image-type parameter with Size -1.
                SqlParameter embTemplateParameter = new SqlParameter { ParameterName = "@EmbTemplate", SqlDbType = SqlDbType.Image, Direction = ParameterDirection.Input, Size = -1, Value = enrollmentItem.RawTemplateData };
                SqlParameter FingerIndexParameter = new SqlParameter { ParameterName = "@FingerIndex", SqlDbType = SqlDbType.Int, Direction = ParameterDirection.Input, Value = enrollmentItem.FingerIdx };
                // The reader slot number is stored alongside the template, so a database row can
                // be matched to its slot.
                SqlParameter UserSlotIDParameter = new SqlParameter { ParameterName = "@UserSlotID", SqlDbType = SqlDbType.Int, Direction = ParameterDirection.Input, Value = enrollmentItem.TelbenorId };
                SqlParameter UserDatabaseIdParameter = new SqlParameter { ParameterName = "@UserDatabaseID", SqlDbType = SqlDbType.Int, Direction = ParameterDirection.Input, Value = enrollmentItem.UserId };
                // The timestamp is the server's local time, not UTC.
                SqlParameter updateTimeParameter = new SqlParameter { ParameterName = "@LastUpdate", SqlDbType = SqlDbType.DateTime, Direction = ParameterDirection.Input, Value = DateTime.Now };

                // The connection string comes from the client context. Both using blocks dispose
                // the connection and command even when an exception is thrown.
                using (SqlConnection conn = new SqlConnection(enrollmentItem.ClientContext.DatabaseConnection))
                {
                    using (SqlCommand cmd = new SqlCommand("spDbFingerPrintInsert", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddRange(new[] { userID, embTemplateParameter, FingerIndexParameter, UserSlotIDParameter, UserDatabaseIdParameter, updateTimeParameter });
                        // Opens the same connection that was passed to the SqlCommand constructor
                        // above.
                        cmd.Connection.Open();
                        // Runs the spDbFingerPrintInsert stored procedure. Its return value and
                        // row count are ignored.
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception exp)
            {
                // Logs the exception and rethrows it unchanged, so StoreTemplate catches it and
                // returns false.
                _logger.Error("Exception in WriteTemplateToNet2Server DB", exp);
                throw;
            }
        }

        /// <summary>
        /// Deletes the template.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        /// <returns>TelbenorReaderStatus.</returns>
        public static TelbenorReaderStatus DeleteTemplate(TelbenorReaderWorkItem workItem)
        {
            bool isConnectedToReader = false;
            DeviceConnection telbeNorConn = new DeviceConnection();
            Commands telbeNorCmd = null;

            try
            {
                int operationResult;
                isConnectedToReader = telbeNorConn.TcpConnect(
                    workItem.TargetReader.ReaderIpAddress.ToString(),
                    workItem.TargetReader.ReaderPort,
                    workItem.TargetReader.ReaderPassword,
                    (ushort)workItem.TargetReader.DeviceId);

                if (!isConnectedToReader)
                {
                    return TelbenorReaderStatus.ConnectFailed;
                }

                telbeNorCmd = new Commands(telbeNorConn.IsRevision4() ? telbeNorConn.Is50K() ? 1024 : 440 : 1024, 440, telbeNorConn);

                // see if telbeNorId exists on the reader
                operationResult = telbeNorCmd.EnumCheckPos((int)workItem.TelbenorId);
                // A result of -12 is the only case that leads to a Delete. EnrolPrepare also
                // treats -12 as an occupied slot.
                switch (operationResult)
                {
                    case -12:
                        // Deletes the template at slot TelbenorId.
                        operationResult = telbeNorCmd.Delete((int)workItem.TelbenorId);
                        if (operationResult < 0)
                        {
                            _logger.ErrorFormat("telbeNorCmd.Delete({0})UserId {1} and IP {2} failed. Result code {3}.", workItem.TelbenorId, workItem.UserId, workItem.TargetReader.ReaderIpAddress, operationResult);
                            // A negative Delete result is converted to a status, for example -11
                            // to NoFinger or -4 to Failure.
                            return ConvertErrorCodeToClientReaderStatus(operationResult);
                        }
                        else
                        {
                            // deleted successfully.
                            return TelbenorReaderStatus.Success;
                        }

                    // Every other result, including any other negative code, is logged as a
                    // warning and reported as Success without a delete.
                    default:
                        // telbeNorId is empty no need to delete
                        _logger.WarnFormat("telbeNorCmd.EnumCheckPos({0}), returned a non SLOT_NULL value for UserId {1} and IP {2}. No need to delete.", workItem.TelbenorId, workItem.UserId, workItem.TargetReader.ReaderIpAddress);
                        return TelbenorReaderStatus.Success;
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged and reported as Failure.
                _logger.Error(exp);
                return TelbenorReaderStatus.Failure;
            }
            finally
            {
                // Closes the connection only if it opened. The method has no other way out after
                // the try.
                if (isConnectedToReader)
                {
                    telbeNorConn.Close();
                }
            }
        }

        /// <summary>
        /// Prepares the enrol.
        /// </summary>
        /// <param name="telbeNorCmds">The i evo commands.</param>
        /// <param name="workItem">The work item.</param>
        /// <returns>True if Enrol Preparation has succeeded.</returns>
        public static bool EnrolPrepare(Commands telbeNorCmds, TelbenorReaderWorkItem workItem)
        {
            // The reader counts as full when the number of enrolled slots equals FP_MAX_USERS. In
            // that case no slot is chosen and false is returned.
            if (telbeNorCmds.EnumEnrollCount() == telbeNorCmds.FP_MAX_USERS)
            {
                _logger.Error("Enroll full");
                return false;
            }

            // check to see if telbeNorId exists
            if (telbeNorCmds.EnumCheckPos((int)workItem.TelbenorId) == -12)
            {
                // A WorkType of 1 allows moving to a free slot when the requested one is taken.
                // Any other WorkType treats an occupied slot as an error.
                if ((int)workItem.WorkType == 1)
                {
                    // EnumSearchPos must return 0 for a free slot to have been found. Any other
                    // value ends the preparation with false.
                    if (telbeNorCmds.EnumSearchPos() != 0)
                    {
                        _logger.ErrorFormat("Enrol fatal error on reader at {0}.", workItem.TargetReader.ReaderIpAddress);
                        return false;
                    }

                    // The slot number found by EnumSearchPos comes back in LastLongResult. It
                    // overwrites workItem.TelbenorId, so the caller sees the new slot.
                    workItem.TelbenorId = (ushort)telbeNorCmds.Conn.LastLongResult;
                }
                else
                {
                    // A requested slot that is occupied, with relocation not allowed, is logged
                    // and refused.
                    _logger.ErrorFormat("Enrol Slot {0} occupied on reader at {1}.", workItem.TelbenorId, workItem.TargetReader.ReaderIpAddress);
                    return false;
                }
            }

            // Also returned when the requested slot was not occupied. In that case TelbenorId is
            // left unchanged.
            return true;
        }

        /// <summary>
        /// Enrolls the template.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        /// <returns>TelbenorReaderStatus.</returns>
        public static TelbenorReaderStatus EnrollTemplate(TelbenorReaderWorkItem workItem)
        {
            bool isConnectedToReader = false;
            DeviceConnection telbeNorConn = new DeviceConnection();

            try
            {
                isConnectedToReader = telbeNorConn.TcpConnect(
                    workItem.TargetReader.ReaderIpAddress.ToString(),
                    workItem.TargetReader.ReaderPort,
                    workItem.TargetReader.ReaderPassword,
                    (ushort)workItem.TargetReader.DeviceId);

                if (!isConnectedToReader)
                {
                    return TelbenorReaderStatus.ConnectFailed;
                }
                else
                {
                    // Same sizing rule as the other methods.
                    Commands telbeNorCmd = new Commands(telbeNorConn.IsRevision4() ? telbeNorConn.Is50K() ? 1024 : 440 : 1024, 440, telbeNorConn);
                    // Clears the target slot before enrolling. The Delete result is ignored, so an
                    // empty slot does not stop the enrollment.
                    telbeNorCmd.Delete((int)workItem.TelbenorId);

                    // The template to enroll comes from the work item, for example one captured
                    // earlier by StoreTemplate.
                    telbeNorCmd.gFpTemplate = workItem.RawTemplateData;
                    // Writes the template to the reader at slot TelbenorId.
                    int operationResult = telbeNorCmd.TemplateEnroll((int)workItem.TelbenorId);

                    if (operationResult < 0)
                    {
                        _logger.ErrorFormat("Failure Enrolling template of finger {0} for UserId {1} and TelbenorId {2}. Result Code {3}.", workItem.FingerIdx, workItem.UserId, workItem.TelbenorId, operationResult);
                        // A negative result is converted to a status, for example -12 to
                        // DatabaseNull.
                        return ConvertErrorCodeToClientReaderStatus(operationResult);
                    }
                    else
                    {
                        // The connection is closed and reopened before the slot record is written.
                        // The record is then written through a new Commands object built on the
                        // fresh connection.
                        telbeNorConn.Close();

                        isConnectedToReader = telbeNorConn.TcpConnect(
                            workItem.TargetReader.ReaderIpAddress.ToString(),
                            workItem.TargetReader.ReaderPort,
                            workItem.TargetReader.ReaderPassword,
                            (ushort)workItem.TargetReader.DeviceId);
                        // If the reconnect fails, isConnectedToReader is false, so the finally
                        // block does not call Close a second time.
                        if (!isConnectedToReader)
                        {
                            return TelbenorReaderStatus.ConnectFailed;
                        }

                        telbeNorCmd = new Commands(telbeNorConn.IsRevision4() ? telbeNorConn.Is50K() ? 1024 : 440 : 1024, 440, telbeNorConn);
                        // Fills the slot record with the same fields that the enrollment paths
                        // use, so the slot is marked valid for this user and finger.
                        telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].Manager = 0;
                        telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].ID = (int)workItem.UserId;
                        telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].FingerNum = workItem.FingerIdx;
                        telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].Reserved = 0;
                        telbeNorCmd.gFpEnumerate[(int)workItem.TelbenorId].Valid = 1;

                        // Sends the record for this slot. Success is returned only if this write
                        // is not negative.
                        operationResult = telbeNorCmd.EnumerateOneWrite((int)workItem.TelbenorId);

                        if (operationResult < 0)
                        {
                            _logger.ErrorFormat("Failure Enrolling UserId {0} and TelbenorId {1}. Result Code {2}.", workItem.UserId, workItem.TelbenorId, operationResult);
                            return ConvertErrorCodeToClientReaderStatus(operationResult);
                        }
                        else
                        {
                            return TelbenorReaderStatus.Success;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged and reported as Failure.
                _logger.Error(exp);
                return TelbenorReaderStatus.Failure;
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try.
                if (isConnectedToReader)
                {
                    telbeNorConn.Close();
                }
            }
        }

        /// <summary>
        /// Converts the error code to client reader status.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>Reader status.</returns>
        private static TelbenorReaderStatus ConvertErrorCodeToClientReaderStatus(int result)
        {
            TelbenorReaderStatus status;
            // Known codes map directly: -11 to NoFinger, -10 to MouseMove, -9 to PoorQuality and
            // -12 to DatabaseNull.
            switch (result)
            {
                case -11:
                    status = TelbenorReaderStatus.NoFinger;
                    break;
                case -10:
                    status = TelbenorReaderStatus.MouseMove;
                    break;
                case -9:
                    status = TelbenorReaderStatus.PoorQuality;
                    break;
                case -12:
                    status = TelbenorReaderStatus.DatabaseNull;
                    break;
                default:
                    // Timeout is the default, and it stays only for 0 and -1.
                    status = TelbenorReaderStatus.Timeout;
                    // Every other value, whether negative like -4 or positive like 3, becomes
                    // Failure.
                    if (result != 0 && result != -1)
                    {
                        status = TelbenorReaderStatus.Failure;
                    }

                    break;
            }

            return status;
        }
    }
}
