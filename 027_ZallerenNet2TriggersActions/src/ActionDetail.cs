/*
 * Builds an action from a tbAction row, either fetched by ActionID or passed in directly. Non-null
 * columns are copied onto the properties. The DataEx column holds XML elements that are wrapped in
 * a root element and read for rule, event, delay, door and user values. For CreateEvent and Xml
 * actions with no user from DataEx, the triggering user is looked up in tbEvent by the event ID.
 */
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.IOBoardInterface;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using System;
using System.Data;
using System.Xml;

namespace Zalleren.Net2.TriggersActions
{
    /// <summary>
    /// ActionType, When, Expires, Interval and Data are set here but declared in Net2Action.
    /// </summary>
    class ActionDetail : Net2Action
    {
        #region Constructors

        /// <summary>
        /// Leaves every property at its default (0, false, null).
        /// </summary>
        public ActionDetail() {}

        /// <summary>
        /// Constructor that takes an actionID and retrieves the data it needs from the database to build an action object
        /// </summary>
        public ActionDetail(Int32 actionid)
        {
            using (DataSet ds = DataProvider.GetDataSet(String.Format("SELECT * FROM tbAction WHERE ActionID={0}", actionid)))
            {
                // When no row matches, nothing is populated and ActionID stays 0.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    PopulateMe(dr);
                }
            }
        }

        /// <summary>
        /// Constructor that takes a datarow object and initializes the fields with the values held in the given row.
        /// </summary>
        public ActionDetail(DataRow dr)
        {
            PopulateMe(dr);
        }

        #endregion

        #region Properties

        internal int ActionID { get; set; }
        internal int Priority { get; set; }
        internal int Address { get; set; }
        internal XmlDocument DataEx { get; set; }
        internal int RuleID { get; set; }
        internal int EventID { get; set; }
        internal bool IsDelayed { get; set; }
        internal int UserID { get; set; }
        internal DateTime ActionTime { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Use the given datarow to populate the values of the action.
        /// </summary>
        /// <param name="dr">The data row containing the values needed to populate this action</param>
        private void PopulateMe(DataRow dr)
        {
            // These three columns have no DBNull check; Convert.ToInt32 throws on DBNull.
            ActionID = Convert.ToInt32(dr["ActionID"]);
            ActionType = (ActionTypeEnum)Convert.ToInt32(dr["Action"]);
            Priority = Convert.ToInt32(dr["Priority"]);

            // Each optional column that is null leaves its property unchanged.
            if (dr["When"] != DBNull.Value)
            {
                When = Convert.ToDateTime(dr["When"]);
            }
            if (dr["Expires"] != DBNull.Value)
            {
                Expires = Convert.ToDateTime(dr["Expires"]);
            }
            if (dr["Interval"] != DBNull.Value)
            {
                Interval = Convert.ToDateTime(dr["Interval"]);
            }
            if (dr["ControlUnitID"] != DBNull.Value)
            {
                // A DoorID element in DataEx, read later, overwrites this value.
                Address = Convert.ToInt32(dr["ControlUnitID"]);
            }
            if (dr["Data"] != DBNull.Value)
            {
                Data = Convert.ToInt32(dr["Data"]);
            }
            if (dr["DataEx"] != DBNull.Value)
            {
                DataEx = new XmlDocument();
                // Wrapping lets several sibling elements parse as one document;
                // "<RuleID>3</RuleID><Delay>true</Delay>" yields two child nodes. Malformed text
                // throws an XmlException.
                DataEx.LoadXml(String.Format("<root>{0}</root>", dr["DataEx"]));

                foreach (XmlNode node in DataEx.DocumentElement)
                {
                    string nodeName = node.Name;
                    // Element names not listed are ignored; non-numeric or non-boolean text makes
                    // the Parse calls throw.
                    switch (nodeName)
                    {
                        case "RuleID":
                            RuleID = Int32.Parse(node.InnerText);
                            break;
                        case "EventID":
                            EventID = Int32.Parse(node.InnerText);
                            break;
                        case "Delay":
                            IsDelayed = Boolean.Parse(node.InnerText);
                            break;
                        case "DoorID":
                            Address = Int32.Parse(node.InnerText);
                            break;
                        case "UserID":
                            UserID = Int32.Parse(node.InnerText);
                            break;
                        default: break;
                    }
                }
            }

            if (this.ActionType == ActionTypeEnum.CreateEvent || this.ActionType == ActionTypeEnum.Xml)
            {
                // Zero means neither DataEx nor the constructor set a user.
                if (this.UserID == 0)
                {
                    // EventID comes from DataEx and is 0 if DataEx had no EventID element.
                    string sqlCommand = String.Format("select top 1 TriggeringUserID from tbEvent where EventID = {0}", EventID);
                    this.UserID = DataProvider.ExecuteScalar(sqlCommand, -1);
                }
            }
        }
        #endregion
    }
}
