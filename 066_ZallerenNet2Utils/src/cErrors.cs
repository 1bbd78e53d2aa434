namespace Zalleren.Net2.Utils
{
    /// <summary>
    /// Codes are fixed numbers from the reader, so keep them as they are; tag errors are 40 to 45,
    /// the chip error is 50 and general errors are 60 and up.
    /// </summary>
    public enum cErrors
    {
        // Tag Errors
        NO_TOKEN = 40, // Can't find a token
        RWD_PASSWORD_REJECTED = 41, // The password sent was wrong.
        SERIAL_MISSMATCH = 42, // the serial number replied is not the same as what we requested 
        READ_BACK_MISSMATCH = 43, // we did a read back of what was written to eeprom
        PAGE_READ_FAILED = 44, // unable to read a seldtedcard eeprom page
        WRITE_FAILED = 45, // unable to write to a card eeprom page

        /// <summary>
        /// This one is raised when a token serial number is read before the chip is set.
        /// </summary>
        ASIC_NOT_SET = 50, // when trying to read token serial number but asic is not set!

        // General Errors
        UNKNOWN_COMMAND = 60, // If the reader is sent data, and the command is not recognised we get this
        LINK_CLOSED = 61, // (0.80)referes to USB Link, tinker with USB cable and re-attempt
        CORRUPT_DATA = 62, // Any type of data lose during comms
    }
}
