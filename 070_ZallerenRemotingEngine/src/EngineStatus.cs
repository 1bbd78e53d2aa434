/*
 * Builds an XML status string for the engine: a root element holding the current time, the host
 * name, the start time and an event array. One GetStatus overload leaves the event array empty.
 * The other walks a list of queued notifications and writes one Net2EventValue element per item
 * into a StringBuilder. The BuildNet2EventDoc overloads write the opening part of that element and
 * look up the card holder's names in the database when a card number is set. GetStatus then
 * appends any extra fields and the closing tag.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Zalleren.Net2.Utils;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.AirCommsServer;

namespace Zalleren.Remoting.Engine
{
  /// <summary>
  /// Summary description for EngineStatus.
  /// This class generates a string out of the engine information.
  /// </summary>
  public static class EngineStatus
  {
    /// <summary>
    /// Composite format for the whole document. The arguments go in the order {0} current time, {1}
    /// host name, {2} start time, {3} pre-built event XML, so callers must pass them that way even
    /// though StartTime appears before Net2AppHost.
    /// </summary>
    private static string _skeletonDoc =
      "<EngineStatus>" +
        "<DateTime type=\"date\">{0}</DateTime>" +
        "<StartTime type=\"date\">{2}</StartTime>" +
        "<Net2AppHost>{1}</Net2AppHost>" +
        "<EventArray notes=\"Array of Net2EventValues\">{3}</EventArray>" +
      "</EngineStatus>";

    /// <summary>
    /// Opening part of one event element, with the closing Net2EventValue tag left off so GetStatus
    /// can append optional fields before closing it. Slot {6} takes the surname and {7} the
    /// forename.
    /// </summary>
    private static string eventSkeleton =
      "<Net2EventValue>" +
        "<EventType>{0}</EventType>" +
        "<EventSubType>{1}</EventSubType>" +
        "<Addrs>{2}</Addrs>" +
        "<SubAddrs>{3}</SubAddrs>" +
        "<DateTime type=\"date\">{4}</DateTime>" +
        "<CardNumber>{5}</CardNumber>" +
        "<UserForename>{7}</UserForename>" +
        "<UserSurname>{6}</UserSurname>";

    /// <summary>
    /// Wider event element for database events, also left open for the caller to close; slots 7 to
    /// 11 carry the extra event fields and {12} the forename.
    /// </summary>
    private static string dbEventSkeleton =
      "<Net2EventValue>" +
        "<EventType>{0}</EventType>" +
        "<EventSubType>{1}</EventSubType>" +
        "<Addrs>{2}</Addrs>" +
        "<SubAddrs>{3}</SubAddrs>" +
        "<DateTime type=\"date\">{4}</DateTime>" +
        "<CardNumber>{5}</CardNumber>" +
        "<UserForename>{12}</UserForename>" +
        "<UserSurname>{6}</UserSurname>" +
        "<EventId>{7}</EventId>" +
        "<EventDetail>{8}</EventDetail>" +
        "<IoBoardId>{9}</IoBoardId>" +
        "<InputId>{10}</InputId>" +
        "<OutputId>{11}</OutputId>";

    public static string GetStatus(DateTime serverStarted, string hostName)
    {
      // Passing an empty string for {3} gives an empty EventArray; invariant culture keeps date
      // formatting independent of the server locale.
      return string.Format(System.Globalization.CultureInfo.InvariantCulture, _skeletonDoc, DateTime.Now, hostName, serverStarted, "");
    }

    public static string GetStatus(DateTime serverStarted, string hostName, System.Collections.Generic.List<INet2Notify> acuEvents)
    {
      System.Text.StringBuilder docString = new System.Text.StringBuilder();

      docString.Append("<EngineQueue>");

      foreach (INet2Notify nextEvent in acuEvents)
      {
        // The as-cast picks the overload by static type: a Net2DbEvent gets the wider element plus
        // business object fields, and any other notification gets the base element.
        Net2DbEvent eventEx = nextEvent as Net2DbEvent;
        if (eventEx == null)
        {
          BuildNet2EventDoc(docString, nextEvent);
        }
        else
        {
          BuildNet2EventDoc(docString, eventEx);
          AddBusinessObjectParameters(docString, eventEx.BusinessObjectType, eventEx.BusinessObjectID);
        }

        // Notification and diagnostic fields go inside the still-open event element, after
        // whichever skeleton was written above; one item can match both checks.
        Net2Notification notification = nextEvent as Net2Notification;
        if (notification != null)
        {
          docString.AppendFormat("<NotificationType>{0}</NotificationType><AcuOnline>{1}</AcuOnline><AcuFault>{2}</AcuFault>",
                                  notification.NotificationType, notification.Online, notification.AcuStatus);
        }

        EasyproxDiagValuesNotification diagValues = nextEvent as EasyproxDiagValuesNotification;
        if (diagValues != null)
        {
          docString.AppendFormat("<DiagValues>{0}</DiagValues>", diagValues.DiagnosticValues.ToBase64String());
        }

        // Closes the element that BuildNet2EventDoc opened.
        docString.Append("</Net2EventValue>");
      }

      docString.Append("</EngineQueue>");

      // The event XML is wrapped in an EngineQueue element that sits inside EventArray, so an
      // empty list still yields an empty EngineQueue.
      return string.Format(System.Globalization.CultureInfo.InvariantCulture, _skeletonDoc, DateTime.Now, hostName, serverStarted, docString.ToString());
    }

    private static void AddBusinessObjectParameters(System.Text.StringBuilder docString, string businessObjectType, int businessObjectID)
    {
      // Nothing is written when the type is null, so the ID never appears on its own.
      if (businessObjectType != null)
      {
        docString.AppendFormat("<BusinessObjectType>{0}</BusinessObjectType>", businessObjectType);
        docString.AppendFormat("<BusinessObjectID>{0}</BusinessObjectID>", businessObjectID);
      }
    }

    private static void BuildNet2EventDoc(System.Text.StringBuilder docString, INet2Notify nextEvent)
    {
      string name = String.Empty;
      string forename = String.Empty;

      // The lookup runs only for positive card numbers; zero or negative leaves both names empty.
      if (nextEvent.CardNumber > 0)
      {
        // Find out if the card is assigned to a user
        string sql = "select name, forename from tbluser u, tblCard c where c.cardnumber = @cardNo and " +
          "u.iid = c.tbluserid and u.bdeleted = 0";
        
        SqlParameter[] parameters = new SqlParameter[] {
            new SqlParameter("@addr", (int)nextEvent.Addrs),
            new SqlParameter("@subaddr", (int)nextEvent.SubAddrs),
            new SqlParameter("@cardNo", (int)nextEvent.CardNumber),
            new SqlParameter("@event", nextEvent.EventTypeAsInt),
        };
        DataSet ds = DataProvider.GetDataSet(sql, parameters);

        // Names are taken only when exactly one undeleted user matches the card, so no match or
        // several matches leave them empty.
        if (ds.Tables[0].Rows.Count == 1)
        {
          name = ds.Tables[0].Rows[0]["name"].ToString();
          forename = ds.Tables[0].Rows[0]["Forename"].ToString();
        }
        ds.Clear();
        ds.Dispose();
      }

      // Database names are passed through SecurityElement.Escape so characters such as < or &
      // become XML entities.
      docString.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, eventSkeleton,
                              nextEvent.EventTypeAsInt,          // 0
                              (int)nextEvent.EventSubType,       // 1
                              nextEvent.Addrs,                   // 2
                              nextEvent.SubAddrs,                // 3
                              nextEvent.EventDateTime,           // 4
                              nextEvent.CardNumber,              // 5
                              System.Security.SecurityElement.Escape(name),     // 6
                              System.Security.SecurityElement.Escape(forename)); // 7
    }

    private static void BuildNet2EventDoc(System.Text.StringBuilder docString, Net2DbEvent nextEvent)
    {
      // The surname slot falls back to the user id as text: user id 42 with no single matching
      // card holder gives UserSurname 42 and an empty forename.
      int userId = nextEvent.UserId;
      string name = userId.ToString();
      string forename = String.Empty;

      // Unlike the base overload, any non-zero card number, negative included, triggers the
      // lookup.
      if (nextEvent.CardNumber != 0)
      {
        // Find out if the card is assigned to a user
        string sql = "select name, forename from tbluser u, tblCard c where c.cardnumber = @cardNo and " +
                        "u.iid = c.tbluserid and u.bdeleted = 0";

        SqlParameter[] parameters = new SqlParameter[] {
            new SqlParameter("@addr", (int)nextEvent.Addrs),
            new SqlParameter("@subaddr", (int)nextEvent.SubAddrs),
            new SqlParameter("@cardNo", (int)nextEvent.CardNumber),
            new SqlParameter("@event", nextEvent.EventTypeAsInt),
        };
        DataSet ds = DataProvider.GetDataSet(sql, parameters);

        if (ds.Tables[0].Rows.Count == 1)
        {
          name = ds.Tables[0].Rows[0]["name"].ToString();
          forename = ds.Tables[0].Rows[0]["Forename"].ToString();
        }
        ds.Clear();
        ds.Dispose();
      }

      // EventDetail is escaped like the names because it is free text placed inside an element.
      docString.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, dbEventSkeleton,
                              nextEvent.EventTypeAsInt,            // 0
                              (int)nextEvent.EventSubType,              // 1
                              nextEvent.Addrs,                          // 2
                              nextEvent.SubAddrs,                       // 3
                              nextEvent.EventDateTime,                  // 4
                              nextEvent.CardNumber,                     // 5
                              System.Security.SecurityElement.Escape(name), // 6
                              nextEvent.EventId,                        // 7
                              System.Security.SecurityElement.Escape(nextEvent.EventDetail), // 8
                              nextEvent.IoBoardId,                      // 9
                              nextEvent.InputId,                        // 10
                              nextEvent.OutputId,                       // 11
                              System.Security.SecurityElement.Escape(forename)); // 12
    }
  }
}
