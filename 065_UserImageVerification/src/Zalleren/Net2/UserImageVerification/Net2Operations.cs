using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Xml;
using Zalleren.Login;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.UserImageVerification
{
    /// <summary>
    /// Static helpers that read users, doors and event descriptions through DataProvider and send
    /// door-open commands to the server.
    /// </summary>
    public class Net2Operations
    {
        /// <summary>
        /// This method gets a single user.
        /// </summary>
        /// <param name="userID">The selected userID.</param>
        /// <returns>The user, or null if no user was found.</returns>
        public static Net2User GetUser(int userID)
        {
            var parameter = new[]
                                {
                                    new SqlParameter("@userID",SqlDbType.Int){Value = userID},
                                };

            var data = DataProvider.GetDataSet("spNet2OpsGetUser", parameter).Tables[0];
            // No matching row means no user, so callers get null rather than an exception.
            if (data.Rows.Count == 0)
            {
                return null;
            }

            // If the procedure returns several rows, only the first is used.
            var userRow = data.Rows[0];

            return new Net2User()
            {
                UserID = userRow.Field<int>("UserID"),
                Username = userRow.Field<string>("Username"),
                UserImage =userRow.IsNull("UserImage")?null:GetUserImage(userRow.Field<byte[]>("UserImage")) 
            };
        }

        /// <summary>
        /// This method loads a table of doors.
        /// </summary>
        public static DataTable LoadDoors()
        {
            return DataProvider.GetDataSet("spNet2OpsDoorGetDoors").Tables[0];
        }

        /// <summary>
        /// Gets a list of event descriptions.
        /// </summary>
        /// <returns>A DataSet of event descriptions.</returns>
        public static DataSet LoadEventDescriptions()
        {
            var pimCode = 0;
            // Event descriptions are requested for PIM code 0 and the Invalid private event index.
            var privateEventIndex = (int)EventsPrivateIndex.Invalid;

            // Both values are ints formatted into the command text, giving
            // "spNet2OpsflGetEventDescriptions 0,<index>".
            return DataProvider.GetDataSet(string.Format("spNet2OpsflGetEventDescriptions {0},{1}", pimCode, privateEventIndex));
        }

        /// <summary>
        /// Send a 24hour door override to the ACU passed in.
        /// </summary>
        /// <param name="svrConnection">This message gets sent to the server.</param>
        /// <param name="doorAddress">Address of the door that has been selected to override.</param>
        ///<param name="userID">The ID of the user that pressed the override button.</param>
        /// <returns>True if the send is successful, else False.</returns>
        public static bool SendOpenDoorMessage(ServerConnection svrConnection, int doorAddress, int userID)
        {
            XmlNode openNextNode = null;
            try
            {
                Message overrideMessage = new Message();

                overrideMessage.SetValue("system.source", "NTV");
                overrideMessage.SetValue("doorcommand.domain", string.Format("{0}", doorAddress));
                // The user field is fixed at "0,0,0"; the user ID travels only on the opendoor
                // element's UserId attribute.
                overrideMessage.SetValue("doorcommand.user", "0,0,0");
                // Local time as two-digit day, abbreviated month and two-digit year, with a
                // 24-hour clock.
                overrideMessage.SetValue("doorcommand.client", DateTime.Now.ToString("dd-MMM-yy HH:mm:ss"));
                overrideMessage.SetValue("doorcommand.pcname", Environment.MachineName);
                overrideMessage.SetValue("doorcommand.userName", "Net2");


                XmlDocument xml = overrideMessage.XmlDocument();

                // Type attributes go on the built document before it is sent; only the opendoor
                // node is edited afterwards.
                AddDataTypeAttributes(xml);

                // The door address and user ID are written only if this path exists in the built
                // message.
                openNextNode = xml.SelectSingleNode("//uiactivation/doorcommand/opennext/opendoor");
                
                //If messages isnt formed correctly, then no response will ever be received
                if (openNextNode != null)
                {
                    openNextNode.InnerText = string.Format("{0}", doorAddress);
                    ((XmlElement)openNextNode).SetAttribute("UserId", "user", userID.ToString());


                }
                // Sent whether or not the opendoor node was found.
                Message reply = svrConnection.SendSync(overrideMessage);
                if (reply != null)
                {
                    string replyCommand = reply.GetValue("doorcommand.command");
                    string replyResult = reply.GetValue("doorcommand.result");

                    // Success needs both command "door" and result "ok"; any other reply, a null
                    // reply or an exception all give false, so callers cannot tell these cases
                    // apart.
                    if (replyCommand == "door" && replyResult == "ok")
                    {
                        return true;
                    }
                }
                return false;

                
            }
            catch (Exception)
            {
                return false;
            }
        }

       
        /// <summary>
        /// Adds the dataType attributes to the fail schedule messages
        /// </summary>
        /// <param name="xmlDoc">the XmlDocument that is being worked on.</param>
        private static void AddDataTypeAttributes(XmlDocument xmlDoc)
        {
            // Only the first match for each name gets a type attribute, because SelectSingleNode
            // returns a single node.
            string[] expectedNumericNodes = new[]
                                                {
                                                    "Domain",
                                                    "Start",
                                                    "Repeat",
                                                    "FailSchedule"

                                                };
            foreach (string node in expectedNumericNodes)
            {
                XmlNode expectedNode = xmlDoc.SelectSingleNode(string.Format("//list/item/{0}", node));
                if (expectedNode != null)
                {
                    ((XmlElement)expectedNode).SetAttribute("DataType", "Type", "int");
                }
            }

            // TimeZoneSettings is matched anywhere in the document and tagged "bool" in lower
            // case.
            XmlNode expectedTimezone = xmlDoc.SelectSingleNode("//TimeZoneSettings");
            if (expectedTimezone != null)
            {
                ((XmlElement)expectedTimezone).SetAttribute("DataType", "Type", "bool");
            }

            // These list items are tagged "Bool" with a capital letter, unlike TimeZoneSettings.
            string[] expectedBooleanNodes = new[]
                                                {
                                                    "UseTimeZone",
                                                    "fsisEnabled"

                                                };
            foreach (string node in expectedBooleanNodes)
            {
                XmlNode expectedNode = xmlDoc.SelectSingleNode(string.Format("//list/item/{0}", node));
                if (expectedNode != null)
                {
                    ((XmlElement)expectedNode).SetAttribute("DataType", "Type", "Bool");
                }
            }
		}


        /// <summary>
        /// Builds a System.Drawing.Image from an array of bytes.
        /// </summary>
        /// <param name="imageData">
        /// <see cref="Byte"/> array containing image data.
        /// </param>
        /// <returns>
        /// An <see cref="Image"/> containing the image.
        /// </returns>
        private static Image GetUserImage(byte[] imageData)
        {
            // The stream wraps the stored bytes directly and stays open for the life of the
            // decoded image, which reads from it.
            var imgStream = new MemoryStream(imageData);
            return Image.FromStream(imgStream);
        }
    }

    /// <summary>
    /// Represents a card holder recognized by an ACU.
    /// </summary>
    public class Net2User
    {
        /// <summary>
        /// Gets or sets user's unique identification number.
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// Gets or sets user's username.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the user's face image.
        /// </summary>
        public Image UserImage { get; set; }
    }
}
