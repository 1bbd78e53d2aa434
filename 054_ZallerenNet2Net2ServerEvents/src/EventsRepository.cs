/*
 * Looks up access-control details in SQL Server through the shared DataProvider: an area's name
 * from its ACU address and sub-address, and the user behind a card read via a stored procedure.
 * Each lookup uses only the first returned row.
 */
using System;
using Zalleren.Net2.Utils;

using System.Data;
using System.Data.SqlClient;

namespace Zalleren.Net2.Net2Server.Events
{
    public class EventsRepository : IEventsRepository
    {
        public string GetAreaName(int acuAddress, int acuSubAddress)
        {
            // Rows[0] throws when no area matches, so this method has no not-found value; a NULL
            // NAME becomes an empty string through Convert.ToString.
            return Convert.ToString(DataProvider.GetDataSet("SELECT NAME from dbo.AREA where ACUADDRESS=" + acuAddress.ToString() + "AND ACUSUBADDRESS=" + acuSubAddress.ToString()).Tables[0].Rows[0]["NAME"]);
        }

        public EventUser GetEventUser(int acuAddress, int acuSubAddress, int eventType, int tokenNumber)
        {
            DataSet dataSet;
            var eventUser = new EventUser();
            SqlParameter[] commandParameters =
            {
                new SqlParameter("@acuAddress", SqlDbType.Int) {Value = acuAddress},
                new SqlParameter("@acuSubAddress", SqlDbType.Int) {Value = acuSubAddress},
                new SqlParameter("@tokenNumber", SqlDbType.Int) {Value = tokenNumber},
                new SqlParameter("@eventType", SqlDbType.Int) {Value = eventType}
            };
            using (dataSet = DataProvider.GetDataSet("dbo.spNOTGetUserForCardRead", commandParameters))
            {
                // With no rows, the caller gets the fresh EventUser with UserId 0 and UserName
                // null.
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    eventUser.UserId = Convert.ToInt32(dataSet.Tables[0].Rows[0]["ID"]);
                    // Only FIRSTNAME is copied, so UserName holds a first name alone.
                    eventUser.UserName = Convert.ToString(dataSet.Tables[0].Rows[0]["FIRSTNAME"]);
                }
            }
            return eventUser;
        }
    }

    public class EventUser
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
    }
}
