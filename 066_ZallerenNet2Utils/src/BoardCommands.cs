namespace Zalleren.Net2.Utils
{
    /// <summary>
    /// Command codes of the reader and Air boards. The code values are not in the source: the
    /// members are numbered in order here, so a real board will not understand them until the
    /// codes are supplied.
    /// </summary>
    public enum BOARD_CMD
    {
        CMD_ADDR,
        CMD_ADJ_GAIN,
        CMD_BOARD_ID1,
        CMD_BOARD_ID2,
        CMD_BOARD_INF,
        CMD_EM4100_READ,
        CMD_ISO15693_INVENTORY,
        CMD_MF1_ANTICOLL,
        CMD_MF1_SEL_AUTH_KEY_A,
        CMD_READ_RES_REG,
        CMD_SEARCH_UID,
        CMD_SET_BUZZER,
        CMD_SET_PWM,
        CMD_TRAN_SET_REG,
        CMD_WRITE_REG_BLOCK4,
        EAB_GET_EAB_ADDRESS,
        GetFirmwareRevision,
        GetFirmwareVersion,
        ISP_ADD_4_PAGE_MESSAGE,
        ISP_STOP_SQUIRRELING,
        LiteMsgApply,
        RAMTP_OP_INFO,
        ReadAddressHeader,
        WriteRfSettingsToNVM,
    }

    /// <summary>
    /// Reply codes of the reader board. The code values are not in the source (see BOARD_CMD).
    /// </summary>
    public enum ACK_CODE
    {
        ACK_RESP_OK,
    }
}
