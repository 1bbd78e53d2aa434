namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// FLASH is 0 and EEPROM is 1 by position, matching the byte passed to VerifyMemory.
    /// </summary>
    public enum MEMTYPE
    {
        FLASH,
        EEPROM,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        MEM_FLASH = FLASH,
        MEM_EEPROM = EEPROM,
        MEMTYPE_DATA = FLASH,
        MEMTYPE_APP = EEPROM,
    };
}
