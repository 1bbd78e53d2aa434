namespace Zalleren.Net2.IOBoardInterface.Properties
{
    /// <summary>
    /// SQL text used by IPDevice.
    /// </summary>
    internal static class GConst
    {
        /// <summary>@serial_no: the board's formatted MAC address, as the other tblIPDevices queries match it.</summary>
        public const string SELECT_IOBOARD_BY_MAC =
            "SELECT serial_no, dhcp_enabled, static_ip_address, static_subnet_mask, static_gateway FROM dbo.tblIPDevices WHERE serial_no = @serial_no AND deleted = 0";
    }
}
