namespace Zalleren.Net2.Language
{
    /// <summary>String ids of the Air comms server's log and nano texts, looked up by name.</summary>
    public enum StringId
    {
        IDS_ALV_NANO_FOUND,
        IDS_ALV_SCV_COMMISSIONING,
        IDS_ASSIGN_AIRCHANNEL,
        IDS_CARDCODE_KNOWN,
        IDS_COMISSIONING_NANO,
        IDS_EXPECTED_FROM_TO,
        IDS_FROM_TO,
        IDS_HEX_DATA_CONVERSION_ERROR,
        IDS_INVALID_ACU_ADDRESSS,
        IDS_MESSAGE_DATA_CONVERSION_FAILURE,
        IDS_NANO_CONFIGURED,
        IDS_NEW_ALV_NANO,
        IDS_NEW_ALV_NANO_FOUND,
        IDS_SEQUENCE_ID_EVENT,
        IDS_SN_ACU,
        IDS_UNEXPECTED_REQUEST,
        IDS_UNKNOWN_AIRCHANNEL,
        IDS_UNKNOWN_FROM_TO,
        IDS_WRONG_AIR_CHANNEL,
        IDS_ZERO_ONLINE_COUNTDOWN,
    }
}
