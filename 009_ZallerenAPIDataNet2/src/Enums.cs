namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// The different types of tokens a Net2 user can hold
    /// </summary>
    public enum UserTokenTypes
    {
        /// <summary>
        /// Unspecified is 0, so an unset or default token type reads as Unspecified.
        /// </summary>
        Unspecified = 0,
        ProxCard = 1,
        ProxIsoCard = 2,
        Keyfob = 3,
        HandsFreeToken = 4,
        Watchprox = 5,
        ProxIsoCardWithoutMagstripe = 6,
        // A token that is a Licence plate number.
        VehicleNumberPlate = 7,
        // A token that has a keycard component and a HandsFree Token component.
        HandsFreeKeyCard = 8,
        FingerprintVerificationCard = 9,
        TelephoneCallerId = 10,
        // Names the mock data store uses.
        Pin = 11,
        OMNIKEY = 12,
        Card = 13,
        Phone = 14,
        Biometric = 15,
        PC_Barcode = 16,
        // Added for the data services (011): a biometric PIN card token; its number is not in
        // the source.
        BiometricPinCard = 17
    }

    public enum SystemEventTypes
    {
        /// <summary>
        /// Values are explicit and non-contiguous, and the numbers are what get stored and
        /// compared, so existing members must keep their values when new ones are added.
        /// </summary>
        Operator = 550,
        AlarmActioned = 551,
        BackupSucceeded = 552,
        BackupFailed = 553,
        ArchiveSucceeded = 554,
        ArchiveFailed = 555,
        Server = 556,
        ServerError = 557,
        AddAcu = 558,
        AddAcuError = 559,
        ServerWarning = 560,
        SendMessageFailed = 561,
        ObjectChangedLowPriority = 568,
        Object = 569,
        /// <summary>
        /// Shares the value 569 with Object, so both names parse to the same value and ToString on
        /// 569 may return either name; compare by value, not by name.
        /// </summary>
        ObjectChanged = 569,
        UserDetails = 570,
        Timezone = 571,
        AccessLevel = 572,
        AcuConfiguration = 573,
        Area = 574,
        Report = 575,
        Antipassback = 576,
        SystemOperator = 577,
        FirmwareUpgradeError = 578,
        SiteGraphics = 579,
        RequestDoorOpen = 580,
        OpenDoorGroup = 581,
        CloseDoorGroup = 582,
        TriggerActionInfo = 583,
        UserDetails2 = 584,
        LockdownInitiatedByUser = 590,
        LockdownEndedByUser = 591,

        EventTableCorrupted = 700,
        // Added for the data services (011); the numbers are not in the source, so they follow
        // the highest one.
        OperatorsAPI = 701,
        UserCreate = 702,
        UserModify = 703,
        UserDelete = 704
    }

    public enum SystemEventSubTypes
    {
        /// <summary>
        /// These numbers overlap those in SystemEventTypes (550 to 592); a sub type means something
        /// only when paired with its event type.
        /// </summary>
        TemporaryAccessAssigned = 111,
        TemporaryAccessRevoked = 112,
        UserExemptFromLockdown = 130,
        Logon = 550,
        Logoff = 551,
        AlarmActionedBy = 552,
        InvalidDirectory = 560,
        StartStopError = 569,
        Started = 570,
        Stopped = 571,
        ClientConnected = 572,
        ClientDisconnected = 573,
        DatabaseCreated = 574,
        SoftwareUpdated = 575,
        WiegandSettingsModified = 577,
        BackupRestored = 578,
        AcuAddError = 579,
        NewAcuAddedSuccessfully = 580,
        TooManyDoors = 581,
        ModificationError = 589,
        Added = 590,
        Modified = 591,
        Deleted = 592,
        UserEventsDeleted = 593,
        FirmwareRefresh = 598,
        Reinstated = 599,
        // Added for the data services (011); the numbers are not in the source, so they follow
        // the highest one.
        APILogin = 600,
        APILogoff = 601,
        UserCreate = 602,
        UserModifyTokenAdded = 603,
        UserDeleteIndividual = 604,
    }

    /// <summary>
        /// Represents the relay action types
        /// </summary>
    public enum RelayAction
    {
        /// <summary>
        /// Closed
        /// </summary>
        Close = 0,

        /// <summary>
        /// Timed Open
        /// </summary>
        TimedOpen = 1,

        /// <summary>
        /// Hold Open
        /// </summary>
        HoldOpen = 2
    }

    public enum ReaderId
    {
        /// <summary>
        /// Zero-based, so Reader1 converts to 0 and Reader2 to 1.
        /// </summary>
        Reader1 = 0,
        Reader2 = 1
    }

    public enum ReportTypes
    {
        UserEvents = 0,
        DoorEvents = 1,
        PermissionsByUser = 2,
        PermissionsByDoor = 3,
        AccessLevels = 4,
        UserInfo = 5,
        // Names the mock data store uses.
        Report = 6,
        Alarm = 7
    }

        public enum ReportCriteriaTypes
    {
        /// <summary>
        /// Numbering starts at 1, so default(ReportCriteriaTypes), which is 0, matches no named
        /// member.
        /// </summary>
        User = 1,
        Department = 2,
        Peripheral = 3,
        Active = 4,
        EventType = 5,
        Weekday = 6,
        AccessLevel = 7,
        Address = 8,
        // Names the mock data store uses.
        EventTypes = 9,
        Users = 10,
        Doors = 11,
        AccessLevels = 12
    }
}
