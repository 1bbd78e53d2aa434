/*
 * Turns trigger-and-action rule rows from the SQL database into XML command documents for wired
 * door controllers, wireless locks and IO boards, and owns the background thread that polls for
 * that work. The constructor starts the poll thread at once; Start builds a new thread only when
 * there is none or the old one has stopped, and Stop clears the run flag and aborts the thread if
 * it has not ended within 30 ms. Reader helpers load ACU devices, relays, IO board outputs, access
 * levels and temporary-access users for a rule, and the Get...XMLDocument builders turn them into
 * toControl or Net2Action documents. The two Raise methods hand a document to subscribers of
 * RunActionEvent or RunWirelessActionEvent. IO board commands go straight into tbl_iob_io_command,
 * and timed actions are recorded through the AddTriggerAction stored procedure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using log4net;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.IOBoardInterface;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.TriggersActions
{
    public partial class TAActionProcessor
    {
        /// <summary>
        /// One logger shared by every instance, named after the declaring type found through
        /// reflection.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Controller passed in at construction; only its Source is read here, copied once into the
        /// Source property.
        /// </summary>
        private readonly Net10Ctrl _net10Ctrl;
        /// <summary>
        /// Current poll thread; replaced by InitListenThread each time Start finds it stopped, and
        /// null only if the thread was never created.
        /// </summary>
        private Thread _pollDatabaseThread;
        /// <summary>
        /// Set true just before a new thread starts and set false by Stop before it joins, so it is
        /// the only signal the running loop gets to end without an abort.
        /// </summary>
        private bool _runPollDatabaseThread;

        /// <summary>
        /// Construction has a side effect: the poll thread is already running when the constructor
        /// returns, so a Start call right after it changes nothing.
        /// </summary>
        public TAActionProcessor(Net10Ctrl theNet10Ctrl)
        {
            _logger.Info("SmartAction ActionProcessor - Entered CTOR");
            _net10Ctrl = theNet10Ctrl;
            Source = _net10Ctrl.Source;
            InitListenThread();
            _logger.Info("SmartAction ActionProcessor - Exit CTOR");
        }

        /// <summary>
        /// Restarts polling only when it is not already running. A thread whose state has the
        /// Stopped bit is replaced; any other live state (running, waiting, sleeping) is left
        /// alone, so repeated Start calls never create a second poller.
        /// </summary>
        public void Start()
        {
            if (_pollDatabaseThread != null)
            {
                // ThreadState is a flags enum, so the Stopped bit is tested with a mask rather
                // than by equality.
                if ((_pollDatabaseThread.ThreadState & ThreadState.Stopped) != 0)
                {
                    InitListenThread();
                }
            }
            else
            {
                InitListenThread();
            }
        }

        /// <summary>
        /// Stop is a no-op before any thread exists. Otherwise it clears the run flag and gives the
        /// thread 30 milliseconds to finish before forcing it with Abort.
        /// </summary>
        public void Stop()
        {
            if (_pollDatabaseThread == null)
            {
                return;
            }

            _runPollDatabaseThread = false;

            // Join takes milliseconds here, so the wait is 30 ms, not 30 seconds.
            if (!_pollDatabaseThread.Join(30))
            {
                _pollDatabaseThread.Abort();
            }
        }

        /// <summary>
        /// Source label copied from the controller in the constructor; it can be reassigned later
        /// because it has a public setter.
        /// </summary>
        public string Source { get; set; }

        #region Listen for DataBase Thread methods

        /// <summary>
        /// Always creates a brand-new Thread object, because a .NET thread cannot be started twice.
        /// The run flag is set before Start so the new loop never sees a stale false left by an
        /// earlier Stop.
        /// </summary>
        private void InitListenThread()
        {
            _runPollDatabaseThread = true;

            // IsBackground means this thread does not keep the process alive at shutdown even if
            // Stop is never called.
            _pollDatabaseThread =
                new Thread(PollDatabaseParallelThreadWorker)
                    {
                        Name = "SmartAction ActionProcessor - Poll Trigger&Action table parallel thread",
                        IsBackground = true
                    };

            _pollDatabaseThread.Start();
        }

        #endregion

        #region XMLDocument methods

        /// <summary>
        /// Builds one Door element per relay and wraps them in a toControl element whose category
        /// is the Net2ControllCategory description. The Index attribute carries the chosen
        /// operation. close gives Index 0 with OpenPeriod 0. open with no positive duration gives
        /// Index 2. A timed open gives Index 1 with OpenPeriod in whole seconds. toggle adds
        /// nothing. With no relays the result is an empty toControl element, which still loads.
        /// </summary>
        private static XmlDocument GetControlDoorRelayXMLDocument(IEnumerable<ACUDetails> relays)
        {
            var sAction = string.Empty;
            foreach (var rel in relays)
            {
                // The switch reads Action, which GetACURelaysForRule parses from the param1
                // column.
                RelayActionEnum enumAction = rel.Action;
                switch (enumAction)
                {
                    case RelayActionEnum.close:
                        sAction += string.Format(
                            "<Door ControllerType=\"{0}\" ControllerAddress=\"{1}\" IsInput=\"0\" Index=\"{2}\" Allow = \"1\" OpenPeriod=\"0\"/>",
                            rel.Address,
                            rel.RelayId,
                            0);
                        break;
                    case RelayActionEnum.open:
                        // A zero or negative Duration is treated as an untimed open, so it takes
                        // Index 2 instead of the timed form.
                        if (rel.Duration <= 0)
                        {
                            sAction += string.Format(
                            "<Door ControllerType=\"{0}\" ControllerAddress=\"{1}\" IsInput=\"0\" Index=\"{2}\" Allow = \"1\" OpenPeriod=\"0\"/>",
                            rel.Address,
                            rel.RelayId,
                            2);
                        }
                        else
                        {
                            // Integer division truncates, so a DurationInMilliseconds of 2500
                            // gives OpenPeriod 2.
                            sAction += string.Format(
                            "<Door ControllerType=\"{0}\" ControllerAddress=\"{1}\" IsInput=\"0\" Index=\"{2}\" Allow = \"1\" OpenPeriod=\"{3}\"/>",
                            rel.Address,
                            rel.RelayId,
                            1,
                            rel.DurationInMilliseconds / 1000);
                        }
                        break;
                    case RelayActionEnum.toggle:
                        break;
                }
            }

            sAction = string.Format(
                    "<toControl category=\"{0}\">{1}</toControl>",
                    ActionDescription.GetDescription(ActionTypeEnum.Net2ControllCategory),
                    sAction);

            var doc = new XmlDocument();
            doc.LoadXml(sAction);
            return doc;
        }

        private static XmlDocument GetSendMessageXMLDocument(ActionDetail action)
        {
            var sAction = string.Format("<SendMessage description=\"Send message({0}) Triggerid=\"{1}\" Eventid =\"{2}\"",
                action.EnumDescription, action.RuleID, action.EventID);

            var doc = new XmlDocument();
            doc.LoadXml(sAction);
            return doc;
        }

        /// <summary>
        /// Returns null, not an empty document, when the rule has no active sound link, so callers
        /// must check for null before using the result. Only the first matching row is used, and
        /// the file name goes into CDATA so path characters need no escaping.
        /// </summary>
        private static XmlDocument GetPlaySoundOnServerXMLDocument(ActionDetail action)
        {
            // Get the sound file to be played alond with timeplayed
            System.Data.DataSet ds =
                DataProvider.GetDataSet(
                    string.Format(
                        "SELECT wavlink.id,tim.timebegan FROM wavlink,tbl_ev_link_trig_plw as wav,tbl_ev_trig_act as tba , tbl_sys_event_log_1 as tim WHERE tba.trigger_id = wav.trigger_id AND tba.event_id = tim.log_id AND wav.trigger_id ={0}  AND wav.activeplw = 1",
                        action.RuleID));

            if (ds.Tables[0].Rows.Count <= 0)
            {
                return null;
            }

            DataRow dr = ds.Tables[0].Rows[0];

            var sAction = string.Format(
                    "<PlayWAV description=\"{0}\"><wavfile><![CDATA[{1}]]></wavfile><playtime>{2}</playtime></PlayWAV>",
                    action.EnumDescription, Convert.ToString(dr["wavlink.wavfile"]), Convert.ToInt32(dr["tim.timebegan"]));

            var doc = new XmlDocument();

            doc.LoadXml(sAction);
            return doc;
        }

        /// <summary>
        /// Builds a lockdown broadcast whose routingkey targets the server exception queue. The
        /// inner command is written with entity escapes, so the action and queue wrapper are
        /// character data of Net2Action after loading. The card numbers come from emmodelinkemp
        /// rows that are not flagged 'D' and are linked to this rule.
        /// </summary>
        private static XmlDocument GetLockdownXMLDocument(ActionDetail action)
        {
            var cardsNodes = new StringBuilder();

            // Get list of card id numbers to include on emmodelinkemp
            using (
                System.Data.DataSet ds =
                    DataProvider.GetDataSet(
                        string.Format(
                            "SELECT EmpNo FROM emmodelinkemp,tbl_ev_trig_act WHERE emmodelinkemp.CHANGED != 'D' AND trigger_id = {0} AND event_id = action_id AND userid = credential_id AND item_type = 1 AND flags = 7",
                            action.RuleID)))
            {
                // With no matching cards, one empty CardId element is still written, so the arg1
                // section is never left with no card entry.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        cardsNodes.AppendFormat("<CardId>{0}</CardId>", dr["EmpNo"]);
                    }
                }
                else
                {
                    cardsNodes.AppendFormat("<CardId>{0}</CardId>", string.Empty);
                }
            }

            string sAction =
                    string.Format(
                        "<Net2Action routingkey=\"BROADCAST.SERVER.NET2EXCEPTION\">&lt;command&gt;&lt;action&gt;{0}&lt;/action&gt;&lt;parameters&gt;&lt;queue&gt;SERVER&lt;/queue&gt;&lt;arg1&gt;{1}&lt;/arg1&gt;&lt;/parameters&gt;&lt;/command&gt;</Net2Action>",
                        action.EnumDescription,
                        cardsNodes);

            var doc = new XmlDocument();
            doc.LoadXml(sAction);
            return doc;
        }

        /// <summary>
        /// Builds the wired open-door document from reader-type devices that have the
        /// DoorIsSelected flag set. Each reader action maps to a relay index: Relay1Opens or
        /// Relay1Toggles gives Index 0, Relay2Opens gives Index 1, BothRelaysOpen gives Index 0,
        /// and any other action is skipped. The category is the description of ActionDoorEnum.left.
        /// </summary>
        private static XmlDocument GetOpenDoorsXMLDocument_Wired(
            IEnumerable<ACUDetails> acus,
            TriggerDetail trigger)
        {
            var sbNodes = new StringBuilder();
            var doc = new XmlDocument();

            foreach (ACUDetails acu in acus.Where(
                r =>
                (r.Type == DeviceType.VariableReaderInfo || r.Type == DeviceType.NonBioMetricInfo) &&
                ((r.StatusFlag & DoorStatusFlagEnum.DoorIsSelected) == DoorStatusFlagEnum.DoorIsSelected)))
            {
                // The Where clause has already kept only selected doors, so this test passes for
                // every door here. The effect is that a door survives only when the trigger is a
                // Schedule rule whose Address equals the door's address.
                if ((acu.StatusFlag & DoorStatusFlagEnum.DoorIsSelected) == DoorStatusFlagEnum.DoorIsSelected)
                {
                    if ((int) trigger.RuleType != (int) TriggerTypeEnum.Schedule)
                    {
                        continue;
                    }

                    if (trigger.Address != acu.Address)
                    {
                        continue;
                    }
                }

                switch (acu.ReaderAction)
                {
                    case ReaderActionEnum.Relay1Opens:
                    case ReaderActionEnum.Relay1Toggles:
                        {
                            sbNodes.AppendFormat(
                                "<Door ControllerType=\"{0}\" ControllerAddress=\"{1}\" IsInput=\"0\" Index=\"{2}\" Allow=\"1\" OpenPeriod=\"{3}\" />",
                                acu.Address,
                                acu.DoorOpenTime,
                                0,
                                string.Empty);
                        }
                        break;
                    case ReaderActionEnum.Relay2Opens:
                        {
                            sbNodes.AppendFormat(
                                "<Door ControllerType=\"{0}\" ControllerAddress=\"{1}\" IsInput=\"0\" Index=\"{2}\" Allow=\"1\" OpenPeriod=\"{3}\" />",
                                acu.Address,
                                acu.DoorOpenTime,
                                1,
                                string.Empty);
                        }
                        break;
                    case ReaderActionEnum.BothRelaysOpen:
                        {
                            sbNodes.AppendFormat(
                                "<Door ControllerType=\"{0}\" ControllerAddress=\"{1}\" IsInput=\"0\" Index=\"{2}\" Allow=\"1\" OpenPeriod=\"{3}\" />",
                                acu.Address,
                                acu.DoorOpenTime,
                                0,
                                "<OpenPeriod>15</OpenPeriod>");
                        }

                        break;
                    default:
                        continue;
                }
            }

            // When nothing was appended, the returned XmlDocument was never loaded and has no
            // DocumentElement. Callers must check that before sending it.
            if (sbNodes.Length > 0)
            {
                string sAction = string.Format(
                    "<toControl category=\"{0}\">{1}</toControl>",
                    GetEnumDescription(ActionDoorEnum.left),
                    sbNodes);
                doc.LoadXml(sAction);
            }

            return doc;
        }

        /// <summary>
        /// Wireless open: one Door element per Lock-type device and no selection or trigger
        /// filtering. The category comes from the Net2Wireless_OpenDoor description, and an empty
        /// device list still yields a loaded, empty toControl element.
        /// </summary>
        private static XmlDocument GetOpenDoorsXMLDocument_Wireless(IEnumerable<ACUDetails> acus)
        {
            var sbNodes = new StringBuilder();
            foreach (ACUDetails acu in acus.Where(r => r.Type == DeviceType.Lock))
            {
                sbNodes.AppendFormat(
                    "<Door ControllerType=\"{0}\" ControllerAddress=\"{1}\"/>",
                    acu.Address,
                    acu.DoorOpenTime);
            }

            string sAction = string.Format(
                    "<toControl category=\"{0}\">{1}</toControl>",
                    ActionDescription.GetDescription(ActionTypeEnum.Net2Wireless_OpenDoor),
                    sbNodes);

            var doc = new XmlDocument();
            doc.LoadXml(sAction);
            return doc;
        }

        /// <summary>
        /// Wired close: every reader-type device gets a Door element with Index 0 and an empty
        /// OpenPeriod, with no selection or trigger checks. The category is the ActionDoorEnum.none
        /// description. Unlike the open and hold-open builders, the document is always loaded, even
        /// with no doors.
        /// </summary>
        private static XmlDocument GetCloseDoorsXMLDocument_Wired(IEnumerable<ACUDetails> acus)
        {
            var sbNodes = new StringBuilder();
            foreach (ACUDetails acu in acus.Where(
                r =>
                (r.Type == DeviceType.VariableReaderInfo || r.Type == DeviceType.NonBioMetricInfo)))
            {
                sbNodes.AppendFormat(
                    "<Door ControllerType=\"{0}\" IsInput=\"0\" Index=\"0\" Allow=\"1\" OpenPeriod=\"\" />",
                    acu.Address);
            }

            string sAction = string.Format(
                    "<toControl category=\"{0}\">{1}</toControl>",
                    GetEnumDescription(ActionDoorEnum.none),
                    sbNodes);

            var doc = new XmlDocument();
            doc.LoadXml(sAction);
            return doc;
        }

        /// <summary>
        /// Wireless close: only Lock-type devices are used, and the category comes from the
        /// Net2Wireless_CloseDoor description.
        /// </summary>
        private static XmlDocument GetCloseDoorsXMLDocument_Wireless(IEnumerable<ACUDetails> acus)
        {
            var sbNodes = new StringBuilder();
            foreach (ACUDetails acu in acus.Where(r => r.Type == DeviceType.Lock))
            {
                sbNodes.AppendFormat(
                    "<Door ControllerType=\"{0}\" ControllerAddress=\"{1}\" ></Door>",
                    acu.Address);
            }

            string sAction = string.Format(
                    "<toControl category=\"{0}\">{1}</toControl>",
                    ActionDescription.GetDescription(ActionTypeEnum.Net2Wireless_CloseDoor),
                    sbNodes);
            var doc = new XmlDocument();
            doc.LoadXml(sAction);
            return doc;
        }

        /// <summary>
        /// Wired hold-open uses the same relay-index mapping as the open builder but leaves out
        /// ControllerAddress and uses the ActionDoorEnum.right category. The Where here does not
        /// filter on selection. A door without DoorIsSelected is always included, while a selected
        /// door needs a Schedule trigger at the same address.
        /// </summary>
        private static XmlDocument GetHoldOpenDoorsXMLDocument_Wired(
            IEnumerable<ACUDetails> acus,
            TriggerDetail trigger)
        {
            var sbNodes = new StringBuilder();
            var doc = new XmlDocument();

            foreach (ACUDetails acu in acus.Where(
                r =>
                (r.Type == DeviceType.VariableReaderInfo || r.Type == DeviceType.NonBioMetricInfo)))
            {
                if ((acu.StatusFlag & DoorStatusFlagEnum.DoorIsSelected) == DoorStatusFlagEnum.DoorIsSelected)
                {
                    if ((int)trigger.RuleType != (int)TriggerTypeEnum.Schedule)
                    {
                        continue;
                    }

                    if (trigger.Address != acu.Address)
                    {
                        continue;
                    }
                }

                switch (acu.ReaderAction)
                {
                    case ReaderActionEnum.Relay1Opens:
                    case ReaderActionEnum.Relay1Toggles:
                        {
                            sbNodes.AppendFormat(
                                "<Door ControllerType=\"{0}\" IsInput=\"0\" Index=\"{1}\" Allow=\"1\" OpenPeriod=\"{2}\"/>",
                                acu.Address,
                                0,
                                string.Empty);
                        }
                        break;
                    case ReaderActionEnum.Relay2Opens:
                        {
                            sbNodes.AppendFormat(
                                "<Door ControllerType=\"{0}\" IsInput=\"0\" Index=\"{1}\" Allow=\"1\" OpenPeriod=\"{2}\"/>",
                                acu.Address,
                                1,
                                string.Empty);
                        }
                        break;
                    case ReaderActionEnum.BothRelaysOpen:
                        {
                            sbNodes.AppendFormat(
                                "<Door ControllerType=\"{0}\" IsInput=\"0\" Index=\"{1}\" Allow=\"1\" OpenPeriod=\"{2}\"/>",
                                acu.Address,
                                0,
                                "<OpenPeriod>15</OpenPeriod>");
                        }
                        break;
                    default:
                        continue;
                }
            }

            // As with the open builder, an empty node list leaves the returned document unloaded.
            if (sbNodes.Length > 0)
            {
                string sAction = string.Format(
                    "<toControl category=\"{0}\">{1}</toControl>",
                    GetEnumDescription(ActionDoorEnum.right),
                    sbNodes);
                doc.LoadXml(sAction);
            }

            return doc;
        }

        /// <summary>
        /// Wireless keep-unlocked: one Door per Lock device, with the category taken from the
        /// Net2Wireless_Keep_Unlocked description.
        /// </summary>
        private static XmlDocument GetHoldOpenDoorsXMLDocument_Wireless(IEnumerable<ACUDetails> acus)
        {
            var sbNodes = new StringBuilder();
            foreach (ACUDetails acu in acus.Where(r => r.Type == DeviceType.Lock))
            {
                sbNodes.AppendFormat(
                    "<Door  ControllerType=\"{0}\" ControllerAddress=\"{1}\" ></Door>",
                    acu.Address);
            }

            string sAction = string.Format(
                    "<toControl category=\"{0}\">{1}</toControl>",
                    ActionDescription.GetDescription(ActionTypeEnum.Net2Wireless_Keep_Unlocked),
                    sbNodes);

            var doc = new XmlDocument();
            doc.LoadXml(sAction);
            return doc;
        }

        /// <summary>
        /// Wired toggle: for each selected reader that passes the Schedule and address check,
        /// chooses a target relay from the door's current state. A door without DoorIsOpen gets
        /// ActionDoorEnum.right and an open door gets ActionDoorEnum.none. eventType is Toggle in
        /// both branches. The category is ActionDoorEnum.both, and the document stays unloaded when
        /// no door qualifies.
        /// </summary>
        private static XmlDocument GetToggleDoorRelayXMLDocument_Wired(
            IEnumerable<ACUDetails> acus,
            TriggerDetail trigger)
        {
            var relay = ActionDoorEnum.none;
            Net2EventTypes eventType = Net2EventTypes.Toggle;
            var sbNodes = string.Empty;
            var doc = new XmlDocument();

            foreach (ACUDetails acu in acus.Where(
                r =>
                (r.Type == DeviceType.VariableReaderInfo || r.Type == DeviceType.NonBioMetricInfo) &&
                ((r.StatusFlag & DoorStatusFlagEnum.DoorIsSelected) == DoorStatusFlagEnum.DoorIsSelected)))
            {
                if ((acu.StatusFlag & DoorStatusFlagEnum.DoorIsSelected) == DoorStatusFlagEnum.DoorIsSelected)
                {
                    if ((int)trigger.RuleType != (int)TriggerTypeEnum.Schedule)
                    {
                        continue;
                    }

                    if (trigger.Address != acu.Address)
                    {
                        continue;
                    }
                }

                if ((acu.StatusFlag & DoorStatusFlagEnum.DoorIsOpen) != DoorStatusFlagEnum.DoorIsOpen)
                {
                    relay = ActionDoorEnum.right;
                    eventType = Net2EventTypes.Toggle;
                }
                else
                {
                    relay = ActionDoorEnum.none;
                    eventType = Net2EventTypes.Toggle;
                }

                // The numeric relay value goes into the IsInput attribute and the event type into
                // Index, in this exact order of arguments.
                sbNodes +=
                    string.Format(
                        "<Door ControllerType=\"{0}\" ControllerAddress=\"{1}\" IsInput=\"{2}\" Index=\"{3}\" Allow=\"{4}\"/>",
                        acu.Address,
                        0,
                        (int)relay,
                        (int)eventType,
                        string.Empty);
            }

            if (sbNodes.Length > 0)
            {
                sbNodes =
                    string.Format("<toControl category=\"{0}\">{1}</toControl>",
                    GetEnumDescription(ActionDoorEnum.both), sbNodes);
                doc.LoadXml(sbNodes);
            }

            return doc;
        }

        /// <summary>
        /// Builds a grant or revoke temporary-access Net2Action for a set of card ids. allow picks
        /// GrantTemporaryAccess or RevokeTemporaryAccess as the action text and sets AllowAccess to
        /// 1 or 0. An empty user list yields an empty cards element.
        /// </summary>
        private static XmlDocument GetSetTemporaryAccessXMLDocument(
            IEnumerable<int> users,
            int accessLevel,
            bool allow,
            DateTime exp,
            int ruleid)
        {
            var xDoc = new XmlDocument();
            var sbUsers = new StringBuilder();
            var xml = new StringBuilder();


            string sActionType =
                GetEnumDescription(allow ? ActionTypeEnum.GrantTemporaryAccess : ActionTypeEnum.RevokeTemporaryAccess);

            string sAllowAccess = string.Format("<AllowAccess>{0}</AllowAccess>", allow ? 1 : 0);
            // An expiry that is not in the future is replaced by the current time. For example,
            // yesterday's date or the default DateTime from GetTempAccessExipryDateTimeForRule
            // becomes now, in sortable "s" form such as 2000-01-01T12:00:00.
            string sExp = string.Format(
                    "<Expires><![CDATA[{0}]]></Expires>",
                    exp > DateTime.Now ? exp.ToString("s") : DateTime.Now.ToString("s"));

            string isSchedule;

            string sAccessLevel =
                        string.Format("<AccessLevel>{0}</AccessLevel>", accessLevel);

            foreach (var id in users)
            {
                sbUsers.AppendFormat("<CardId>{0}</CardId>", id);
            }
            // A ruleid of -1 marks the grant as not coming from a schedule (Schedule 0). Any other
            // id, including 0, gives Schedule 1.
            isSchedule =
                string.Format("<Schedule>{0}</Schedule>", ruleid != -1 ? 1 : 0);

            xml.AppendFormat(
                    "<Net2Action><action>{0}</action><parameters><cards>{1}</cards>{2}{3}{4}{5}</parameters></Net2Action>",
                sActionType,
                sbUsers,
                    sAccessLevel,
                    sAllowAccess,
                    sExp,
                    isSchedule);
            xDoc.LoadXml(xml.ToString());
            sbUsers.Clear();
            xml.Clear();

            return xDoc;
        }

        #endregion

        #region Process Act method and Helper for Create actions

        /// <summary>
        /// Groups IO board outputs by board MAC and inserts one pending command row per board into
        /// tbl_iob_io_command with status 0. Each row holds an Output document listing every output
        /// for that MAC, with an activation time five seconds ahead.
        /// </summary>
        private static void AddControlIOBoardOutputsCommand(IEnumerable<IOBoardOutputDetails> outputs)
        {
            // Get macs... and create
            // for each mac go and get all the outputs to control
            // then update the command table with all the outputs to control
            string duration;
            StringBuilder sb;

            var macs = new List<string>();
            // The sequence is materialised once because it is walked again for each MAC below; a
            // list passed in is reused as is, without copying.
            IList<IOBoardOutputDetails> outs = outputs as IList<IOBoardOutputDetails> ?? outputs.ToList();
            // The query is lazy, so the Contains test sees the MACs added in earlier iterations,
            // which gives distinct MACs in first-seen order. For outputs on boards A, B, A the
            // list ends as A, B.
            using (IEnumerator<IOBoardOutputDetails> enumerator =
                (from output in outs
                 where macs.Contains(output.macAddress) == false
                 select output).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var output = enumerator.Current;
                    macs.Add(output.macAddress);
                }
            }

            foreach (var mac in macs)
            {
                // The activation time is computed per MAC, so boards handled later in the loop may
                // get a time a little later than earlier ones.
                DateTime activateat = DateTime.Now;
                activateat = activateat.AddSeconds(5);
                // The activation stamp uses a two-digit year with no separators; for example 5
                // seconds after 13:45:10 on 3 Feb 2021 gives 210203134515.
                duration = activateat.ToString("yyMMddHHmmss");
                sb = new StringBuilder();
                sb.Append("<Output><activateat>");
                sb.Append(duration);
                sb.Append("</activateat><macAddress>");
                sb.Append(mac);
                sb.Append("</macAddress><eventQueueName></eventQueueName><Addresses>");

                foreach (var op in outs.Where(op => op.macAddress == mac))
                {
                    // DurationInMilliseconds is already an upper-case hex string made by
                    // GetIOBoardOutputsForRule, so it is written as is.
                    sb.AppendFormat(
                        "<ActionAddress id={0} action={1} duration={2} />",
                        op.OutputIndex,
                        (int)op.Action,
                        op.DurationInMilliseconds);
                }
                sb.Append("</Addresses></Output>");

                var param = new[]
                                {
                                    new SqlParameter("@data", SqlDbType.NVarChar)
                                        {Value = sb.ToString()}
                                };
                DataProvider.ExecuteNonQuery(@"INSERT INTO [dbo].[tbl_iob_io_command] ([command], [status]) 
                                        VALUES(@data, 0)", param);
            }
        }

        /// <summary>
        /// Records a specific-time rule as a PostEvent action, then runs the extra SQL attached to
        /// the rule, then marks the action row processed. Inactive rules are only logged and
        /// nothing is written. The order matters, because the attached SQL and the final update
        /// both need the EventID returned by the stored procedure.
        /// </summary>
        private static void AddSpecificTimeActions(TriggerDetail trigger)
        {
            if (!trigger.Active)
            {
                _logger.InfoFormat("Not adding any actions for rule {0} as it is not active", trigger.Description);
                return;
            }

            // The third parameter is the procedure's return value and must stay at index 2,
            // because the new event id is read back from prm[2]. UserId is sent only for Tag rules
            // and is -1 for all others.
            var prm = new[]
                          {
                              new SqlParameter("@ActionType", SqlDbType.Int) {Value = (int) ActionTypeEnum.PostEvent},
                              new SqlParameter("@body", SqlDbType.NVarChar, 100) {Value = trigger.Description},
                              new SqlParameter("@EventId", SqlDbType.Int)
                                  {Direction = ParameterDirection.ReturnValue},
                              new SqlParameter("@UserId", SqlDbType.Int)
                                  {Value = ((int)trigger.RuleType == (int)TriggerTypeEnum.Tag) ? trigger.UserId : -1}
                          };

            DataProvider.ExecuteNonQuery("AddTriggerAction", prm);
            int eventId = Convert.ToInt32(prm[2].Value);
            trigger.EventID = eventId;

            using (
                DataSet ds =
                    DataProvider.GetDataSet(
                        string.Format(
                            "SELECT userid FROM tbl_ev_trig_act_users_attached WHERE parent_seqno = {0}",
                            trigger.RuleID)))
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Each userid value in tbl_ev_trig_act_users_attached is treated as SQL text.
                    // Its @ACTIONEVENTID@, @TRIGGERID@ and @TRIGGERTYPE@ tokens are replaced with
                    // the new event id, the rule id and 346, and the text is executed as a
                    // statement.
                    foreach (
                        string unm in
                            ds.Tables[0].Rows.Cast<DataRow>().Select(dr => (string) dr["userid"]))
                    {
                        DataProvider.ExecuteNonQuery(
                            unm
                                .Replace("@ACTIONEVENTID@", trigger.EventID.ToString(CultureInfo.InvariantCulture))
                                .Replace(
                                    "@TRIGGERID@", trigger.RuleID.ToString(CultureInfo.InvariantCulture))
                                .Replace("@TRIGGERTYPE@", "346"));
                    }
                }
            }

            // Only the tbl_ev_trig_act row with event type 346 for this rule and new event is
            // stamped with the current time and processed_flg 1.
            DataProvider.ExecuteNonQuery(
                string.Format(
                    @"UPDATE tbl_ev_trig_act SET action_date = '{0}', processed_flg = 1 
                                                WHERE event_type = 346 AND trigger_id = {1} AND event_id = {2}",
                    DateTime.Now.ToString("s"),
                    trigger.RuleID,
                    trigger.EventID));
        }

        /// <summary>
        /// Looks up startdate in trig_holiday_list and returns that row's next_holiday. When there
        /// is no matching row, the start date is returned unchanged.
        /// </summary>
        private static DateTime GetNextPublicHoliday(DateTime startdate)
        {
            DateTime tm = startdate;
            using (
                System.Data.DataSet ds =
                    DataProvider.GetDataSet(
                        string.Format("SELECT * FROM trig_holiday_list WHERE date=CAST('{0}' AS DATETIME)",
                                      startdate.ToString("s"))))
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    tm = Convert.ToDateTime(ds.Tables[0].Rows[0]["next_holiday"]);
                }
            }

            return tm;
        }
        #endregion

        /// <summary>
        /// Returns the DescriptionAttribute text of an enum member through reflection, or the
        /// member name when the field has no such attribute.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            var da =
              (DescriptionAttribute[])
              value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

            return da.Length > 0 ? da[0].Description : value.ToString();
        }

        #region index processed actions methods

        /// <summary>
        /// Deletes an action row only when it is neither processed nor being processed. One
        /// affected row is logged as info with the reason. Zero rows is logged as an error, which
        /// covers a missing row as well as one that became processed or busy. Any other count is
        /// not logged.
        /// </summary>
        private static void DeleteAction(ActionDetail action, DeleteActionReasons reason)
        {
            int deleteactionresult = DataProvider.ExecuteNonQuery(
                string.Format(
                    @"DELETE FROM tbl_ev_trig_act 
                    WHERE action_id = {0} AND processed_flg != 1 AND is_processing=0",
                    action.ActionID));

            switch (deleteactionresult)
            {
                case 1:
                    _logger.InfoFormat("Deleted Action:{0} Reason={1}.",
                                       ActionDescription.GetDescription(action.ActionType), reason);
                    break;

                case 0:
                    _logger.ErrorFormat("Error deleting Action:{0} it has already been deleted.",
                                        ActionDescription.GetDescription(action.ActionType));
                    break;
            }
        }

        /// <summary>
        /// Loads the ACU devices linked to a rule, where the device id matches the rule's Param1 or
        /// Param2 in the bridge view. Rows come back ordered by controller id and action mask, and
        /// the door open time is read from the reserved column. Each row also runs
        /// GetACULockDownStatus for that address, so there is one extra query per device.
        /// </summary>
        private IEnumerable<ACUDetails> GetDoorInfoForRule(ActionDetail action)
        {
            var acus = new List<ACUDetails>();

            using (var conn = new SqlConnection(DataProvider.ConnectionString))
            {
                conn.Open();
                using (var cmd = new SqlCommand(
                    @"SELECT A.controller_id, A.controller_type, A.action, A.aco_status_flags, A.reserved FROM [dbo].[tbl_acu_device] A, [dbo].[v_dsh_mon_bridge_triggers] B WHERE B.RuleID = @RuleID AND (B.Param1 = A.controller_id OR B.Param2 = A.controller_id) ORDER BY A.controller_id, A.action_mask",
                    conn)
                { CommandType = CommandType.StoredProcedure })
                {
                    cmd.Parameters.Add(new SqlParameter("@RuleID", action.RuleID));
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var address = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("controller_id")));
                            var doordetail = new ACUDetails
                            {
                                Address = address,
                                Type =
                                    (DeviceType)
                                    Convert.ToInt32(reader.GetValue(reader.GetOrdinal("controller_type"))),
                                StatusFlag =
                                    (DoorStatusFlagEnum)
                                    Convert.ToInt32(reader.GetValue(reader.GetOrdinal("aco_status_flags"))),
                                ReaderAction =
                                    (ReaderActionEnum)
                                    Convert.ToInt32(reader.GetValue(reader.GetOrdinal("action"))),
                                DoorOpenTime =
                                    Convert.ToInt32(
                                        reader.GetValue(reader.GetOrdinal("reserved"))),
                                LockdownStatus = GetACULockDownStatus(address)
                            };

                            acus.Add(doordetail);
                        }
                    }
                }

                conn.Close();
            }

            return acus;
        }

        /// <summary>
        /// Reads the access level stored on the rule's AddAccessLevel row, passing -1 as the second
        /// argument to ExecuteScalar.
        /// </summary>
        private static int GetAccessLevelForRule(ActionDetail action)
        {
            return
                DataProvider.ExecuteScalar(
                    string.Format("SELECT level_id FROM tbl_ev_trig_act WHERE trigger_id = {0} AND event_type = {1}",
                                  action.RuleID, (int) ActionTypeEnum.AddAccessLevel), -1);
        }

        /// <summary>
        /// Runs two queries in one batch. Table 0 holds the users attached to the rule's
        /// GrantTemporaryAccess action. Table 1 only shows whether the rule has such a row, and if
        /// it does, the action's own UserID is added too. For example, attached users 5 and 7 plus
        /// a matching row give 5, 7 and the action's UserID.
        /// </summary>
        private static IEnumerable<int> GetTempAccessUsersForRule(ActionDetail action)
        {
            var users = new List<int>();
            using (
                System.Data.DataSet ds =
                    DataProvider.GetDataSet(
                        string.Format(
                            @"SELECT userid FROM tbl_ev_trig_act_users_attached WHERE parent_seqno = {0} AND event_type = {1}; 
                        SELECT trigger_id FROM tbl_ev_trig_act WHERE trigger_id = {0} AND event_type = {1}",
                            action.RuleID, (int)ActionTypeEnum.GrantTemporaryAccess)))
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    users.AddRange(ds.Tables[0].Rows.Cast<DataRow>().Select(dr => Convert.ToInt32(dr["userid"])));
                }
                if (ds.Tables[1].Rows.Count > 0)
                {
                    users.Add(action.UserID);
                }
            }
            return users;
        }

        /// <summary>
        /// Starts from the action's When time and adjusts it from the first row of the union over
        /// GrantTemporaryAccess and SetTemporaryAccessExpiryInterval rows. ActionTime adds the
        /// time-of-day part of add_time_interval, so When 10:00 with 01:30:00 gives 11:30. DateTime
        /// replaces the expiry outright, and any other category leaves When unchanged.
        /// </summary>
        private static DateTime GetTempAccessExipryDateTimeForRule(ActionDetail action)
        {
            if (action.When != null)
            {
                DateTime expiry = action.When.Value;
                using (
                    System.Data.DataSet ds =
                        DataProvider.GetDataSet(
                            string.Format(
                                @"Select add_interval_type,add_time_interval FROM tbl_ev_trig_act WHERE trigger_id = {0} AND event_type = {1} UNION 
                                 SELECT add_interval_type,add_time_interval FROM tbl_ev_trig_act WHERE trigger_id = {0} AND event_type = {2}",
                                action.RuleID, (int)ActionTypeEnum.GrantTemporaryAccess,
                                (int)ActionTypeEnum.SetTemporaryAccessExpiryInterval)))
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        DataRow dr = ds.Tables[0].Rows[0];

                        var ati = (RuleConfigCategoryEnum) Convert.ToInt32(dr["add_interval_type"]);
                        switch (ati)
                        {
                            case RuleConfigCategoryEnum.ActionTime:
                                DateTime atm = Convert.ToDateTime(dr["add_time_interval"]);
                                expiry = expiry.Add(new TimeSpan(atm.Hour, atm.Minute, atm.Second));
                                break;
                            case RuleConfigCategoryEnum.DateTime:
                                expiry = Convert.ToDateTime(dr["add_time_interval"]);
                                break;
                        }
                    }
                }

                return expiry;
            }

            // A null When gives the default DateTime; GetSetTemporaryAccessXMLDocument then turns
            // that past value into the current time.
            return new DateTime();
        }



        /// <summary>
        /// Reads the IO board outputs stored for a rule and event type. param1 is colon-separated
        /// as action:duration:interval, so "open:5:1" gives action open, duration 5 and interval 1.
        /// A missing duration defaults to 1 and a missing interval to seconds. The action name is
        /// parsed without regard to case.
        /// </summary>
        private static IEnumerable<IOBoardOutputDetails> GetIOBoardOutputsForRule(TriggerDetail trigger)
        {
            var outputs = new List<IOBoardOutputDetails>();
            System.Data.DataSet ds =
                DataProvider.GetDataSet(
                    string.Format("SELECT * FROM tbl_ev_trig_act_iobd WHERE trigger_id = {0} AND event_type = {1}",
                                  trigger.RuleID, (int) trigger.RuleType));
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = ds.Tables[0].Rows[i];
                    string[] action = dr["param1"].ToString().Split(":".ToCharArray());

                    var item = new IOBoardOutputDetails
                                   {
                                       Id = Convert.ToInt32(dr["iobdId"]),
                                       OutputIndex = Convert.ToInt32(dr["output_index"]),
                                       macAddress = (string) dr["mac_address"],
                                       OutputID = Convert.ToInt32(dr["output_id"]),
                                       Action =
                                           (RelayActionEnum)
                                           Enum.Parse(typeof (RelayActionEnum), action[0], true),
                                       Duration = action.Length > 1 ? Convert.ToInt64(action[1]) : 1,
                                       Interval =
                                           action.Length > 2
                                               ? (TimeIntervalEnum) Convert.ToInt32(action[2])
                                               : TimeIntervalEnum.seconds
                                   };


                    long duration = GetDuration(item.Interval, item.Duration);

                    // The result of GetDuration is kept as upper-case hex text, so 255 becomes
                    // "FF". AddControlIOBoardOutputsCommand writes this text into the board
                    // command.
                    item.DurationInMilliseconds = duration.ToString("X").ToUpper();

                    outputs.Add(item);
                }
            }

            return outputs;
        }

        /// <summary>
        /// Reads the ACU relays stored for a rule and event type. param1 splits on ':' or ';' as
        /// relay:action:duration:interval, so "2:open:10:1" gives relay 2, action open, duration 10
        /// and interval 1. The relay and the action are required, while duration defaults to 1 and
        /// interval to seconds. Unlike the IO board reader, DurationInMilliseconds stays numeric
        /// here.
        /// </summary>
        private static IEnumerable<ACUDetails> GetACURelaysForRule(TriggerDetail trigger)
        {
            var relays = new List<ACUDetails>();
            System.Data.DataSet ds =
                DataProvider.GetDataSet(
                    string.Format("SELECT * FROM tbl_ev_trig_act_acu WHERE trigger_id = {0} AND event_type = {1}",
                                  trigger.RuleID, (int) trigger.RuleType));
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = ds.Tables[0].Rows[i];
                    string[] action = dr["param1"].ToString().Split(":;".ToCharArray());

                    var item = new ACUDetails
                                   {
                                       Address = Convert.ToInt32(dr["controller_id"]),
                                       StatusFlag = (DoorStatusFlagEnum) dr["aco_status_flags"],
                                       Active = Convert.ToBoolean(dr["active"]),
                                       RelayId = Convert.ToInt32(action[0]),
                                       Action =
                                           (RelayActionEnum)
                                           Enum.Parse(typeof (RelayActionEnum), action[1], true),
                                       Duration = action.Length > 2 ? Convert.ToInt64(action[2]) : 1,
                                       Interval =
                                           action.Length > 3
                                               ? (TimeIntervalEnum) Convert.ToInt32(action[3])
                                               : TimeIntervalEnum.seconds
                                   };

                    item.DurationInMilliseconds = GetDuration(item.Interval, item.Duration);
                    relays.Add(item);
                }
            }

            return relays;
        }
        #endregion

        #region Lockdown Methods

        /// <summary>
        /// Only the first row of lock-down control that is not type 2 and whose manualoverridedtime
        /// equals 1899-12-30 is checked. It counts as active when its type is 1 and its dayofweek
        /// equals datebits or inhp. With no row, the result is false.
        /// </summary>
        private static bool IsLockdownActive()
        {
            bool lockdown = false;
            // Get the current details of the lockdown control trigger
            using (
                System.Data.DataSet ds =
                    DataProvider.GetDataSet(
                        "SELECT * FROM tbl_ev_stp_lock_down_control WHERE lock_down_type != 2 AND manualoverridedtime = '1899-12-30 00:00:00.000'"))
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];

                    if ((int) (LockdownRuleTypeEnum) dr["lock_down_type"] == 1)
                    {
                        if ((Convert.ToInt32(dr["dayofweek"]) == Convert.ToInt32(dr["datebits"])) ||
                            Convert.ToInt32(dr["dayofweek"]) == Convert.ToInt32(dr["inhp"]))
                        {
                            lockdown = true;
                        }
                    }
                }
            }

            return lockdown;
        }

        /// <summary>
        /// True only when the stored original status for this address, on model 84 rows, equals the
        /// Lockdown flag value. The -1 passed with the query is also what is compared when there is
        /// no row, and it does not match.
        /// </summary>
        private static bool GetACULockDownStatus(int addr)
        {
            return Convert.ToInt32(DataProvider.ExecuteScalar(
                string.Format(
                    @"SELECT pri_original_status FROM tbl_ac_primary_door_list 
                                                    WHERE equip_addr = {0} AND pri_original_model=84 ", addr), -1)) == (int)DoorStatusFlagEnum.Lockdown;
        }
        #endregion

        #region Duration helpers

        /// <summary>
        /// Converts a duration and its time unit into the value that the relay and IO board readers
        /// store. Units not listed fall back to the milliseconds handling.
        /// </summary>
        private static long GetDuration(TimeIntervalEnum ti, long dur)
        {
            switch (ti)
            {
                case TimeIntervalEnum.milliseconds:
                    return Math.Min(255, dur);
                case TimeIntervalEnum.seconds:
                    return Math.Min(255, dur*1000);
                case TimeIntervalEnum.minutes:
                    return Math.Min(255, dur*60);
                case TimeIntervalEnum.hours:
                    return Math.Min(255, dur*360);
                default:
                    return Math.Min(255, dur);
            }
        }

        #endregion

        /// <summary>
        /// Returns when the given event log entry began, or the current time when the log has no
        /// such id.
        /// </summary>
        private static DateTime GetEventTime(int eventid)
        {
            string sql = string.Format(
                    "SELECT timebegan FROM tbl_sys_event_log_1 WHERE log_id ={0} ", eventid);

            var dt = DateTime.Now;
            using (System.Data.DataSet ds = DataProvider.GetDataSet(sql))
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    dt = Convert.ToDateTime(ds.Tables[0].Rows[0]["timebegan"]);
                }
            }

            return dt;
        }

        #region XML Events

        /// <summary>
        /// Raised for wired and general action documents; subscribers get the XmlDocument inside
        /// RunActionEventArgs.
        /// </summary>
        public event EventHandler<RunActionEventArgs> RunActionEvent;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removing itself between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void RaiseRunActionEvent(XmlDocument xml)
        {
            EventHandler<RunActionEventArgs> runAction = RunActionEvent;
            if (runAction != null)
            {
                runAction(this, new RunActionEventArgs(xml));
            }
        }


        /// <summary>
        /// A separate event for wireless lock documents, so their subscribers can differ from those
        /// of RunActionEvent.
        /// </summary>
        public event EventHandler<RunActionEventArgs> RunWirelessActionEvent;

        /// <summary>
        /// Uses the same local-copy pattern as RaiseRunActionEvent.
        /// </summary>
        protected void RaiseRunWirelessActionEvent(XmlDocument xml)
        {
            EventHandler<RunActionEventArgs> runWirelessAction = RunWirelessActionEvent;
            if (runWirelessAction != null)
            {
                runWirelessAction(this, new RunActionEventArgs(xml));
            }
        }

        #endregion
        /// <summary>
        /// Reasons passed to DeleteAction; they appear in its log line by member name.
        /// </summary>
        private enum DeleteActionReasons
        {
            Expired,
            Processed,
            TriggerNotValid,
            TimedOut
        }

    }
}
