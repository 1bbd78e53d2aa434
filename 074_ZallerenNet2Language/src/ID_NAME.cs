namespace Zalleren.Net2.Language
{
    /// <summary>Keys of the default names given to an ACU's peripherals, looked up by name.</summary>
    public enum ID_NAME
    {
        eAlarmOutputName,
        eDoorContactName,
        eExitButtonName,
        ePsuName,
        eReaderName0,
        eReaderName1,
        eTamperName,
        eTimedDoorOpeningName,
        eTimedOpeningRelay2Name,
    }
}
