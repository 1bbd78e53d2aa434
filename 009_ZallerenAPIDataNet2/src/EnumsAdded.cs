namespace Zalleren.APIData.Net2
{
    // Enums the models and services use; each has only the members its callers name.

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
        // 0 is closed and 1 is open on the board (as 057's copy of this enum gives); a momentary
        // output follows them.
        MomentaryOutput = 2
    }

    /// <summary>
    /// Date range a saved report criteria row holds (ReportCriteria.DateRange); the stored numbers
    /// are not in the source, so they run from 0 in the order the callers name them.
    /// </summary>
    public enum ReportCriteriaDateRange
    {
        None = 0,
        NextDay = 1,
        Tomorrow = 2,
        ThisWeek = 3,
        NextWeek = 4
    }

    /// <summary>
    /// Ids of the fourteen user custom fields, 1 to 14 as the @c1..@c14 parameters take them, in
    /// the order UserMappingProfile builds them.
    /// </summary>
    public enum CustomFieldTypes
    {
        Title = 1,
        Department = 2,
        Company = 3,
        MobileTelephone = 4,
        Email = 5,
        SecondaryEmail = 6,
        Radius = 7,
        User2 = 8,
        EscortedBy = 9,
        Address = 10,
        Address2 = 11,
        Address3 = 12,
        Town = 13,
        Country = 14
    }

    /// <summary>
    /// Status flags of a user record.
    /// </summary>
    [System.Flags]
    public enum UserStatus
    {
        None = 0,
        Deleted = 1
    }
}
