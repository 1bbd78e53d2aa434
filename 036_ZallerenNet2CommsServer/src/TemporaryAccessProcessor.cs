/*
 * Grants and revokes temporary access levels for a set of users in the SQL database and pushes the
 * resulting changes to access control units. The caller sets users, allow, accesslevelid, expiry
 * and OperatorID, then calls SetTemporaryAccessAssignments. On grant, it first undoes earlier
 * temporary access for each listed user that is not deleted. It then saves each user's current
 * rights as XML, applies the new level, updates devices and queues a cancel event at expiry. On
 * revoke, it restores the saved rights. The acuDetails and cards members are scratch state rebuilt
 * per user before UpdateDevices reads them, and the static advancePermissions flag switches rights
 * between a single level on Users and rows copied into the Entry tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Xml;

using log4net;

using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
    public class TemporaryAccessProcessor
    {
        /// <summary>
        /// Work list of the units to update for the user being processed. It is cleared per user,
        /// filled by GetUserValidDoors and read by UpdateDevices.
        /// </summary>
        private List<acuInfo> acuDetails;
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Selects the rights model in GetCurrentAccessXML, ApplyTemporaryAccessLevel and
        /// RestoreCurrentAccessFromXML. When false, rights are only Users.ACCESSLEVELID; when true,
        /// they are Entry, entry_times and entry_groups rows. It is static, so it is shared by
        /// every instance.
        /// </summary>
        private static bool advancePermissions;
        /// <summary>
        /// This flag and multizoneEnabled are passed unchanged to QNAPIUpdateDevices for panel
        /// units.
        /// </summary>
        private static bool alarmIntegrated;
        private static bool multizoneEnabled;

        internal IEnumerable<string> doorInfo { get; set; }
        internal IEnumerable<uint> users { get; set; }
        /// <summary>
        /// True grants the temporary level; false revokes it. It also picks the event status (185
        /// or 99) and the log wording.
        /// </summary>
        internal bool allow { get; set; }
        /// <summary>
        /// Stored with the saved settings and used as the time of the pending cancel event queued
        /// by AddCancelActions.
        /// </summary>
        internal DateTime expiry { get; set; }
        internal int accesslevelid { get; set; }
        internal bool WriteEvents { get; set; }
        /// <summary>
        /// Cards of the user currently being processed, reloaded per user before UpdateDevices
        /// iterates them.
        /// </summary>
        private IEnumerable<uint> cards { get; set; }

        internal int OperatorID { get; set;}

        internal void SetTemporaryAccessAssignments()
        {
            List<uint> amendedUsers = new List<uint>();

            acuDetails = new List<acuInfo>();

           
            // tausers holds every non-deleted user id. Only listed users found in it are revoked,
            // so ids of deleted or unknown users skip the revoke step.
            using (DataSet ds = DataProvider.GetDataSet("SELECT [UserID] from users where Deleted = 0"))
            {
                using (DataTable dt = ds.Tables[0])
                {
                    List<uint> tausers = dt.Rows.Cast<DataRow>().Select(dr => Convert.ToUInt32(dr["UserID"].ToString())).ToList();

                    // A grant revokes any current temporary access first, so that
                    // SetTemporaryAccess captures the restored rights rather than an earlier
                    // temporary level. The grant itself then runs over all of users. For example,
                    // with users {5, 9} and 9 deleted, only 5 is revoked, but both are granted.
                    if (allow)
                    {
                        if (tausers.Any())
                        {
                            foreach (uint user in users.Where(user => tausers.Exists((uint item) => item == user)))
                            {
                                RevokeTemporaryAccess(user);
                                ClearOutstandingActions(user);
                            }
                        }

                        SetTemporaryAccess();

                        WriteEventsToDb();

                        return;
                    }

                    // Revoke path. If no user is present, nothing is revoked and no event is
                    // written. Otherwise, events name only the users actually revoked: with users
                    // {5, 9} and only 5 present, the clause covers 5 alone.
                    if (tausers.Any())
                    {
                        foreach (uint user in users.Where(user => tausers.Exists((uint item) => item == user)))
                        {
                            RevokeTemporaryAccess(user);
                            ClearOutstandingActions(user);
                            amendedUsers.Add(user);
                        }

                        WriteEventsToDb(amendedUsers);
                    }
                }
            }
        }

        private static IEnumerable<uint> GetCardsForUser(uint userId)
        {
            List<uint> cards = new List<uint>();
            // Yields one id per card row, or an empty list when the user has no cards. In that
            // case UpdateDevices sends nothing to panel units.
            using (DataSet ds = DataProvider.GetDataSet(string.Format("SELECT cardid from cards where userid = {0}", userId)))
            {
                cards.AddRange(ds.Tables[0].Rows.Cast<DataRow>().Select(dr => Convert.ToUInt32(dr["cardid"])));
            }

            return cards;
        }

        /// <summary>
        /// Panel units are updated once per unit and card, using the acuDetails and cards members
        /// rather than userid. userid only feeds the SQL broadcast to other units. With 2 panels
        /// and 3 cards, QNAPIUpdateDevices runs 6 times.
        /// </summary>
        private void UpdateDevices(uint userid)
        {
            _logger.InfoFormat("{0}ing devices...", allow ? "Grant" : "Revoke");
            
            //Add handling for Ievolutions
            IList<acuInfo> acuList = acuDetails.Where(m => m.type == DeviceType.N2Panel || m.type == DeviceType.TelbenorPanel).ToList();
            if (acuList.Any())
            {
                // One parameter array is reused for every call, with only @ACUID and @cardid
                // changing between calls.
                SqlParameter[] par =
                {
                    new SqlParameter("@alarmintegrated", SqlDbType.Bit) {Value = alarmIntegrated},
                    new SqlParameter("@multizone", SqlDbType.Bit) {Value = multizoneEnabled},
                    new SqlParameter("@ACUID", SqlDbType.Int),
                    new SqlParameter("@cardid", SqlDbType.Int)
                };

                foreach (acuInfo acu in acuList)
                {
                    par[2].Value = acu.address;

                    foreach (uint card in cards)
                    {
                        par[3].Value = card;
                        DataProvider.ExecuteNonQuery("QNAPIUpdateDevices", par);
                    }
                }
            }

            //Add handling for IO Boards
            acuList = acuDetails.Where(m => m.type != DeviceType.N2Panel && m.type != DeviceType.TelbenorPanel).ToList();
            if (acuList.Any())
            {
                // Every ACU that is not an N2 or Telbenor panel gets one broadcast for the user,
                // whatever number of cards the user has.
                var sqlParameters = new[]
                {
                    new SqlParameter("@sql", SqlDbType.NVarChar) {Value = string.Format("update device_iob set aperture = 1 where USERID = {0}", userid)},
                    new SqlParameter("@ACUID", SqlDbType.Int)
                };

                foreach (acuInfo acu in acuList)
                {
                    sqlParameters[1].Value = acu.address;
                    DataProvider.ExecuteNonQuery("BroadcastToDevices",sqlParameters);
                }
            }
        }

        /// <summary>
        /// Units are compared by address only, so a second reader row with the same ACUID but a
        /// different type counts as already present.
        /// </summary>
        private bool IsNewAcu(acuInfo acu)
        {
            return acuDetails.Exists((acuInfo info) => info.address == acu.address) == false;
        }

        /// <summary>
        /// Builds the clause as one bracketed group with the users joined by or. For users 5 and 7
        /// it yields "and (AccessGroups.CardHolderID like 5 or AccessGroups.CardHolderID like
        /// 7)". An empty user list gives an empty clause. Status is 185 on grant and 99 on revoke.
        /// </summary>
        private void WriteEventsToDb()
        {
            string accessGroups = users.Any() ? "and (" + string.Join(" or ", users.Select(usr => "AccessGroups.CardHolderID like " + usr)) + ")" : "";

            var sqlParameters = new[]
            {
                new SqlParameter("@opid", SqlDbType.Int) {Value = OperatorID},
                new SqlParameter("@eventtype", SqlDbType.Int) {Value = 214},
                new SqlParameter("@status", SqlDbType.Int) {Value = allow ? 185 : 99},
                new SqlParameter("@clause", SqlDbType.NVarChar) {Value = accessGroups}
            };

            // ReSharper disable LocalizableElement
            DataProvider.ExecuteNonQuery("QNAPIWriteTempAccessEvents", sqlParameters);
            // ReSharper restore LocalizableElement
        }

        /// <summary>
        /// Same as the parameterless overload, but the clause lists only amendedusers. It is called
        /// from the revoke path, where allow is false, so the status is 99. An empty list gives an
        /// empty clause.
        /// </summary>
        private void WriteEventsToDb(IEnumerable<uint> amendedusers)
        {
            string usersAffected = amendedusers.Any() ? "and (" + string.Join(" or ", amendedusers.Select(usr => "AccessGroups.CardHolderID like " + usr)) + ")" : "";

            var sqlParameters = new[]
            {
                new SqlParameter("@opid", SqlDbType.Int) {Value = OperatorID},
                new SqlParameter("@eventtype", SqlDbType.Int) {Value = (Net2EventTypes)214},
                new SqlParameter("@status", SqlDbType.Int) {Value = allow ? 185 : 99},
                new SqlParameter("@clause", SqlDbType.NVarChar) {Value = usersAffected}
            };

            // ReSharper disable LocalizableElement
            DataProvider.ExecuteNonQuery("QNAPIWriteTempAccessEvents", sqlParameters);
            // ReSharper restore LocalizableElement
        }

        /// <summary>
        /// Runs the deletion procedure on its own connection, which is closed when the using block
        /// ends, and only then clears the user's pending actions.
        /// </summary>
        internal void UserDeleted(uint userId)
        {
            using (SqlConnection conn = new SqlConnection(DataProvider.ConnectionString))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand("QNAPIUserDeleted",conn){CommandType = CommandType.StoredProcedure})
                {
                    cmd.Parameters.Add(new SqlParameter("@userid", SqlDbType.Int) {Value = userId});
                    cmd.ExecuteNonQuery();
                }
                
            }

            ClearOutstandingActions(userId);
        }

        /// <summary>
        /// True when the first result set returned by QNAPIUserHasTempAccess has at least one row.
        /// A positive result is also logged at info level.
        /// </summary>
        public bool UserHasTemporaryAccess(uint userId, DateTime dte)
        {

            _logger.DebugFormat("Checking user with id {0} for Temporary Access...", userId);

            bool result;
            SqlParameter[] par =
            {
                new SqlParameter("@userid", SqlDbType.Int) {Value = userId},
            };

            using (DataSet ds = DataProvider.GetDataSet("QNAPIUserHasTempAccess", par))
            {
                result = ds.Tables[0].Rows.Count > 0;
            }

            if (result)
            {
                _logger.InfoFormat("User with id {0} has Temporary Access...", userId);
            }

            return result;
        }

        /// <summary>
        /// Store the current user rights, add temporary access and update devices
        /// </summary>
        private void SetTemporaryAccess()
        {
            XmlDocument originalRights = null;

            // Each user goes through the same fixed order: save the current rights before the
            // level is overwritten, then apply the level, then update devices.
            foreach (uint user in users)
            {
                // acuDetails is shared across users, so it is cleared to keep units from the
                // previous user out of this user's update.
                acuDetails.Clear();

                // Collects the units reachable before the change. The second call after
                // ApplyTemporaryAccessLevel adds the units reachable afterwards. Because IsNewAcu
                // dedupes and the list is not cleared between the calls, the result is the union.
                // For example, units {10, 11} before and {11, 12} after give {10, 11, 12}, so
                // units that lose access are updated too.
                GetUserValidDoors(user);
                
                cards = GetCardsForUser(user);

                originalRights = GetCurrentAccessXML(user);

                SaveTemporaryAccessSettings(user, originalRights.InnerXml);

                ApplyTemporaryAccessLevel(user);

                GetUserValidDoors(user);

                UpdateDevices(user);
            }
            // Runs once after the loop and queues one cancel event per user in users.
            AddCancelActions();

        }

        /// <summary>
        /// Revoke any temporary access to the system
        /// </summary>
        private void RevokeTemporaryAccess(uint userid)
        {
            // Mirrors SetTemporaryAccess: doors are read before and after the restore so that
            // units of both the temporary and the restored level are updated.
            acuDetails.Clear();

            cards = GetCardsForUser(userid);

            GetUserValidDoors(userid);

            string rightsAsXml = GetStoredUserRightsXML(userid);

            // With no saved rights there is nothing to restore. acuDetails and cards are already
            // loaded, but no device update or record deletion happens.
            if (String.IsNullOrEmpty(rightsAsXml)) return;

            RestoreCurrentAccessFromXML(rightsAsXml);

            GetUserValidDoors(userid);

            // Deleting the record means a later revoke for this user finds no XML and returns
            // early.
            ClearTemporaryAccessRecord(userid);

            UpdateDevices(userid);
        }

        private void GetUserValidDoors(uint userid)
        {
            using (DataSet ds = DataProvider.GetDataSet(string.Format("SELECT * from readers where USERID = {0}", userid)))
            {
                using (DataTable dataTable = ds.Tables[0])
                {
                    // Where(IsNewAcu) is lazy, so each row is checked while the foreach adds
                    // earlier ones. This dedupes within one result set as well: rows with ACUID
                    // 10, 10 and 12 add 10 once and 12 once.
                    var resultCollection = dataTable.Rows.Cast<DataRow>()
                        .Select(dr => new acuInfo
                        {
                            address = Convert.ToUInt32(dr["ACUID"].ToString()),
                            type = (DeviceType)Convert.ToInt32(dr["DeviceType"].ToString())
                        })
                        .Where(IsNewAcu);

                    foreach (var resultItem in resultCollection)
                    {
                        acuDetails.Add(resultItem);
                    }
                }
            }
        }

        /// <summary>
        /// Save the existing User Settings
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="userrightsXML"></param>
        private void SaveTemporaryAccessSettings(uint userid, string userrightsXML)
        {
            // Keeps the temporary level and expiry from this instance together with the rights
            // captured before the change, for the revoke path to read back.
            SqlParameter[] par =
            {
                new SqlParameter("@userid", SqlDbType.Int) {Value = userid},
                new SqlParameter("@accesslevelid", SqlDbType.Int) {Value = accesslevelid},
                new SqlParameter("@expiry", SqlDbType.DateTime) {Value = expiry},
                new SqlParameter("@userrightsXML", SqlDbType.NVarChar) {Value = userrightsXML}
            };

            DataProvider.ExecuteNonQuery("QNAPISaveTemporaryAccessSettings", par);
        }

        private static XmlDocument GetCurrentAccessXML(uint userid)
        {
            XmlDocument dom = new XmlDocument();
            // Simple model: the document records only the level. User 5 on level 3 gives
            // <NetIIUserRights><userid>5</userid><accesslevelid>3</accesslevelid></NetIIUserRights>.
            if (!advancePermissions)
            {
                int levelid = Convert.ToInt32(DataProvider.ExecuteScalar(string.Format("SELECT ACCESSLEVELID FROM users where USERID = {0}", userid), -1));
                string xmldata = string.Format("<NetIIUserRights><userid>{0}</userid><accesslevelid>{1}</accesslevelid></NetIIUserRights>", userid, levelid);
                dom.LoadXml(xmldata);
            }
            else
            {
                // Three result sets: the user's entry (Tables[0]), its entry times (Tables[1]) and
                // its entry groups (Tables[2]).
                using (DataSet ds = DataProvider.GetDataSet("select T.entry_id from Entry T where T.userid = @userid select E.* from Entry T inner join Entry_Times E on T.entry_id = E.entry_id where T.userid = @userid select G.* from Entry T inner join Entry_Groups G on T.entry_id = G.entry_id where T.userid = @userid", new SqlParameter("@userid", SqlDbType.Int) { Value = userid }))
                {
                    // Advanced model: the root is entries, and entryid holds the user id, which
                    // RestoreCurrentAccessFromXML reads back as the user.
                    XmlNode root = dom.CreateElement("entries");
                    dom.AppendChild(root);

                    XmlNode entryidnode = dom.CreateElement("entryid");
                    entryidnode.InnerText = userid.ToString();
                    root.AppendChild(entryidnode);

                    DataTable dt = ds.Tables[0];
                    XmlNode usernode = dom.CreateElement("entry_id");
                    // Requires at least one Entry row for the user; with none, indexing Rows[0]
                    // throws.
                    usernode.InnerText = dt.Rows[0]["entry_id"].ToString();
                    root.AppendChild(usernode);

                    // Time rows keep their entry_id and get empty up and execute values. Positions
                    // count up from 1 in row order.
                    int positionCounter = 1;
                    dt = ds.Tables[1];
                    foreach (DataRow dr in dt.Rows)
                    {
                        XmlNode entry = dom.CreateElement("Entry_Times");
                        XmlAttribute entry_id = dom.CreateAttribute("entry_id");
                        entry_id.Value = dr["entry_id"].ToString();
                        entry.Attributes.Append(entry_id);
                        XmlAttribute up = dom.CreateAttribute("up");
                        up.Value = "";
                        entry.Attributes.Append(up);
                        XmlAttribute execute = dom.CreateAttribute("execute");
                        execute.Value = "";
                        entry.Attributes.Append(execute);
                        XmlAttribute executeposition = dom.CreateAttribute("executeposition");
                        executeposition.Value = positionCounter.ToString();
                        entry.Attributes.Append(executeposition);
                        XmlAttribute counter = dom.CreateAttribute("counter");
                        counter.Value = "0";
                        entry.Attributes.Append(counter);
                        root.AppendChild(entry);
                        positionCounter = positionCounter + 1;
                    }

                    // Group rows are also written as Entry_Times elements, told apart by an empty
                    // entry_id and filled up and execute values. Their positions restart at 1, so
                    // 2 time rows and 3 group rows give positions 1, 2, 1, 2, 3.
                    dt = ds.Tables[2];
                    if (dt.Rows.Count > 0)
                    {
                        positionCounter = 1;
                        foreach (DataRow dr in dt.Rows)
                        {
                            XmlNode entry = dom.CreateElement("Entry_Times");
                            XmlAttribute entry_id = dom.CreateAttribute("entry_id");
                            entry_id.Value = "";
                            entry.Attributes.Append(entry_id);
                            XmlAttribute up = dom.CreateAttribute("up");
                            up.Value = dr["up"].ToString();
                            entry.Attributes.Append(up);
                            XmlAttribute execute = dom.CreateAttribute("execute");
                            execute.Value = dr["execute"].ToString();
                            entry.Attributes.Append(execute);
                            XmlAttribute executeposition = dom.CreateAttribute("executeposition");
                            executeposition.Value = positionCounter.ToString();
                            entry.Attributes.Append(executeposition);
                            XmlAttribute counter = dom.CreateAttribute("counter");
                            counter.Value = "0";
                            entry.Attributes.Append(counter);
                            root.AppendChild(entry);
                            positionCounter = positionCounter + 1;
                        }
                    }
                }
            }
            return dom;
        }

        /// <summary>
        /// Expects a NetIIUserRights root with userid and accesslevelid, or an entries root with
        /// entryid, where the user's current level is kept; a missing node throws. A
        /// level that no longer exists falls back to 0. The level is always written, and entries
        /// are restored only with advanced permissions and only when the saved level still exists.
        /// </summary>
        private static void RestoreCurrentAccessFromXML(string xml)
        {
            XmlDocument dom = new XmlDocument();
            dom.LoadXml(xml); //for now validation isn't required

            // The root name decides which layout GetCurrentAccessXML produced. A document whose
            // root is neither name is read with the NetIIUserRights paths.
            bool entriesRoot = dom.DocumentElement != null && dom.DocumentElement.Name == "entries";
            int userid = Convert.ToInt32(dom.SelectSingleNode(entriesRoot ? @"entries/entryid" : @"NetIIUserRights/userid").InnerText);
            // With an entries root, the level comes from Users rather than the XML.
            // ApplyTemporaryAccessLevel does not touch Users in advanced mode, so this read is not
            // the temporary level it set.
            int levelid = entriesRoot
                ? DataProvider.ExecuteScalar("SELECT ACCESSLEVELID FROM users where USERID = @userid", new SqlParameter("@userid", SqlDbType.Int) { Value = userid })
                : Convert.ToInt32(dom.SelectSingleNode(@"NetIIUserRights/accesslevelid").InnerText);

            // For example, a saved level 7 that no longer exists is written as 0, and the entries
            // are then not restored.
            bool accessLevelExitsts = AccessLevelExists(levelid);
            if (!accessLevelExitsts)
            {
                levelid = 0;
            }

            DataProvider.ExecuteNonQuery(string.Format("update Users set ACCESSLEVELID = {0} where USERID = {1}", levelid, userid));

            if (!advancePermissions)
            {
                return;
            }

            // On an entries root this selects the root element itself. On a NetIIUserRights root
            // it looks for an entries child, which GetCurrentAccessXML does not write.
            XmlNodeList nodes = dom.SelectNodes(entriesRoot ? @"entries" : @"NetIIUserRights/entries");

            if (nodes != null && accessLevelExitsts)
            {
                // Concatenates the outer XML of every matched node. For an entries root this is
                // the whole saved document.
                string entries = nodes.Cast<XmlNode>().Aggregate("", (current, node) => current + node.OuterXml);

                SqlParameter[] par =
                {
                    new SqlParameter("@levelid", SqlDbType.Int) {Value = userid},
                    new SqlParameter("@entries", SqlDbType.NVarChar) {Value = entries},
                };
                DataProvider.ExecuteNonQuery("QNAPIRestoreTempAccessXml",par);
            }
        }

        private static bool AccessLevelExists(int accessLevelId)
        {
            // Ids 0, 1 and 2 pass without touching the database. Any other id passes only when the
            // ACCESSLEVELS lookup returns a value above zero.
            if (accessLevelId >= 0 && accessLevelId <= 2) //always allow to enter system
                return true;

            return DataProvider.ExecuteScalar("SELECT * FROM ACCESSLEVELS WHERE ACCESSLEVELID = " + accessLevelId, -1) > 0;
        }

        private static void ClearTemporaryAccessRecord(uint userid)
        {
            DataProvider.ExecuteNonQuery(string.Format("delete from QNTEMPORARYACCESS where USERID = {0}", userid));
        }

        /// <summary>
        /// Uses event number 148, the same number AddCancelActions queues for each granted user.
        /// </summary>
        private static void ClearOutstandingActions(uint userid)
        {
            SqlParameter[] par =
            {
                new SqlParameter("@event", SqlDbType.Int) {Value = 148},
                new SqlParameter("@userid", SqlDbType.Int) {Value = userid}
            };

            DataProvider.ExecuteNonQuery("QNAPIClearOutstandingActions", par);
        }

        /// <summary>
        /// Empties OutstandingReaderAction for every user, unlike the per-user overload.
        /// </summary>
        private static void ClearOutstandingActions()
        {
            DataProvider.ExecuteNonQuery("truncate table OutstandingReaderAction");
        }

        private static string GetStoredUserRightsXML(uint userid)
        {
            // The returned string is checked for null or empty by RevokeTemporaryAccess, and an
            // empty result stops the revoke.
            return DataProvider.ExecuteScalar(string.Format("SELECT USERRIGHTS FROM QNTEMPORARYACCESS WHERE USERID = {0}", userid), typeof(string)).ToString();
        }

        private void ApplyTemporaryAccessLevel(uint userid)
        {
            string sql;

            // Simple model: the temporary level simply replaces Users.ACCESSLEVELID.
            // GetCurrentAccessXML has already captured the old value.
            if (!advancePermissions)
            {
                sql = string.Format("update Users set ACCESSLEVELID = {0} where USERID = {1}", accesslevelid, userid);
            }
            else
            {
                // Advanced model: the user's Entry row (entry_id equals the user id) is deleted
                // and reinserted. Time and reader group rows are then copied from the clauses of
                // the temporary level into entry_times and entry_groups under that entry_id.
                sql = string.Format(
                    "delete from entry where entry_id = {0}; " +
                    "insert into Entry (entry_id,counter,execute,executeposition,Initialised,reset,type,up,userid) values ({0},0,'',0,'','',2,0,{1});" +
                    "insert into entry_times select {0}, SAVEDEFAULTS,UP,DOWN,PERSISTENTINIT,SPECIALORDERACCESS,T.* FROM ACCESSLEVELCLAUSE S, TIMESCHEDULE T WHERE ACCESSLEVELID = {1} AND S.ZONEID=T.TIMESCHEDID;" +
                    "insert into entry_groups select {0}, SAVEDEFAULTS,UP,PERSISTENTINIT,SPECIALORDERACCESS,0,R.* FROM ACCESSLEVELCLAUSE S, READERGROUPS R WHERE ACCESSLEVELID = {1} AND R.ZONEID=S.ZONEID" 
                    ,userid,accesslevelid);
            }

            DataProvider.ExecuteNonQuery(sql);
        }

        private void AddCancelActions()
        {
            // One parameter array serves every user; only @userid and @addinfo change per call.
            // @addinfo is sized to 40 characters.
            var sqlParameters = new[]
            {
                new SqlParameter("@Event", SqlDbType.Int) {Value = 148},
                new SqlParameter("@Operatorid", SqlDbType.Int) {Value = 40},
                new SqlParameter("@eventtime", SqlDbType.DateTime) {Value = expiry },
                new SqlParameter("@userid", SqlDbType.Int),
                new SqlParameter("@devicetype", SqlDbType.Int) { Value = 0 },
                new SqlParameter("@addinfo", SqlDbType.NVarChar, 40)
            };

            foreach (var user in users)
            {
                sqlParameters[3].Value = user;
                // For user 5 and level 3, the text is "5 Level 3".
                sqlParameters[5].Value = string.Format("{0} Level {1}", user, accesslevelid);
                // ReSharper disable LocalizableElement
                DataProvider.ExecuteNonQuery("QOWritePendingEvent", sqlParameters);
                // ReSharper restore LocalizableElement
            }
        }

        /// <summary>
        /// One unit reached by a user's readers: the ACUID and DeviceType columns of a readers row.
        /// </summary>
        internal class acuInfo
        {
            internal uint address { get; set; }
            internal DeviceType type { get; set; }
        }
    }
}
