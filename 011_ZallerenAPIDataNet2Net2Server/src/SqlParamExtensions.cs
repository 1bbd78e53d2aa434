/*
 * Extension methods that fill one shared SQL parameter dictionary for the user add and edit
 * scripts. They cover the permission set as comma-terminated strings, fourteen custom-field slots,
 * and the expiry and activation dates. Every method writes through the indexer, so repeated calls
 * overwrite keys instead of throwing on duplicates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UserModel = Zalleren.APIData.Net2.User;

namespace Zalleren.APIData.Net2.Net2Server
{
    public static class SqlParamExtensions
    {
        /// <summary>
        /// Add the parameters for the permission set
        /// </summary>
        public static void AddPermissionParameters(
            this Dictionary<string, object> sqlParams,
            DoorAccessPermissionSet permissionSet)
        {
            // A null set leaves both keys absent rather than DBNull, so the script must cope with
            // them missing.
            if (permissionSet is not null)
            {
                var accessLevelParam = string.Empty;
                if (permissionSet.AccessLevels.Count > 0)
                {
                    // Every entry ends with a comma; levels 3 and 7 become "3,7,".
                    accessLevelParam = string.Join(",", permissionSet.AccessLevels) + ",";
                }
                else
                {
                    // An empty list sends -1 as its only entry instead of an empty string.
                    accessLevelParam = "-1,";
                }
                sqlParams["@accessLevels"] = accessLevelParam;

                // Each permission becomes "Id;TimezoneId"; (5,1) and (9,2) give "5;1,9;2,". An
                // empty list has no fallback and yields just ",".
                sqlParams["@individualPermissions"] =
                    string.Join(",", permissionSet.IndividualPermissions.Select(x => x.Id + ";" + x.TimezoneId.ToString())) + ",";
            }
        }

        /// <summary>
        /// Add the params used by add/edit scripts for our custom fields
        /// </summary>
        public static void AddCustomFieldParameters(this Dictionary<string, object> sqlParams, CustomFieldValue[] customFieldValues)
        {
            // All fourteen slots are reset to DBNull first, so the script always receives each
            // parameter and unspecified fields become null.
            sqlParams["@c1"] = DBNull.Value;
            sqlParams["@c2"] = DBNull.Value;
            sqlParams["@c3"] = DBNull.Value;
            sqlParams["@c4"] = DBNull.Value;
            sqlParams["@c5"] = DBNull.Value;
            sqlParams["@c6"] = DBNull.Value;
            sqlParams["@c7"] = DBNull.Value;
            sqlParams["@c8"] = DBNull.Value;
            sqlParams["@c9"] = DBNull.Value;
            sqlParams["@c10"] = DBNull.Value;
            sqlParams["@c11"] = DBNull.Value;
            sqlParams["@c12"] = DBNull.Value;
            sqlParams["@c13"] = DBNull.Value;
            sqlParams["@c14"] = DBNull.Value;

            // A null array leaves every slot DBNull.
            if (customFieldValues is not null)
            {
                // populate the params dynamically based on what values we have
                for (int i = 0; i < customFieldValues.Length; i++)
                {
                    var value = customFieldValues[i];
                    // The slot is picked by the value's Id, not its position: Id 3 fills "@c3". An
                    // Id outside 1 to 14 adds a new key, and with duplicate Ids the last one wins.
                    sqlParams[$"@c{value.Id}"] = value.Value;
                }
            }
        }

        /// <summary>
        /// This method is used in AddUser and UpdateUser.
        /// <para>
        /// Make sure you update both when you adjust this.
        /// </para>
        /// </summary>
        public static void AddDateParameters(this Dictionary<string, object> sqlParams, UserModel user)
        {
            if (user.ExpiryDate != null)
            {
                // Keeps only the calendar day of the offset's own clock time, without converting
                // to UTC; 17:45 at +02:00 becomes midnight that same day.
                sqlParams["@edate"] = user.ExpiryDate.Value.DateTime.Date;
            }
            else
            {
                sqlParams["@edate"] = DBNull.Value;
            }

            if (user.ActivateDate != null)
            {
                // Truncated to the day in the same way as the expiry date.
                sqlParams["@adate"] = user.ActivateDate.Value.DateTime.Date;
            }
            else
            {
                sqlParams["@adate"] = DBNull.Value;
            }
        }
    }
}
