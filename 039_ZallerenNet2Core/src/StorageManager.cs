using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Security.Authentication;
using log4net;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Core
{
    /// <summary>
    /// Methods for managing storages and their exit points
    /// </summary>
    public static class StorageManager
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Creates an array of the names of the OEM settings
        /// </summary>
        /// <returns>A list of strings of OEM settings</returns>
        public static string[] ViewOemSettings()
        {
            const string IS_OEM = "IsOEM=false";
            // Unlike every other method, this one requires the text after the last "Version=" to
            // be "IsOEM=false". A caller accepted by the other methods is rejected here, and the
            // reverse also holds.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("ViewOemSettings: the client executing the method appears to be Oem");
                throw new AuthenticationException();
            }

            // Starting from an empty array means the caller gets zero names, never null, when the
            // result set is missing or unexpected.
            string[] combo = new string[0];
            using (var dataSet = DataProvider.GetDataSet(@"Con_ViewOEMSettings"))
            {
                // Names are read only when exactly one table comes back. Zero or several tables
                // leave the empty array.
                if (dataSet != null && dataSet.Tables.Count == 1)
                {
                    // Each row's Name column becomes one string. A database null becomes an empty
                    // string through ToString.
                    combo = dataSet.Tables[0].AsEnumerable().Select(k => k["Name"].ToString()).ToArray();
                }

                return combo;
            }
        }

        /// <summary>
        /// Creates an xml representation of each storage in the access system
        /// </summary>
        /// <returns>An xml representation of all storages</returns>
        public static string ViewStorages()
        {
            const string IS_OEM = "IsOEM=true";
            // This is the same calling-assembly gate as the other storage methods.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("ViewStorages: the client executing the method appears to be Oem");
                throw new AuthenticationException();
            }

            return DataProvider.ObtainXmlFromDatabase(@"Con_ViewStorages");
        }

        /// <summary>
        /// Creates or updates a storage within the system
        /// </summary>
        /// <param name="storageId">The unique identifier of the storage</param>
        /// <param name="name">The textual name of the storage</param>
        /// <param name="capacity">The total capacity of the storage</param>
        /// <param name="capacityAlmostReached">The capacity where some action is taken before it becomes full</param>
        /// <param name="currentlyTaken">The current capacity of the storage</param>
        /// <param name="description">A full description of the storage</param>
        /// <param name="storageType">The type of storage</param>
        /// <returns>The unique identifier of the newly created storage or the unique identifier of the updated storage</returns>        
        public static int SaveStorage(int storageId, string name, int capacity, int capacityAlmostReached, int currentlyTaken, string description, int storageType)
        {
            const string IS_OEM = "IsOEM=true";
            // This is the same calling-assembly gate. Rejected callers get AuthenticationException
            // and nothing is saved.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("SaveStorage: the client executing the method appears to be Consult");
                throw new AuthenticationException();
            }

            // These parameters infer their SQL types from the .NET values. A null name or
            // description therefore leaves the value unset rather than sending an explicit
            // database null.
            var parameters = new[]
            {
                new SqlParameter("ID", storageId),
                new SqlParameter("Name", name),
                new SqlParameter("Capacity", capacity),
                new SqlParameter("CapacityAlmostReached", capacityAlmostReached),
                new SqlParameter("CurrentlyTaken", currentlyTaken),
                new SqlParameter("Description", description),
                new SqlParameter("StorageType", storageType)
            };


            // The scalar returned by the procedure is the id of the created or updated storage.
            // Whether the procedure creates or updates depends on the ID value it receives.
            return DataProvider.ExecuteScalar(@"Con_SaveStorage", parameters);
        }

        /// <summary>
        /// Deletes a storage from the database
        /// </summary>
        /// <param name="storageId">The unique identifier of the storage</param>
        public static void DeleteStorage(int storageId)
        {
            const string IS_OEM = "IsOEM=true";
            // This is the same calling-assembly gate. The method has no return value, so success
            // is shown only by the absence of an exception.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("DeleteStorage: the client executing the method appears to be Oem");
                throw new AuthenticationException();
            }

            var parameters = new[]
            {
                new SqlParameter("ID", storageId)
            };


            // The row count is discarded, so deleting a storage that does not exist gives no
            // signal to the caller.
            DataProvider.ExecuteNonQuery(@"Con_DeleteStorage", parameters);
        }

        /// <summary>
        /// Creates an xml representation of each storage exit point in the access system for a particular storage
        /// </summary>
        /// <param name="storageId">The unique identifier of the storage</param>
        /// <returns>An xml representation of all the storage exit points for that particular storage</returns>
        public static string ViewStorageExitPoints(int storageId)
        {
            const string IS_OEM = "IsOEM=true";
            // This is the same calling-assembly gate as ViewStorages.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("ViewStorageExitPoints: the client executing the method appears to be Oem");
                throw new AuthenticationException();
            }

            // The storage id is the only filter. Exit points of other storages are excluded by the
            // procedure.
            var parameters = new[]
            {
                new SqlParameter("StorageID", storageId)
            };


            return DataProvider.ObtainXmlFromDatabase(@"Con_ViewStorageExitPoints", parameters);
        }

        /// <summary>
        /// Creates or updates a storage exit point for the particular storage
        /// </summary>
        /// <param name="exitPointID">The unique identifier of the exit point</param>
        /// <param name="storageID">The unique identifier of the storage</param>
        /// <param name="acuAddress">The address of the (Air)ACU it is situated on</param>
        /// <param name="controlled">True if the exit is controlled, otherwise false</param>
        /// <returns>The unique identifier of the modified or created storageExitPoint</returns>        
        public static int SaveStorageExitPoint(int exitPointID, int storageID, int acuAddress, bool controlled)
        {
            const string IS_OEM = "IsOEM=true";
            // This is the same calling-assembly gate as SaveStorage.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("SaveStorageExitPoint: the client executing the method appears to be Oem");
                throw new AuthenticationException();
            }

            // Controlled is a bool, so its SQL type is inferred as Bit. The ID value lets the
            // procedure choose between creating and updating an exit point.
            var parameters = new[]
            {
                new SqlParameter("ID", exitPointID),
                new SqlParameter("StorageID", storageID),
                new SqlParameter("ACUAddress", acuAddress),
                new SqlParameter("Controlled", controlled)
            };

            // The scalar is the id of the created or modified exit point.
            return DataProvider.ExecuteScalar(@"Con_SaveStorageExitPoint", parameters);
        }

        /// <summary>
        /// Deletes a storage exit point from the database
        /// </summary>
        /// <param name="storageExitPointId">The unique identifier of the storage exit point</param>
        public static void DeleteStorageExitPoint(int storageExitPointId)
        {
            const string IS_OEM = "IsOEM=true";
            // This is the same calling-assembly gate. As with DeleteStorage, nothing is returned.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("DeleteStorageExitPoint: the client executing the method appears to be Oem");
                throw new AuthenticationException();
            }

            var parameters = new[]
            {
                new SqlParameter("ID", storageExitPointId)
            };


            // The row count is discarded, so deleting a missing exit point does not fail.
            DataProvider.ExecuteNonQuery(@"Con_DeleteStorageExitPoint", parameters);
        }
    }
}
