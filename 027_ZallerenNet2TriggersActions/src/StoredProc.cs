namespace Zalleren.Net2.TriggersActions
{
    /// <summary>
    /// Names ActionProcess uses for the command queue: stored procedures and their parameters, and
    /// the parts of a queued command. The source does not hold this class; the names are chosen
    /// plainly. A queued command looks like
    /// &lt;command command="energiseOutput" created="dd/MM/yyyy H:mm:ss"&gt;&lt;reported/&gt;&lt;xml&gt;&lt;outputID&gt;3&lt;/outputID&gt;...&lt;/xml&gt;&lt;/command&gt;
    /// (the code itself reads "xml/serialnumber" and "ex/xml").
    /// </summary>
    internal static class StoredProc
    {
        // Queue procedures: the count of waiting commands (return value), one batch of (id, xml)
        // rows, delete one by id, and clear the "reported" marks at start-up.
        internal const string GetCommand = "CommandsCOUNT";
        internal const string GetOneCommand = "CommandsGET";
        internal const string CommandsDELETE = "CommandsDELETE";
        internal const string CommandsCommandID = "@CommandID";
        internal const string ResetActionReported = "CommandsResetReported";

        // A command element, its name attribute, its creation time and the node its outcome is written to.
        internal const string Command = "command";
        internal const string CommandsCommand = "command";
        internal const string CommandsCreated = "created";
        internal const string CommandsReported = "reported";

        // IO board outputs.
        internal const string GetMACAdressAndOutputIndexByOutputID = "IOBoardOutputGetMACAddressAndIndex";
        internal const string ActionOutput_ID = "@OutputID";
        internal const string CommandsActionOutput_ID = "xml/outputID";
        internal const string CommandsActionOutput_Duration = "xml/duration";
        internal const string CommandsActionOutput_RuleID = "xml/ruleID";
        internal const string CommandsActionOutput_InnerXml = "xml/state";

        // IO boards.
        internal const string CommandsActionIOB_MACAddress = "xml/macAddress";
        internal const string CommandsActionIOB_Name = "xml/name";
        internal const string CommandsActionIOB_FirmwareFile = "xml/firmwareFile";
        internal const string CommandsActionIOB_DebugSeconds = "xml/debugSeconds";
        internal const string CommandsActionIOB_DebugDisabled = "xml/debugDisabled";
        internal const string CommandsActionIOB_DebugEnabled = "xml/debugEnabled";

        // Firmware update results.
        internal const string FirmwareToIPDevicesSP = "IPDeviceFirmwareUpdateResultINSERT";
        internal const string ModuleStdFwUpdateDate = "@UpdateDate";
        internal const string ModuleStdFwUpdateResultId = "@UpdateResultID";
        internal const string ModuleStdFwVersion = "@FirmwareVersion";
        internal const string ModuleId = "@ModuleID";
        internal const string ModuleStdFwId = "@FirmwareID";
        internal const string UpdatingUserId = "@UpdatingUserID";

        // E-mail.
        internal const string CommandsActionEmail_To = "xml/to";
        internal const string CommandsActionEmail_Body = "xml/body";
        internal const string CommandsActionEmail_Subject = "xml/subject";
        internal const string CommandsActionEmail_IsTestEmail = "xml/isTestEmail";
        internal const string CommandsActionEmail_Delay = "xml/delay";
        internal const string CommandsActionEmail_DelayEmailId = "xml/emailID";
        internal const string CommandsActionEmail_DelayRuleID = "xml/ruleID";

        // SMS.
        internal const string CommandsActionSms_PhoneNumber = "xml/phoneNumber";
        internal const string CommandsActionSms_Message = "xml/message";
        internal const string CommandsActionSms_Delay = "xml/delay";
        internal const string CommandsActionSms_DelaySmsId = "xml/smsID";
        internal const string CommandsActionSms_DelayRuleID = "xml/ruleID";

        // Lockdown (also read for door control and temporary access).
        internal const string CommandsActionLockdown_InputID = "xml/inputID";
        internal const string CommandsActionLockdown_Duration = "xml/duration";
        internal const string CommandsActionLockdown_RuleID = "xml/ruleID";

        // Programs.
        internal const string CommandsActionRunExe_RuleID = "xml/ruleID";
        internal const string CommandsActionRunExe_ExeID = "xml/exeID";
        internal const string CommandsActionRunExe_Delay = "xml/delay";

        // Sounds.
        internal const string CommandsActionSound_DelayRuleID = "xml/ruleID";
        internal const string CommandsActionSound_DelaySoundId = "xml/soundID";
        internal const string CommandsActionSound_Delay = "xml/delay";

        // Temporary access.
        internal const string CommandsActionTempAccess_DoorGroupID = "xml/doorGroupID";
        internal const string CommandsActionTempAccess_TempAccessLevelID = "xml/tempAccessLevelID";

        // Rule history.
        internal const string CommandsActionUpdateRuleHistory_TARuleId = "xml/ruleID";
    }
}
