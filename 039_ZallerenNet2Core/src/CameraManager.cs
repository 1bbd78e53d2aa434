/*
 * Supplies camera data as strings: one method returns a site's camera list as XML produced by a
 * stored procedure, the other builds an XML fragment of camera login credentials read from two
 * registry subkeys. Each public method runs the caller check before any work. For credentials,
 * each enabled subkey adds one record, with its stored password decrypted before it is written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Zalleren.Net2.Utils;
using log4net;

namespace Zalleren.Net2.Core
{
    static public partial class CameraManager
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ViewCameras
        /// </summary>
        /// <returns>Xml</returns>
        static public string ViewCameras(int sqlAddress)
        {
            CallingAssemblyValidator();            
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            SqlParameter sqlParam;

            String sqlString = "admNet2EncViewCamerasWS";

            sqlParam = new SqlParameter("@sqlAddress", SqlDbType.Int);
            sqlParam.Value = sqlAddress;
            sqlParams.Add(sqlParam);

            // The stored procedure's XML output is passed back to the caller unchanged.
            return Zalleren.Net2.Utils.DataProvider.ObtainXmlFromDatabase(sqlString, sqlParams.ToArray());
        }

        /// <summary>
        /// Returns a string of records holding the default and the auxiliary device authentication credentials stored in the registry.
        /// </summary>
        static public string ViewCameraAuthentications()
        {
            CallingAssemblyValidator();

            // The placeholders are filled in order: serial, username, decrypted password and
            // enabled flag.
            const string RECORD_FORMAT_STRING = @"<Record SerialNo=""{0}"" Username=""{1}"" Password=""{2}"" IsEnabled=""{3}"" />";

            StringBuilder record = new StringBuilder();
            string SerialNo = "";
            string Username = "";
            string Password = "";
            string IsEnabled = "";

            // The wrapper tags are always written, so with neither registry flag set the result is
            // an empty records element.
            record.Append(RECORDS_OPEN_TAG);

            //Get DefaultAuths from registry
            if (RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(REG_SUB_KEY), REG_DEFAULT_AUTH_CREDENTIALS_ENABLED_KEY))
            {
                // Both the default and the auxiliary record carry serial -1; no device serial is
                // read from the registry.
                SerialNo = "-1";
                Username = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(REG_SUB_KEY), REG_DEFAULT_AUTH_CREDENTIALS_USERNAME_KEY);
                // The registry holds the password encrypted; it is decrypted here, so the returned
                // string contains it in plain form.
                Password = Net2Encryption.RijndaelDecrypt(RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(REG_SUB_KEY), REG_DEFAULT_AUTH_CREDENTIALS_PASSWORD_KEY));
                IsEnabled = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(REG_SUB_KEY), REG_DEFAULT_AUTH_CREDENTIALS_IS_ENABLED_KEY);

                // Invariant culture keeps the output independent of the machine's locale.
                record.AppendFormat(CultureInfo.InvariantCulture,
                    RECORD_FORMAT_STRING, SerialNo, Username, Password, IsEnabled);
            }

            // Checked independently of the first block, so the result can hold zero, one or two
            // records.
            if (RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(REG_SUB_KEY_AUXILIARY_DEVICE_CREDENTIALS), REG_DEFAULT_AUTH_CREDENTIALS_ENABLED_KEY))
            {
                SerialNo = "-1";
                // IsEnabled is copied as the raw registry string rather than the boolean used for
                // the check above.
                IsEnabled = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(REG_SUB_KEY_AUXILIARY_DEVICE_CREDENTIALS), REG_AUXILIARY_DEVICE_CREDENTIALS_IS_ENABLED_KEY);
                Password = Net2Encryption.RijndaelDecrypt(RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(REG_SUB_KEY_AUXILIARY_DEVICE_CREDENTIALS), REG_DEFAULT_AUTH_CREDENTIALS_PASSWORD_KEY));
                Username = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(REG_SUB_KEY_AUXILIARY_DEVICE_CREDENTIALS), REG_DEFAULT_AUTH_CREDENTIALS_USERNAME_KEY);

                record.AppendFormat(CultureInfo.InvariantCulture,
                    RECORD_FORMAT_STRING, SerialNo, Username, Password, IsEnabled);
            }

            record.Append(RECORDS_CLOSE_TAG);

            // Return the string record to the caller
            string toBeReturned = record.ToString();
            record = null;
            return toBeReturned;
        }
    }
}
