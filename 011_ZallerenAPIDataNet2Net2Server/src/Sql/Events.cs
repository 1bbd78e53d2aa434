/*
 * Builds SQL Server statements for reading and writing the event log. The Events class holds fixed
 * statements, several of them made by appending WHERE or AND text to a shared SELECT.
 * EventExtensions.ToSqlQuery turns an EventFilter into GetFilteredEvents plus its parameter values
 * and returns them together as a SqlQuery. Along the way it fills in default dates and a row
 * limit, maps each event category to a 0 or 1 flag, and for a search phrase splices full-text
 * CONTAINS conditions in ahead of the base query's ORDER BY. No code here runs a query; the text
 * and parameter sets are only built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalleren.Net2.Core;
using Zalleren.Net2.Utils;

namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    /// <summary>
    /// Pairs statement text with the values for its named parameters so that both travel together
    /// to whatever runs the query.
    /// </summary>
    public class SqlQuery
    {
        /// <summary>
        /// Complete statement text, including any search conditions spliced in by ToSqlQuery.
        /// </summary>
        public string Sql { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
    }

    /// <summary>
    /// Converts event filters into parameterised queries against the Events statements.
    /// </summary>
    public static class EventExtensions
    {
        public static SqlQuery ToSqlQuery(this EventFilter filter)
        {
            // With no start given, the window opens one year before now, passed through
            // BeginningOfDay.
            if (!filter.Start.HasValue)
            {
                filter.Start = DateTime.Now.AddYears(-1).BeginningOfDay();
            }

            // With no end given, the window closes at EndOfDay of the current date. A filter with
            // neither bound therefore covers about the last year.
            if (!filter.End.HasValue)
            {
                filter.End = DateTime.Now.EndOfDay();
            }

            // Seeded with the base query so search conditions can be appended and the ORDER BY
            // moved behind them afterwards.
            var sql = new System.Text.StringBuilder(Events.GetFilteredEvents);
            // MaxRows defaults to 100. Dates are passed as formatted strings, in both long and
            // short forms. Each category flag is 1 when TypeIds is null or contains that category,
            // and 0 otherwise: TypeIds of just Doors gives SupportDoorEvents 1 and the other seven
            // 0.
            var parameters = new Dictionary<string, object>
            {
                {Parameters.MaxRows, filter.MaxRows ?? 100},
                {Parameters.StartDate, filter.Start.Value.ToString(Formats.LongDateAndTime)},
                {Parameters.EndDate, filter.End.Value.ToString(Formats.LongDateAndTime) },
                {Parameters.StartDateShort, filter.Start.Value.ToString(Formats.ShortDate)},
                {Parameters.EndDateShort, filter.End.Value.ToString(Formats.ShortDate)},
                {Parameters.LastEventId, filter.LastEventId},
                {Parameters.SupportAlarmLogging, filter.TypeIds == null || filter.TypeIds.Contains(EventFilterTypes.Alarms) ? 1 : 0},
                {Parameters.SupportDoorEvents, filter.TypeIds == null || filter.TypeIds.Contains(EventFilterTypes.Doors) ? 1 : 0},
                {Parameters.SupportAreaEvents, filter.TypeIds == null || filter.TypeIds.Contains(EventFilterTypes.Areas) ? 1 : 0 },
                {Parameters.SupportLiftEvents, filter.TypeIds == null || filter.TypeIds.Contains(EventFilterTypes.Lifts) ? 1 : 0},
                {Parameters.SupportAlarmInputEvents, filter.TypeIds == null || filter.TypeIds.Contains(EventFilterTypes.AlarmInputs) ? 1 : 0},
                {Parameters.SupportAlarmOutputEvents, filter.TypeIds == null || filter.TypeIds.Contains(EventFilterTypes.AlarmOutputs) ? 1 : 0},
                {Parameters.SupportSystemEvents, filter.TypeIds == null || filter.TypeIds.Contains(EventFilterTypes.System) ? 1 : 0 },
                {Parameters.SupportInterlockEvents, filter.TypeIds == null || filter.TypeIds.Contains(EventFilterTypes.Interlock) ? 1 : 0}
            };

            // Without a phrase the base query is returned unchanged, still ending in its own ORDER
            // BY and row limit.
            if (string.IsNullOrWhiteSpace(filter.SearchPhrase))
            {
                return new SqlQuery { Sql = sql.ToString(), Parameters = parameters };
            }
            // Full-text CONTAINS treats a double-quoted term as a phrase, so an exact match on
            // gate 3 searches for the words "gate 3" together and in that order.
            if (!string.IsNullOrWhiteSpace(filter.SearchPhrase) && filter.SearchExactMatch)
            {
                filter.SearchPhrase = $"\"{filter.SearchPhrase}\"";
            }
            // A null SearchFields searches every field. The conditions are joined with AND, so a
            // row must match in every selected field, not just one of them.
            if (filter.SearchFields == null || filter.SearchFields.Contains(EventFilterSearchFields.EventDetail))
            {
                // Each condition starts on a fresh line after the existing text. It sits after the
                // ORDER BY until the splice at the end puts it before that clause.
                sql.AppendLine(@" AND (CONTAINS(evt.EventDetail, @EventDetailSearchTerm))");
                // Each field has its own parameter name, so selecting several fields adds several
                // entries that all hold the same phrase.
                parameters.Add("@EventDetailSearchTerm", filter.SearchPhrase);
            }

            if (filter.SearchFields == null || filter.SearchFields.Contains(EventFilterSearchFields.Cardholder))
            {
                // Matches either the badge or the cardholder's forename or surname.
                sql.AppendLine(@" AND ((CONTAINS(evt.Badge, @CardholderSearchTerm)) OR
                        (CONTAINS((cardHolder.FirstName, cardHolder.LastName), @CardholderSearchTerm)))");
                // This condition passes when either the badge or the name columns match.
                parameters.Add("@CardholderSearchTerm", filter.SearchPhrase);
            }

            if (filter.SearchFields == null || filter.SearchFields.Contains(EventFilterSearchFields.BadgeId))
            {
                // The logged badge; the cardholder's badge row is joined on it, so it is the same id.
                sql.AppendLine(@" AND (CONTAINS(evt.Badge, @BadgeIdSearchTerm))");
                parameters.Add("@BadgeIdSearchTerm", filter.SearchPhrase);
            }

            // Searches the alarm comment of the joined Log row. Events with no Log row have a null
            // comment and cannot satisfy this condition.
            if (filter.SearchFields == null || filter.SearchFields.Contains(EventFilterSearchFields.AlarmComment))
            {
                sql.AppendLine(@" AND (CONTAINS(logEvents.SpecialAlarmComment, @AlarmCommentSearchTerm))");
                parameters.Add("@AlarmCommentSearchTerm", filter.SearchPhrase);
            }

            // The reader controller comes from NodeList joined on the event's NodeId.
            if (filter.SearchFields == null || filter.SearchFields.Contains(EventFilterSearchFields.ReaderDetails))
            {
                // Searches the reader's controller name and the event's from and to area names.
                sql.AppendLine(@" AND ((CONTAINS(readerController.NodeName, @ReaderDetailsSearchTerm)) OR
                        (CONTAINS((evt.FromAreaName, evt.AreaName), @ReaderDetailsSearchTerm)))");
                // After this point the builder holds the base text followed by every appended
                // condition.
                parameters.Add("@ReaderDetailsSearchTerm", filter.SearchPhrase);
            }
            // The search conditions go before the ORDER BY clause of the base query.
            var orderBy = Events.GetFilteredEvents.LastIndexOf(" ORDER BY", StringComparison.Ordinal);
            // Trace: if the base is 900 characters with " ORDER BY" at 850, Remove(850, 50) cuts
            // the original clause. The appended conditions then slide back to start at 850, and
            // the cut 50 characters are added after them. The base text must contain " ORDER BY",
            // or LastIndexOf returns -1 and Remove throws.
            sql.Remove(orderBy, Events.GetFilteredEvents.Length - orderBy).Append(Events.GetFilteredEvents.Substring(orderBy));
            // Returns the same parameter dictionary, now extended with one entry per searched
            // field.
            return new SqlQuery { Sql = sql.ToString(), Parameters = parameters };
        }

    }
    /// <summary>
    /// Statement texts for the event log. Derived fields are built by concatenating earlier fields,
    /// so they must stay declared below the fields they use, because static initialisers run in
    /// textual order.
    /// </summary>
    public static class Events
    {
        public static readonly string GetLatestUnknownTokens = @"SELECT Evt.EventID, Evt.Address AS Application,EvLgTyp.[EventLogTypeTypeDescription] AS Event,
        Evt.DayCode, Evt.Blk, Evt.[Sub], Evt.UserD, Evt.EventDetail AS Details,  Door.DiD As ReaderId,Evt.Badge AS CardNumber,
		UD.CardType As BadgeType, operator.LoginName From Evlg AS Evt LEFT OUTER JOIN dbo.EvlgTyp AS EvLgTyp ON Evt.EventID = EvLgTyp.EventLogTypeId LEFT OUTER JOIN doorlist AS Door ON Door.DoorId = Evt.AreaId LEFT OUTER JOIN user_data AS UD ON Evt.Badge = UD.BadgeId inner join operator ON evt.opid = operator.opid WHERE (EvLgTyp.EventLogTypeId = 2) AND (NOT (Evt.Text LIKE '%pa_p_______' ESCAPE '%')) AND (Evt.UserD <= @MaxSectorId) ORDER BY Evt.TimeStamp DESC";
           

        public static readonly string GetStandardEvents = @"SELECT evt.[EventID]
                  , evt.[Address]
                  , evt.[EventDetail] AS[EventDetails]
                  , evt.[HasFired]
                  , evt.[TSInLocalFormat]
                  , evt.[TSInUTCFormat]
                  , evt.[LastUpdated]
                  , evt.[EventType]
                  , evt.[EventName]
                  , evt.[EventDesc]
                  , evt.[EventGroup]
                  , evt.[EventTypeTypeDescription] AS[EventType]
                  , evt.[NodeId]
                  , evt.[IsNetwork]
                  , evt.[DayCode]
                  , evt.[Badge]
                  , evt.[UserD]
                  , evt.[Evkey]
                  , evt.[EventSubTypeEvLgTypeId]
                  , evt.[Cipher]
                  , evt.[CustomTypes]
                  , evt.[Blk]
                  , evt.[SubType]
                  , evt.[BadgeMatch]
                  , evt.[NoC]
                  , evt.[KS]
                  , evt.[UserDAlt]
                  , evt.[Alt]
                  , evt.[BoardMode]
                  , evt.[CalcString]
                  , evt.[TraceD]
                  , evt.[Trs]
                  , evt.[PhyAddr]
                  , evt.[AreaName]
                  , evt.[FromAreaName]
                  , evt.[ToAreaName]
                  , types.EventTypeTypeDescription AS[EvLgTyp.EventLogTypeTypeDescription]
                  , cardType.[BadgeTypeName]
                  , cardType.[Description] AS[BadgeTypeDescription]
                  , cardType.[MifareTypeCode]
                  , cardType.[SectorCount]
                  , cardType.[SectorLength]
                  , cardHolder.[CardHolderId]
                  , cardHolder.[Initials]
                  , cardHolder.[FirstName]
                  , cardHolder.[LastName]
                  , cardHolder.[Title]
                  , cardHolder.[Birthday]
                  , cardHolder.[Active]
                  , cardHolder.[Username]
                  , cardHolder.[Password]
                  , cardHolder.[EmailAddress]
                  , cardHolder.[ForenameAlt]
                  , cardHolder.[SurnameAlt]
                  , cardHolder.[TitleAlt]
                  , cardHolder.[NameFormat]
                  , cardHolder.[BadgeDisplayFormat]
                  , cardHolder.[CardNoPrefix]
                  , cardHolder.[Nationality]
                  , cardHolder.[Gender]
                  , cardHolder.[Occupation]
                  , cardHolder.[TimeIndexId]
                  , cardHolder.[DateCreated] AS[CardHolderDatecreated]
                  , cardHolder.[DateModified]
                  , cardHolder.[EndDate]
                  , cardHolder.[DisableAccessGranted]
                  , cardHolder.[CopyLinkedCard]
                  , cardHolder.[CurrentImageKey]
                  , cardHolder.[CurrentPinKeypad]
                  , cardHolder.[CurrentPinTransaction]
                  , cardHolder.[Notes]
                  , cardHolder.[AuthRefHis] AS[CardholderAuthRefHis]
                  , cardHolder.[AuthRefHisEmpCode]
                  , cardHolder.[AuthRefHisCostCentre]
                  , cardHolder.[AuthRefHisDiscoveryCode]
                  , cardHolder.[DefaultCardNumber]
                  , cardHolder.[AuthRefPayroll]
                  , cardHolder.[ImportAction]
                  , cardHolder.[PersonalDetailsUserId]
                  , cardHolder.[SyncState]
                  , cardHolder.[ExternalId]
                  , cardHolder.[ExternalTs]
                  , cardHolder.[AgencyId] AS[CardHolderAgencyId]
                  , readerController.[NodeName]
                  , logEvents.[SpecialAlarmComment]
                  , logEvents.[LogTriggerElement]
                  , logEvents.[PriorityOfEvent]
                  , logEvents.[Controller]
                  , logEvents.[ControllerPort]
                  , logEvents.[ESKey]
                  , logEvents.[DPKey]
                  , logEvents.[LED]
                  , logEvents.[AntiPassbackLSet]
                  , logEvents.[EntityIDDead]
                  , logEvents.[SKeyAlt]
                  , logEvents.[ReaderOperationState]
                  , logEvents.[EventLogRelatedId]
                  , logEvents.[Cn]
                  , logEvents.[Cp]
                  , logEvents.[Inp]
                  , logEvents.[Ev]
                  , logEvents.[EO]
                  , logEvents.[Et]
                  , cardSupport.[SupportDoors]
                  , cardSupport.[SupportAreas]
                  , cardSupport.[SupportLifts]
                  , cardSupport.[SupportAlarms]
                  , cardSupport.[SupportInterlock]
                  , cardSupport.[SupportAssignAlarm]
                  , cardSupport.[SupportAlarmInputs]
                  , cardSupport.[SupportAlarmOutputs]
                  , cardSupport.[SupportSystemEvents]
                  , cardSupport.[SupportEmailEvents]
                  , cardSupport.[SupportControllerDownEvents]
                  , cardSupport.[SupportReaderDownEvents]
                  , cardSupport.[SupportDatabaseDownEvents]
                  , cardSupport.[SupportPowerFailEvents]
                  , cardSupport.[SupportAlarmLogging]
                  , cardSupport.[SupportAreaEvents]
                  , cardSupport.[SupportLiftEvents]
                  , cardSupport.[SupportDoorEvents]
                  , cardSupport.[SupportAlarmInputEvents]
                  , cardSupport.[SupportAlarmOutputEvents]
                  , cardSupport.[SupportViewAnyEvents]
                  , cardSupport.[SupportViewAlarmDetails]
                  , cardSupport.[SupportViewEventLog]
                  , cardSupport.[SupportAccessLevel]
                  , cardSupport.[AtTeKoIndex]
                  , cardSupport.[SupportInterlockEvents]
                  , cardSupport.[SupportLifts32Events]
                  , cardType.[Timestamp] As TimestampUD
                  , cardType.[Timestamp] AS TimestampBT
                  , mif.[Timestamp] AS [TimestampMif]
  FROM [EvLg] AS evt WITH (NOLOCK INDEX(EvLg_Index_EventID_DESC))
  INNER JOIN [EvLgTyp] AS types ON evt.EventID = types.EventLogTypeId
  LEFT OUTER JOIN [user_data] AS cardType ON cardType.BadgeId = evt.Badge
  LEFT OUTER JOIN [CardHolders] AS cardHolder ON cardType.CardHolderId = cardHolder.CardHolderId
  LEFT OUTER JOIN [NodeList] AS readerController ON readerController.NodeId = evt.NodeId
  LEFT OUTER JOIN [Log] AS logEvents ON logEvents.LogID = evt.EventID
  LEFT OUTER JOIN [CardSupport] AS cardSupport ON cardSupport.OperatorId = @OpId
  LEFT OUTER JOIN [mifare_data] AS mif ON cardType.BadgeId = mif.BadgeId";

public static readonly string GetFilteredEventsBySearchTerm = @"SELECT Evt.EventID, Evt.Address, Evt.EventDetail AS EventDetails, Evt.HasFired, Evt.TSInLocalFormat, 
                  Evt.TSInUTCFormat, Evt.LastUpdated, Evt.EventType, Evt.EventName, Evt.EventDesc, Evt.EventGroup,
                   EvLgTyp.EventLogTypeTypeDescription AS EventType, Evt.NodeId, Evt.IsNetwork, Evt.DayCode, Evt.Badge, Evt.UserD, Evt.Evkey, 
                  Evt.EventSubTypeEvLgTypeId, Evt.Cipher, Evt.CustomTypes, Evt.Blk, Evt.SubType, Evt.BadgeMatch, Evt.NoC, Evt.KS, Evt.UserDAlt, 
                  Evt.Alt, Evt.BoardMode, Evt.CalcString, Evt.TraceD, Evt.Trs, Evt.PhyAddr, Arealist.Name AS AreaName, Arealist_1.Name AS FromAreaName, 
                  Arealist_2.Name AS ToAreaName, EvLgTyp.EventLogTypeTypeDescription AS [EvLgTyp.EventLogTypeTypeDescription], user_data.CardType AS BadgeTypeName, 
                  user_data.Comment AS BadgeTypeDescription, user_data.MifareType AS MifareTypeCode, user_data.SectorCount, user_data.SectorLength, 
                  CardHolders.CardHolderID, CardHolders.Initials, CardHolders.Forename AS FirstName, CardHolders.Surname AS LastName, CardHolders.Title, 
                  CardHolders.Birthday, CardHolders.Active, CardHolders.Username, CardHolders.Password, CardHolders.EmailAddress, CardHolders.ForenameAlt, 
                  CardHolders.SurnameAlt, CardHolders.TitleAlt, CardHolders.NameFormat, CardHolders.BadgeDisplayFormat, CardHolders.CardNoPrefix, 
                  CardHolders.Nationality, CardHolders.Gender, CardHolders.Occupation, CardHolders.TimeIndexID, CardHolders.DateCreated AS CardHolderDatecreated, 
                  CardHolders.DateModified, CardHolders.EndDate, CardHolders.DisableAccessGranted, CardHolders.CopyLinkedCard, CardHolders.CurrentImageKey, 
                  CardHolders.CurrentPinKeypad, CardHolders.CurrentPinTransaction, CardHolders.Notes, CardHolders.AuthRefHis AS CardholderAuthRefHis, 
                  CardHolders.AuthRefHisEmpCode, CardHolders.AuthRefHisCostCentre, CardHolders.AuthRefHisDiscoveryCode, CardHolders.DefaultCardNumber, 
                  CardHolders.AuthRefPayroll, CardHolders.ImportAction, CardHolders.PersonalDetailsUserID, CardHolders.SyncState, CardHolders.ExternalID, 
                  CardHolders.ExternalTS, CardHolders.AgencyID AS CardHolderAgencyID, NodeList.NodeName, Log.SpecialAlarmComment, Log.LogTriggerElement, 
                  Log.PriorityOfEvent, Log.Controller, Log.ControllerPort, Log.ESKey, Log.DPKey, Log.LED, Log.AntiPassbackLSet, Log.EntityIDDead, Log.SKeyAlt, 
                  Log.ReaderOperationState, Log.EventLogRelatedID, Log.Cn, Log.Cp, Log.Inp, Log.Ev, Log.EO, Log.Et, CardSupport.SupportDoors, 
                  CardSupport.SupportAreas, CardSupport.SupportLifts, CardSupport.SupportAlarms, CardSupport.SupportInterlock, CardSupport.SupportAssignAlarm, 
                  CardSupport.SupportAlarmInputs, CardSupport.SupportAlarmOutputs, CardSupport.SupportSystemEvents, CardSupport.SupportEmailEvents, 
                  CardSupport.SupportControllerDownEvents, CardSupport.SupportReaderDownEvents, CardSupport.SupportDatabaseDownEvents, 
                  CardSupport.SupportPowerFailEvents, CardSupport.SupportAlarmLogging, CardSupport.SupportAreaEvents, CardSupport.SupportLiftEvents, 
                  CardSupport.SupportDoorEvents, CardSupport.SupportAlarmInputEvents, CardSupport.SupportAlarmOutputEvents, CardSupport.SupportViewAnyEvents, 
                  CardSupport.SupportViewAlarmDetails, CardSupport.SupportViewEventLog, CardSupport.SupportAccessLevel, CardSupport.AtTeKoIndex, 
                  CardSupport.SupportInterlockEvents, CardSupport.SupportLifts32Events, user_data.TimeStamp AS [TimestampUD], user_data.TimeStamp AS TimestampBT, 
                  dbo.mifare_data.TimeStamp AS TimestampMif
FROM     dbo.EvLg AS Evt INNER JOIN
                  dbo.EvLgTyp ON Evt.EventID = dbo.EvLgTyp.EventLogTypeId LEFT OUTER JOIN
                  dbo.user_data ON Evt.Badge = user_data.BadgeId LEFT OUTER JOIN
                  dbo.CardHolders ON user_data.CardHolderID = dbo.CardHolders.CardHolderID LEFT OUTER JOIN
                  dbo.NodeList ON Evt.NodeId = dbo.NodeList.NodeId LEFT OUTER JOIN
                  dbo.Log ON dbo.Log.LogID = Evt.EventID LEFT OUTER JOIN
                  CardSupport ON CardSupport.OperatorID = @OPID LEFT OUTER JOIN
                  dbo.mifare_data ON dbo.user_data.BadgeId = dbo.mifare_data.BadgeId
WHERE  (Evt.EventID <= @LastEventID)";

        public static readonly string GetFilteredEvents = GetStandardEvents + @" WHERE (types.SupportAlarmLogging = @SupportAlarmLogging OR 
                      types.SupportDoorEvents = @SupportDoorEvents OR 
                      types.SupportAreaEvents = @SupportAreaEvents OR 
                      types.SupportLiftEvents = @SupportLiftEvents OR 
                      types.SupportAlarmInputEvents = @SupportAlarmInputEvents OR 
                      types.SupportAlarmOutputEvents = @SupportAlarmOutputEvents OR 
                      types.SupportSystemEvents = @SupportSystemEvents OR 
                      types.SupportInterlockEvents = @SupportInterlockEvents ) 
                  AND (Evt.EventID <= @LastEventID) AND (evt.TimeStamp >= @StartDate AND evt.TimeStamp <= @EndDate) ORDER BY EventID DESC OFFSET 0 ROWS FETCH FIRST @MaxRows ROWS ONLY";

        public static readonly string GetUnfilteredEventsNewerThan = GetStandardEvents + @" WHERE Evt.EventID > @LastEventID AND (Evt.TimeStamp > @StartDate OR evt.TimeStamp > @StartDateShort) ORDER BY Evt.EventID DESC OFFSET 0 ROWS FETCH NEXT @MaxRows ROWS ONLY";

        public static readonly string GetEventsWhere = GetStandardEvents + @" WHERE types.EventLogTypeId = @EventTypeId AND Evt.EventID <= @LastEventID ORDER BY EventID DESC OFFSET 0 ROWS FETCH NEXT @MaxRows ROWS ONLY";

        public static readonly string AddNewSystemEvent = @"INSERT INTO [EvLg]
                                                               ([Address], [EventDetail], [HasFired], [TSInLocalFormat], [TSInUTCFormat],
                                                               [EventType], [EventName], [EventDesc], [EventGroup],
                                                               [DayCode], [Badge],
                                                               [BoardMode],
                                                               [EventID], [OpID], [PhyAddr], [OpAddr],[EventSubTypeEvLgTypeId])
                                                         VALUES ('2000-0011-00-00-00', @SystemDetail, 0, getdate(), getutcdate(),
                                                                 2, 'SYSTEM', @ErrorType, 2,
                                                                 0, '00000000',
                                                                 0,
                                                                 11, @OpId, '000000', '000000',1);SELECT @StdSp = @@IDENTITY FROM EvLg;";

        /// <summary>
        /// Selects events whose type has an AlarmSubTypeId above 0, whose Log row has Ack = 0, and
        /// whose timestamp is within the last 1000 days. Log is outer-joined, yet the Ack test
        /// rejects rows where it is null, so events without a Log row are excluded. It ends in a
        /// WHERE with no ORDER BY, so the variants below can append AND conditions.
        /// </summary>
        public static readonly string GetUnacknowledgedAlarms = @"SELECT EvLg.EventID, EvLg.Address, EvLg.EventDetail AS EventDetails, EvLg.HasFired, EvLg.TSInLocalFormat, 
                         EvLg.TSInUTCFormat, EvLg.LastUpdated, EvLg.EventType, EvLg.EventName, EvLg.EventDesc, EvLg.EventGroup, EvLgTyp.EventLogTypeTypeDescription AS EventType, 
                         EvLg.NodeId, EvLg.IsNetwork, EvLg.DayCode, EvLg.Badge, EvLg.UserD, EvLg.Evkey, EvLg.EventSubTypeEvLgTypeId, EvLg.Cipher, EvLg.CustomTypes, 
                         EvLg.Blk, EvLg.SubType, EvLg.BadgeMatch, EvLg.NoC, EvLg.KS, EvLg.UserDAlt, EvLg.Alt, EvLg.BoardMode, EvLg.CalcString, EvLg.TraceD, EvLg.Trs, 
                         EvLg.PhyAddr, Arealist.Name AS AreaName, Arealist_1.Name AS FromAreaName, Arealist_2.Name AS ToAreaName, EvLgTyp.EventLogTypeTypeDescription AS [EvLgTyp.EventLogTypeTypeDescription], 
                         user_data.CardType AS BadgeTypeName, user_data.Comment AS BadgeTypeDescription, user_data.MifareType AS MifareTypeCode, user_data.SectorCount, user_data.SectorLength, 
                         CardHolders.CardHolderID, CardHolders.Initials, CardHolders.Forename AS FirstName, CardHolders.Surname AS LastName, CardHolders.Title, CardHolders.Birthday, 
                         CardHolders.Active, CardHolders.Username, CardHolders.Password, CardHolders.EmailAddress, CardHolders.ForenameAlt, CardHolders.SurnameAlt, CardHolders.TitleAlt, 
                         CardHolders.NameFormat, CardHolders.BadgeDisplayFormat, CardHolders.CardNoPrefix, CardHolders.Nationality, CardHolders.Gender, CardHolders.Occupation, 
                         CardHolders.TimeIndexID, CardHolders.DateCreated AS CardHolderDateCreated, CardHolders.DateModified, CardHolders.EndDate, CardHolders.DisableAccessGranted, 
                         CardHolders.CopyLinkedCard, CardHolders.CurrentImageKey, CardHolders.CurrentPinKeypad, CardHolders.CurrentPinTransaction, CardHolders.Notes, 
                         CardHolders.AuthRefHis AS CardHolderAuthRefHis, CardHolders.AuthRefHisEmpCode, CardHolders.AuthRefHisCostCentre, CardHolders.AuthRefHisDiscoveryCode, 
                         CardHolders.DefaultCardNumber, CardHolders.AuthRefPayroll, CardHolders.ImportAction, CardHolders.PersonalDetailsUserID, CardHolders.SyncState, CardHolders.ExternalID, 
                         CardHolders.ExternalTS, CardHolders.AgencyID AS CardHolderAgencyID, NodeList.NodeName, Log.SpecialAlarmComment, Log.LogTriggerElement, Log.PriorityOfEvent, Log.Controller, 
                         Log.ControllerPort, Log.ESKey, Log.DPKey, Log.LED, Log.AntiPassbackLSet, Log.EntityIDDead, Log.SKeyAlt, Log.ReaderOperationState, Log.EventLogRelatedID, Log.Cn, 
                         Log.Cp, Log.Inp, Log.Ev, Log.EO, Log.Et, CardSupport.SupportDoors, CardSupport.SupportAreas, CardSupport.SupportLifts, CardSupport.SupportAlarms, CardSupport.SupportInterlock, 
                         CardSupport.SupportAssignAlarm, CardSupport.SupportAlarmInputs, CardSupport.SupportAlarmOutputs, CardSupport.SupportSystemEvents, CardSupport.SupportEmailEvents, 
                         CardSupport.SupportControllerDownEvents, CardSupport.SupportReaderDownEvents, CardSupport.SupportDatabaseDownEvents, CardSupport.SupportPowerFailEvents, CardSupport.SupportAlarmLogging, 
                         CardSupport.SupportAreaEvents, CardSupport.SupportLiftEvents, CardSupport.SupportDoorEvents, CardSupport.SupportAlarmInputEvents, CardSupport.SupportAlarmOutputEvents, 
                         CardSupport.SupportViewAnyEvents, CardSupport.SupportViewAlarmDetails, CardSupport.SupportViewEventLog, CardSupport.SupportAccessLevel, CardSupport.AtTeKoIndex, 
                         CardSupport.SupportInterlockEvents, CardSupport.SupportLifts32Events, user_data.TimeStamp AS TimestampUD, user_data.TimeStamp AS TimestampBT, dbo.mifare_data.TimeStamp AS TimestampMif
FROM            dbo.EvLg INNER JOIN
                         dbo.EvLgTyp ON dbo.EvLg.EventID = dbo.EvLgTyp.EventLogTypeId LEFT OUTER JOIN
                         dbo.user_data ON dbo.EvLg.Badge = dbo.user_data.BadgeId LEFT OUTER JOIN
                         dbo.CardHolders ON dbo.user_data.CardHolderID = dbo.CardHolders.CardHolderID LEFT OUTER JOIN
                         dbo.NodeList ON dbo.EvLg.NodeId = dbo.NodeList.NodeId LEFT OUTER JOIN
                         dbo.Log ON dbo.Log.LogID = dbo.EvLg.EventID LEFT OUTER JOIN
                         dbo.CardSupport ON dbo.CardSupport.OperatorID = @SELECTOPID LEFT OUTER JOIN
                         dbo.mifare_data ON dbo.user_data.BadgeId = dbo.mifare_data.BadgeId
WHERE        (dbo.EvLgTyp.AlarmSubTypeId > 0) AND (Evt.TimeStamp > DATEADD(day, - 1000, GETDATE())) AND (dbo.Log.Ack = 0)";

        /// <summary>
        /// Narrows the unacknowledged alarms to one event address.
        /// </summary>
        public static readonly string GetUnacknowledgedAlarmsByAddress = GetUnacknowledgedAlarms + @" AND (dbo.EvLg.Address = @Address)";
        /// <summary>
        /// Narrows the unacknowledged alarms to a single event id, so it yields at most one event,
        /// though outer joins can repeat it.
        /// </summary>
        public static readonly string GetUnacknowledgedAlarmByEventID = GetUnacknowledgedAlarms + @" AND (dbo.EvLg.EventID = @EventId)";

        /// <summary>
        /// Sorted by type description and then subtype, so the subtypes of each type are listed
        /// together.
        /// </summary>
        public static readonly string GetEventTypes = @"SELECT EventLogTypeId, EventTypeDescription, EventLogTypeTypeDescription, EventLogTypeSubTypeDescription FROM EvLgTyp ORDER BY EventLogTypeTypeDescription, EventLogTypeSubTypeDescription";
        /// <summary>
        /// DISTINCT applies to the pair, so a subtype description shared by several type ids
        /// appears once per id.
        /// </summary>
        public static readonly string GetEventSubTypes = @"SELECT DISTINCT EventLogTypeSubTypeDescription, EventLogTypeId from EvLgTyp ORDER BY EventLogTypeSubTypeDescription";
    }
}
