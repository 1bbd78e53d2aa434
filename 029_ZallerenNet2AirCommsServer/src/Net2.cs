using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    ///     The delegate for Net2 Messages
    /// </summary>
    public delegate void Net2NanoMessageEventHandler(object sender, Net2NanoMessageEventArgs e);

    /// <summary>Holds the return status of a Tx to a device.</summary>
    /// <remarks>
    /// These values are from IEEE Std 802.15.4-2011.
    ///</remarks>
    public enum TiMacStatus
    {
        // Special value for end-user.
        /// <summary>Status set to this value on an Request. Indicates that the 
        /// callback should not be made</summary>
        Unknown = -1,

        /// <summary>The operation was successful.</summary>
        Success = 0x00,

        /// <summary>The device has stopped listening to a beacon that it is tracking.</summary>
        BeaconLoss = 0xE0,
        /// <summary>A receiver enable request was unsuccessful because it could not be completed within the CAP.</summary>
        ChannelAccessFailure = 0xE1,
        /// <summary>The frame counter purportedly applied by the originator of the 
        /// received frame is invalid.</summary>
        CounterError = 0xDB,
        /// <summary>The recipient of the acknowledged frame is busy.</summary>
        Denied = 0xE2,
        /// <summary>The attempt to disable the transceiver has failed.</summary>
        DisableTrxFailure = 0xE3,
        /// <summary>The length of the frame, as determined by the MAC, exceeds the maximum transmit length.</summary>
        FrameTooLong = 0xE5,
        /// <summary>The purported key is not available.</summary>
        ImproperKeyType = 0xDC,
        /// <summary>The security level purportedly applied to the received frame is inadequate.</summary>
        ImproperSecurityLevel = 0xDD,
        /// <summary>Address information in the associated function call was not valid.</summary>
        InvalidAddress = 0xF5,
        /// <summary>Specified GTS slot is not valid.</summary>
        InvalidGts = 0xE6,
        /// <summary>There are no more buffers available in the MAC to fulfill the request.</summary>
        InvalidHandle = 0xE7,
        /// <summary>A SET/GET request was issued with the MAC PIB table identifier 
        /// not found in the table.</summary>
        InvalidIndex = 0xF9,
        /// <summary>A parameter in the primitive is either not supported or is out of the valid range.</summary>
        InvalidParameter = 0xE8,
        /// <summary>The limit of some system supporting resource has been reached.</summary>
        LimitReached = 0xFA,
        /// <summary>No MAC ACK was received from the intended recipient.</summary>
        NoAck = 0xE9,
        /// <summary>No beacon with a matching Beacon Payload string was found.</summary>
        NoBeacon = 0xEA,
        /// <summary>Poll request resulted in no data.</summary>
        NoData = 0xEB,
        /// <summary>For a direct Tx, extended 802.15.4 address was specified with no short address and no PAN ID.
        /// <para>For an indirect Tx, a short destination specified with no PAN ID.</para></summary>
        NoShortAddress = 0xEC,
        /// <summary>The requested ON_TIME duration for the receiver to be enabled was either greater than 
        /// the beacon interval</summary>
        OnTimeTooLong = 0xF6,
        /// <summary>There is no pending broadcast transaction. OR A receiver enable request was unsuccessful because 
        /// it could not be completed within the CAP.</summary>
        OutOfCap = 0xED,
        /// <summary>The coordinator realigned the PAN, the device changed PAN ID's or the PAN ID conflict persists after
        ///  sending a coordinator realignment command.</summary>
        PanIDConflict = 0xEE,
        /// <summary>The requested start time for the receiver to be enabled has already passed.</summary>
        PastTime = 0xF7,
        /// <summary>
        /// Status codes in this range mirror the standard MAC status values, so the numbers must
        /// not be changed.
        /// </summary>
        ReadOnly = 0xFB,
        /// <summary>Realignment command is received.</summary>
        Realignment = 0xEF,
        /// <summary>An ongoing scan operation precludes the possibility of performing a device enable.</summary>
        ScanInProgress = 0xFC,
        /// <summary>Cryptographic processing of the received secured frame failed.</summary>
        SecurityError = 0xE4,
        /// <summary>The newly requested superframe order overlaps with other existing superframe orders.</summary>
        SuperframeOverlap = 0xFD,
        /// <summary>A receiver enable request was unsuccessful because the device was not tracking the beacon of the PAN.</summary>
        TrackingOff = 0xF8,
        /// <summary>The transaction has expired and its information discarded.</summary>
        TransactionExpired = 0xF0,
        /// <summary>There is no capacity to store the transaction.</summary>
        TransactionOverflow = 0xF1,
        /// <summary>The transceiver was in the transmitter enabled state when the receiver was requested to be enabled.</summary>
        TxActive = 0xF2,
        /// <summary>The appropriate key is not available in the ACL.</summary>
        UnavailableKey = 0xF3,
        /// <summary>A SET/GET request was issued with the identifier of an attribute that is valid but is not supported by the TIMAC</summary>
        UnsupportedAttribute = 0xF4,
        /// <summary>Beacon-enabled mode is not supported on the device.</summary>
        UnsupportedLegacy = 0xDE,
        /// <summary>The receiving device does not support security.</summary>
        UnsupportedSecurity = 0xDF,

        /// <summary>TX attempted before previous packet ACKed. Data in TX FIFO is discarded.</summary>
        Unsupported = 0x18,

        /// <summary>Writing RF registers to adjust frequency, when external amplifier is used.</summary>
        BadState = 0x19,

        /// <summary>No target is associated with a given channel.</summary>
        NoResources = 0x1A,

        /// <summary>ACK reception is pending.</summary>
        AckPending = 0x1B,

        /// <summary>A timeout occurred before completion of the operation.</summary>
        NoTime = 0x1C,

        /// <summary>The operation was terminated by the host.</summary>
        TxAborted = 0x1D
    }
}
