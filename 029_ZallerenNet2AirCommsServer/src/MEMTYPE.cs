namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// FLASH is 0 and EEPROM is 1 by position, matching the byte passed to VerifyMemory.
    /// </summary>
    public enum MEMTYPE
    {
        FLASH,
        EEPROM,
    };
}
