namespace Zalleren.APIData.Net2
{
    // Enums the first commit uses but does not hold; each has only the members its callers name.

    /// <summary>
    /// Outcome of an executed command.
    /// </summary>
    public enum CommandStatus
    {
        Successful
    }

    /// <summary>
    /// Kind of an Entity.
    /// </summary>
    public enum EntityType
    {
        Individual
    }

    /// <summary>
    /// Kind of value a custom field holds.
    /// </summary>
    public enum CustomFieldType
    {
        Text
    }

    /// <summary>
    /// Second-factor challenge chosen by the operator. ChallengeTypeEmail is the name the server
    /// side uses for Email; the app (authenticator) challenge is 1.
    /// </summary>
    public enum ChallengeType
    {
        Email = 0,
        Authenticator = 1,
        ChallengeTypeEmail = Email
    }

    /// <summary>
    /// Rights of an operator. The Local Web API names them OperatorRightsXxx; the cloud claims use
    /// the short names, where Administrator holds full rights and SystemEngineer is the engineer
    /// right. The numbers stored with an operator are not given in the source.
    /// </summary>
    public enum OperatorRights
    {
        None = 0,
        OperatorRightsTimesheetsOnly,
        OperatorRightsEventsOnly,
        OperatorRightsReadOnly,
        OperatorRightsTokenAdministrator,
        OperatorRightsTimesheetAdministrator,
        OperatorRightsSupervisor,
        OperatorRightsSystemEngineer,
        OperatorRightsFullRights,
        Operator,
        Guard,
        Administrator = OperatorRightsFullRights,
        SystemEngineer = OperatorRightsSystemEngineer
    }

    /// <summary>
    /// Event fields a search phrase is matched against.
    /// </summary>
    public enum EventFilterSearchFields
    {
        FirstName,
        LastName,
        EventType,
        EventDetail,
        Cardholder,
        BadgeId,
        AlarmComment,
        ReaderDetails
    }

    /// <summary>
    /// Event groups an event query may include.
    /// </summary>
    public enum EventFilterTypes
    {
        Alarms,
        Doors,
        Areas,
        Lifts,
        AlarmInputs,
        AlarmOutputs,
        System,
        Interlock
    }

    /// <summary>
    /// Named report date range.
    /// </summary>
    public enum DateRanges
    {
        Today,
        ThisMonth
    }

    /// <summary>
    /// Door relay a control command acts on; sent to the controller as its number.
    /// </summary>
    public enum DoorRelayId
    {
    }

    /// <summary>
    /// Reader LED flash pattern; sent to the controller as its number.
    /// </summary>
    public enum LedFlash
    {
    }

    /// <summary>
    /// Reader LED blink kind.
    /// </summary>
    public enum BlinkType
    {
    }

    /// <summary>
    /// IO board relay setting; sent to the board as its number.
    /// </summary>
    public enum IoBoardSettingStates
    {
    }
}
