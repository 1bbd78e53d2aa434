/*
 * Keeps the CommsServerActions table in step with Net2Action objects by sending SQL through
 * DataProvider. It can delete the rows that match an action's filled-in fields, insert one row per
 * ACU address, or update a row by id with retries. When DeleteCurrent is set, AddAction first
 * calls the action-based DeleteActions, so rows matching the new action are removed before it is
 * inserted. That overload builds WHERE text and hands it to the private static
 * DeleteActions(string), which runs the DELETE and logs how many rows went.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

using Zalleren.Net2.Utils;

using log4net;

//*********************************************************************************

namespace Zalleren.Net2.CommsServer
{
    public class ActionsManager
    {
        //-----------------------------------------------------------------------------
        #region private fields
        private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        #endregion private fields
        //-----------------------------------------------------------------------------
        #region public methods
        public void DeleteActions(Net2Action action)
        {
            // Only fields that differ from their defaults become conditions, joined by " AND ".
            // Example: ID 0, ActionType with value 5 and AcuAddr {10, 12} give "Type=5 AND AcuAddr
            // IN (10,12)".
            StringBuilder whereClause = new StringBuilder();
            string xwhere;
            if (action.ID != 0)
            {
                whereClause.AppendFormat("id={0}", action.ID);
            }

            if (action.ActionType != ActionTypeEnum.actNone)
            {
                if (whereClause.Length > 0)
                    whereClause.Append(" AND ");
                whereClause.AppendFormat("Type={0}", (int)action.ActionType);
            }

            if (action.AcuAddr.Count > 0)
            {
                string addrlist = string.Join(",", action.AcuAddr);
                if (whereClause.Length > 0)
                    whereClause.Append(" AND ");
                whereClause.AppendFormat("AcuAddr IN ({0})", addrlist);
            }

            if (action.Expires != null)
            {
                DateTime dateValue = action.Expires.Value;
                // The date is written month-first down to the second and is matched by equality
                // with the Expires column.
                xwhere = dateValue.ToString("MM-dd-yyyy HH:mm:ss");

                if (whereClause.Length > 0)
                {
                    whereClause.AppendFormat(" AND ");
                }

                whereClause.AppendFormat("Expires='{0}'", xwhere);
            }

            // An action with no fields set gives an empty clause, so nothing is deleted rather
            // than sending a DELETE without a condition.
            if (whereClause.Length > 0)
            {
                DeleteActions(whereClause.ToString());
            }
        }
        public void AddAction(Net2Action action)
        {
            // The same action serves as the delete filter, so its ID, type, addresses and expiry
            // pick the rows to remove.
            if (action.DeleteCurrent)
            {
                DeleteActions(action);
            }

            if (action.When == null)
            {
                // A missing start time defaults to the local current time, and this is written
                // back onto the caller's action.
                action.When = DateTime.Now;
            }
            const string insertScript = "INSERT INTO CommsServerActions(AcuAddr, Type, Priority, [When], Expires, Int, Data, DataEx) " +
                                        "VALUES(@Addr, @type, @priority, @when, @expires, @interval, @data, @dataex)";

            // Later steps set values by array index (3 to 7), so reordering these entries would
            // put values on the wrong parameters. Expires and Interval get a value only when they
            // are non-null.
            SqlParameter[] args =
            {
                new SqlParameter("@type", SqlDbType.Int) {Value = action.ActionType},
                new SqlParameter("@priority", SqlDbType.Int) {Value = action.ActionPriority},
                new SqlParameter("@when", SqlDbType.DateTime) {Value = action.When},
                new SqlParameter("@expires", SqlDbType.DateTime), //Value = action.Expires  -- set in if statement below
                new SqlParameter("@interval", SqlDbType.DateTime), //Value = action.Interval  -- set in if statement below
                new SqlParameter("@Addr", SqlDbType.Int),
                new SqlParameter("@data", SqlDbType.Int),
                new SqlParameter("@dataex", SqlDbType.NVarChar, 256)
            };
            if (action.Expires != null)
                args[3].Value = action.Expires;
            if (action.Interval != null)
                args[4].Value = action.Interval;
            args[6].Value = action.Data;
            args[7].Value = string.IsNullOrEmpty(action.DataEx) ? string.Empty : action.DataEx;

            // The one args array is reused for every insert, and only @Addr changes each time.
            // Example: AcuAddr {10, 12} runs two INSERTs. With no addresses, a single INSERT runs
            // and @Addr is given no value.
            if (action.AcuAddr.Count > 0)
            {
                foreach (uint addr in action.AcuAddr)
                {
                    args[5].Value = addr;
                    DataProvider.ExecuteNonQuery(insertScript, args);
                }
            }
            else
            {
                DataProvider.ExecuteNonQuery(insertScript, args);
            }
        }
        public bool UpdateAction(Net2Action action)
        {
            const string updateScript = "UPDATE CommsServerActions SET [When]=@when, Expires=@expires, Int=@interval, Data=@data WHERE id=@ActId";
            SqlParameter[] args =
            {
                new SqlParameter("@ActId", SqlDbType.Int) {Value = action.ID},
                new SqlParameter("@when", SqlDbType.DateTime) {Value = action.When},
                new SqlParameter("@expires", SqlDbType.DateTime),
                new SqlParameter("@interval", SqlDbType.DateTime),
                new SqlParameter("@data", SqlDbType.Int)
            };
            // dbaffected holds the row count from the last attempt, and tries counts the attempts
            // that changed nothing.
            int dbaffected = 0;
            int tries = 0;

            DateTime? expiryDt = action.Expires;
            if (expiryDt != null)
            {
                args[2].Value = action.Expires;
            }

            DateTime? interval = action.Interval;
            if (interval != null)
            {
                args[3].Value = action.Interval;
            }

            // @data gets a value only when Data is positive.
            if (action.Data > 0)
            {
                args[4].Value = action.Data;
            }

            // After each attempt that changes no rows, the loop sleeps 50 ms and tries again. It
            // runs at most 14 times, because it stops once tries reaches 14, so a missing id adds
            // about 700 ms of sleeps.
            do
            {
                dbaffected = DataProvider.ExecuteNonQuery(updateScript, args);
                if (dbaffected == 0)
                {
                    App.SafeSleep(50);
                    tries += 1;
                }
            } while (dbaffected == 0 && tries <= 13);

            if (dbaffected != 0)
                _logger.DebugFormat("Action type {0}::{1} updated in db, affected={2}",
                    action.ID, action.EnumDescription, (uint)dbaffected > 0U);
            else
                _logger.InfoFormat("Action type {0}::{1} not updated", action.ID, action.EnumDescription);

            // Returns true only when the last attempt changed at least one row.
            return (uint)dbaffected > 0U;
        }
        #endregion public methods
        //-----------------------------------------------------------------------------
        #region private methods
        private static void DeleteActions(string whereClause)
        {
            // The clause is pasted into the statement as text, so the caller must give a
            // non-empty, well-formed condition.
            int deletedCount = DataProvider.ExecuteNonQuery($"DELETE FROM CommsServerActions WHERE {whereClause}");

            if (deletedCount > 0)
                _logger.DebugFormat("Deleting actions matching whereclause [{0}], {1} action(s) deleted", whereClause, deletedCount);
        }
        #endregion
        //-----------------------------------------------------------------------------
    }
}
