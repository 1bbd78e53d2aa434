/*
 * Reads and writes comms channel state in the database. One method sets a channel's status column.
 * The other loads the controllers bound to a channel into that channel's AssociatedACUs
 * dictionary, keyed by serial number. Loading adds controllers that are missing and refreshes the
 * fields of ones already present, so it can be run again on the same channel. Controllers that no
 * longer appear in the table are not removed.
 */
using Zalleren.Net2.Utils;
using System;
using System.Data;
using System.Globalization;
using System.Data.SqlClient;

namespace Zalleren.Net2.CommsServer.DataAccess
{
    internal static class CommsChannelDAO
    {
        internal static int SetChannelOnlineStatus(uint channelID, bool online)
        {
            // The Online or Offline value is put into the SQL text as it is, without quotes, and
            // the channel ID is matched against COMMSPORT. The method returns whatever
            // DataProvider.ExecuteNonQuery returns for this update.
            string statusToSet = online ? DataProvider.Online : DataProvider.Offline;

            string query = string.Format(CultureInfo.InvariantCulture, "UPDATE [CATBLDB].[dbo].[COMMSCHANNEL] SET STATUS = {0} WHERE COMMSPORT = {1}", statusToSet, channelID);

            return DataProvider.ExecuteNonQuery(query);
        }

        internal static void GetACUsFromDB(ICommsChannel commsChannel)
        {
            string query = "SELECT * FROM [CATBLDB].[dbo].[AccessControlUnit] WHERE [CommsType] = @commsChannel";

            using (SqlConnection connection = new SqlConnection(DataProvider.ConnectionString))
            {
                connection.Open();

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    command.CommandType = CommandType.Text;
                    command.Parameters.Add(new SqlParameter("@commsChannel", SqlDbType.SmallInt));
                    command.Parameters["@commsChannel"].Value = commsChannel.ID;
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // SerialNumber and PollingSlot are unboxed as signed ints and then
                            // cast to uint, so those columns must hold int values.
                            uint serialNumber = (uint)(int)reader["SerialNumber"];
                            uint pollingSlot = (uint)(int)reader["PollingSlot"];
                            bool online = (bool)reader["Online"];
                            int version = (int)reader["Version"];
                            object revisionAsObject = reader["Revision"];
                            // A NULL revision becomes 0. Every other column is unboxed directly,
                            // so a NULL in any of them throws InvalidCastException and ends the
                            // load.
                            short revision = (revisionAsObject == null || revisionAsObject == DBNull.Value) ? (short)0 : (short)revisionAsObject;
                            short type = (short)reader["Type"];
                            // The pending flag becomes 1 for true and 0 for false, and that number
                            // is cast to FirmwareUpdateRequiredMode below.
                            int firmwareInformationBits = (((bool)reader["FirmwareUpdatePending"]) ? 1 : 0);

                            if (!commsChannel.AssociatedACUs.ContainsKey(serialNumber))
                            {
                                ACU acu = new ACU(serialNumber);
                                commsChannel.AssociatedACUs.Add(serialNumber, acu);
                            }

                            // Every field is assigned for each row, so a rerun overwrites
                            // in-memory values with the values from the database.
                            commsChannel.AssociatedACUs[serialNumber].CommsChannel = commsChannel;
                            commsChannel.AssociatedACUs[serialNumber].Version = version;
                            commsChannel.AssociatedACUs[serialNumber].Revision = revision;
                            commsChannel.AssociatedACUs[serialNumber].SetOnline(online);
                            commsChannel.AssociatedACUs[serialNumber].PollingSlot = pollingSlot;
                            commsChannel.AssociatedACUs[serialNumber].Type = type;
                            commsChannel.AssociatedACUs[serialNumber].FirmwareUpdatePending = (FirmwareUpdateRequiredMode)firmwareInformationBits;
                        }
                    }
                }
                connection.Close();
            }
        }
    }
}
