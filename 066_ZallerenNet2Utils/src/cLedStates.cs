/*
 * LED states as flags; each FLASH value is its ON and OFF bits together, e.g. RED_FLASH 3 = 1|2.
 */
using System;
namespace Zalleren.Net2.Utils
{
    [Flags]
    public enum cLedStates
    {
        RED_ON = 1,
        RED_OFF = 2,
        RED_FLASH = 3,
        YELLOW_ON = 4,
        YELLOW_OFF = 8,
        YELLOW_FLASH = 12
    }
}
