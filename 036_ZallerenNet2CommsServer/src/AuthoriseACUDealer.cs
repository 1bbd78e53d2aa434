namespace Zalleren.Net2.CommsServer
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using Microsoft.Win32;
    using Zalleren.Net2.CommsServer.DealerServices;
    using Zalleren.Net2.Language;
    using Zalleren.Net2.Utils;
    using log4net;

    /// <summary>
    /// Decides whether each ACU may be used under the installed dealer. It checks the local dealer
    /// table, then the dealer web service, then the imported download table. Results are cached in
    /// the dealer table, so later checks of the same ACU skip the slower lookups.
    /// </summary>
    public class AuthoriseACUDealer
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType); 

        private const string ACU_AUTHORISATION = "AcuDealerAuthorisation";
        private const string ACU_WEB_SERVICE = "AcuAuthorisationWebURL";

        static bool WebServiceAvailable;

        static DealerServices.Service _webService;

        /// <summary>
        /// -1 means "not yet read". It stays -1 if the ENGINEER registry key is missing, so the
        /// registry is read again on every access until the key appears.
        /// </summary>
        static int _installedDealerId = -1;

        /// <summary>
        /// Returns the active dealer id, retreived from the registry. If no dealer key is installed 0 is returned.
        /// </summary>
        public static int InstalledDealerId
        {
            get
            {
                // Once a value of 0 or more is cached, the registry is never read again for the
                // life of the process.
                if(_installedDealerId < 0)
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ZALLEREN\\NET2\\ENGINEER");
                    if(key != null)
                    {
                        if(System.Linq.Enumerable.Contains<string>(key.GetValueNames(), "DealerKey") == true)
                        {
                            int registryKeyValue;
                            // A DealerKey value that does not parse as an integer leaves
                            // registryKeyValue at 0, the same result as having no key at all.
                            int.TryParse(key.GetValue("DealerKey", "NOT INSTALLED").ToString(), out registryKeyValue);
                            _installedDealerId = registryKeyValue;
                        }
                        else
                        {
                            _installedDealerId = 0;
                        }
                    }
                }

                return _installedDealerId;
            }
        }

        /// <summary>
        /// Initialisation function - this function should be called each time the comms server starts.
        /// </summary>
        /// <remarks>
        /// If a dealer entry is detected on the installed SD card it is uploaded to the SQL database.
        /// 
        /// A default file is downloaded to the directory 'DealerFiles'. This directory is consulted if no information
        /// is found in the downloaded SQL table.
        /// 
        /// ACU's in the system are populated into the dealer database table if they are missing.
        /// 
        /// All dealer information stored in the database which is not relevant to the current dealer (as idicated by the
        /// registry entry) is cleared.
        /// </remarks>
        public static void Initialise()
        {
            // Only dealer 1 needs authorisation. Every other dealer id, including 0 for "not
            // installed", skips all of this but still runs the heal step.
            if(AuthorisationRequired == true)
            {
                // upload the downloaded file from the pendrive if it exists
                if(InstallLatestDownloadFileIfAvailable() == false)
                {
                    // checkpoint control - the database may have been restored with a new dealer file (or an old restored database) - do
                    // a check to see if the downloaded dealer table is empty - in this case install the dealer file
                    ReinstallCurrentDownloadFileIfTableEmpty();
                }

                // remove any entries in the database which are incorrect
                ClearIncorrectEntriesInACUDealerTable();

                // see if the web service is up and running - if not use the latest upload instead - we poll the database regularly
                // each time the table is updated we set this bit to true in the web service initialisation
                UpdateWebServiceAvailability();
            }

            // Runs whether or not authorisation is required.
            HealMissingPeripheralEntries();
        }

        static void UpdateWebServiceAvailability()
        {
            // Reset first, so any failure below leaves the service marked unavailable until the
            // next Initialise.
            WebServiceAvailable = false;
            string availableUrl = string.Empty;

            try
            {
                // determine if web server is available
                byte[] data = DataProvider.GetApplicationSetting(ACU_AUTHORISATION, ACU_WEB_SERVICE, null);
                if(data != null)
                {
                    // The setting is stored as raw bytes and read back as an ASCII URL.
                    availableUrl = new ASCIIEncoding().GetString(data);
                    _webService = new DealerServices.Service(availableUrl);
                    // Probe call with address 0. Only its success matters, because any exception
                    // leaves WebServiceAvailable false.
                    _webService.GetDealerId((uint)0);
                    WebServiceAvailable = true;
                }
            }
            catch(Exception ex)
            {
                _logger.Error(String.Format("Checking for available web service using URL, '{0}'", availableUrl), ex);
                // web service isnt up, or it doesnt know the acu - default to the original download file
            }
        }

        /// <summary>
        /// Main function to check if an ACU is valid for use with this dealer.
        /// </summary>
        /// <param name="address">The ACU to check the authorisation for.</param>
        /// <returns>False if the ACU is unauthorised to use this dealer.</returns>
        /// <see cref="bool"/>
        public static bool IsACUValid(uint address)
        {
            if(AuthorisationRequired == false)
            {
                _logger.Info("Dealer does not require ACUs to be authorised " + address);
                return true;
            }

            // 0 means no row was found for this ACU. -1 is the value written below when every
            // lookup failed.
            int acuDealer = GetEntryInDealerTable(address);
            if(acuDealer == InstalledDealerId)
            {
                return true;
            }

            // A stored -1 or a stored id for another dealer skips this block and is rejected
            // without asking the web service again.
            if(acuDealer == 0)
            {
                acuDealer = GetEntryFromWebService(address);
                _logger.Info("Web service lookup, ACU :: " + address + ", Dealer :: " + acuDealer);

                // The web service may answer -1 as well as 0 for an unknown ACU. Both fall back to
                // the download table.
                if(acuDealer == 0 || acuDealer == -1)
                {
                    acuDealer = GetEntryFromDownloadACUTable(address);

                    if(acuDealer == 0)
                    {
                        // A new .pax file may have arrived since start-up, so it is imported and
                        // the lookup is retried once.
                        InstallLatestDownloadFileIfAvailable();
                        acuDealer = GetEntryFromDownloadACUTable(address);
                    }
                }

                _logger.Info("Web service, ACU :: " + address + ", Dealer :: " + acuDealer);

                if(acuDealer == InstalledDealerId)
                {
                    UpdateACUDealerEntry(address, acuDealer);
                    return true;
                }
                else if(acuDealer == 0)
                {
                    // Stores -1 rather than 0, so that GetEntryInDealerTable sees a row and the
                    // ACU is not looked up again before the next restart.
                    UpdateACUDealerEntry(address, -1);
                    return false;
                }
                else
                {
                    // The other dealer's id is cached so the next check fails straight from the
                    // table.
                    UpdateACUDealerEntry(address, acuDealer);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes entries from the dealer table which do not rotate around the installed dealer.
        /// </summary>
        static void ClearIncorrectEntriesInACUDealerTable()
        {
            using(SqlCommand command = new SqlCommand())
            using(SqlConnection connection = new SqlConnection(DataProvider.ConnectionString))
            {
                connection.Open();
                command.CommandType = System.Data.CommandType.Text;
                command.Connection = connection;
                command.CommandText = String.Format("DELETE FROM " + DataProvider.TableNameAcuDealer + " WHERE " + DataProvider.DealerwareDealerNumberField + " <> {0}", InstalledDealerId);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Heal missing peripheral entries.
        /// </summary>
        static void HealMissingPeripheralEntries()
        {
            // Parameter 108 is a localised message. The dealer name falls back to "NOT.AUTHORISED"
            // when string 225 is empty or null.
            System.Data.SqlClient.SqlParameter[] sqlParameters = new[] {new SqlParameter("@message", SqlDbType.NVarChar, 128) { Value = Lang.LoadString(108) },
                                                                        new SqlParameter("@dealerName", SqlDbType.NVarChar, 128) { Value = (string.IsNullOrEmpty(Lang.LoadString(225)) ? "NOT.AUTHORISED" : Lang.LoadString(225)) }};

            DataProvider.ExecuteNonQuery("NET2.IO800Heal", sqlParameters);
        }

        /// <summary>
        /// Retrieves the downloaded dealer csv files from the installation and pushes the data to the SQL database.
        /// </summary>
        /// <returns>A boolean flag indicating if the database was populated in the process.</returns>
        static bool InstallLatestDownloadFileIfAvailable()
        {
            bool changesMade = false;

            // MAIN_PATH is the folder searched for .pax files. The DealerFiles subfolder inside it
            // must already exist, or the move fails.
            string currentDownloadsPath = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey("HKLM"), "MAIN_PATH");
            string[] fileNames = Directory.GetFiles(currentDownloadsPath, "*.pax");

            if(fileNames.GetLength(0) > 0)
            {
                // Only the first .pax file is imported on each call. Any others wait for later
                // calls.
                string currentFile = fileNames[0];
                FileInfo fileDetails = new FileInfo(currentFile);

                // Install errors are logged and swallowed, so the file is still archived and true
                // is still returned even if nothing was imported.
                InstallSpecifiedDownloadFile(currentFile);

                // now move it to the archive directory
                string dbFilename = string.Format("DealerFiles\\{0}", fileDetails.Name);
                string newFilename = Path.Combine(currentDownloadsPath, dbFilename);

                // File.Move throws if the destination exists, so an archived copy with the same
                // name is removed first.
                if(File.Exists(newFilename))
                {
                    File.Delete(newFilename);
                }

                File.Move(currentFile, newFilename);
                changesMade = true;
            }

            return changesMade;
        }

        /// <summary>
        /// Re-installs the current downloaded dealer table if it is empty
        /// </summary>
        static void ReinstallCurrentDownloadFileIfTableEmpty()
        {
            if(DownloadedACUDealerTableEmpty() == true)
            {
                // try and find a file in the installation which looks like the downloaded data.
                string[] filenames = Directory.GetFiles(RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey("HKLM"), "MAIN_PATH"), "*.pax");
                if(filenames.GetLength(0) > 0)
                {
                    InstallSpecifiedDownloadFile(filenames[0]);
                }
            }
        }

        /// <summary>
        /// Gets a boolean flag indicating if the downloaded dealer ACU information is empty.
        /// </summary>
        /// <remarks>This flag may become empty if the database is restored from a backup.</remarks>
        static bool DownloadedACUDealerTableEmpty()
        {
            int countOfRecords;

            using(SqlCommand command = new SqlCommand())
            using(SqlConnection connection = new SqlConnection(DataProvider.ConnectionString))
            {
                connection.Open();
                command.CommandType = System.Data.CommandType.Text;
                command.Connection = connection;
                command.CommandText = "SELECT COUNT(*) FROM " + DataProvider.TableNameAcuDealerDownloaded;
                // COUNT(*) returns an int, so the direct cast holds.
                countOfRecords = (int)command.ExecuteScalar();
            }

            return (countOfRecords == 0);
        }

        /// <summary>
        /// Installs the given dealer download file
        /// </summary>
        /// <param name="fullPath">Full path and file name of the csv file.</param>
        static void InstallSpecifiedDownloadFile(string fullPath)
        {
            try
            {
                if(File.Exists(fullPath))
                {
                    using(SqlCommand command = new SqlCommand())
                    using(SqlConnection connection = new SqlConnection(DataProvider.ConnectionString))
                    {
                        connection.Open();

                        command.CommandType = System.Data.CommandType.Text;
                        command.Connection = connection;

                        // remove all entries
                        command.CommandText = "DELETE FROM " + DataProvider.TableNameAcuDealerDownloaded;
                        command.ExecuteNonQuery();

                        // parse and insert each ACU
                        string[] contents = Net2Encryption.RijndaelDecrypt(File.ReadAllText(fullPath)).Split('-');
                        int downloadedDealerId;

                        // At least one ACU must follow the dealer id, and the id must be an
                        // integer. Otherwise the file is rejected by the throw below.
                        if(contents.GetLength(0) > 1 && int.TryParse(contents[0], out downloadedDealerId) == true)
                        {
                            // ensure dealer key is valid...
                            if(downloadedDealerId == InstalledDealerId)
                            {
                                // Index 0 holds the dealer id, so the ACUs start at 1. Each value
                                // is trimmed to drop whitespace around the separators.
                                for(int i = 1; i < contents.GetLength(0); i = i + 1)
                                {
                                    command.CommandText = "INSERT INTO " + DataProvider.TableNameAcuDealerDownloaded + " ("
                                            + DataProvider.AcuDealerAcuNumberDownloadedField + ","
                                            + DataProvider.AcuDealerDealerNumberDownloadedField + ") VALUES(@acu, @dealer)";
                                    // The same command object is reused for each row, so the
                                    // previous row's parameters are cleared first.
                                    command.Parameters.Clear();
                                    command.Parameters.AddWithValue("@acu", contents[i].Trim());
                                    command.Parameters.AddWithValue("@dealer", downloadedDealerId);

                                    command.ExecuteNonQuery();
                                }
                            }
                            else
                            {
                                // This throw and the one below are caught just after and only
                                // logged. Callers never see them.
                                throw new Exception("Unauthorised access to the download ACU list.");
                            }

                            return;
                        }

                        throw new Exception("The download ACU list is invalid.");
                    }
                }
            }
            catch(Exception ex)
            {
                _logger.Error("There was a problem installing the downloaded dealer files", ex);
            }
        }

        /// <summary>
        /// Gets a flag indicating if dealer authorisation is required in this instance
        /// </summary>
        static bool AuthorisationRequired
        {
            get
            {
                // The authorisation checks apply only when the installed dealer id is exactly 1.
                return (InstalledDealerId == 1);
            }
        }

        /// <summary>
        /// Attempts to get an entry for the specified ACU in the downloaded dealer file.
        /// </summary>
        /// <param name="address">Address of the ACU</param>
        /// <returns>0 if the entry does not exist, otherwise the dealer key for the ACU</returns>
        static int GetEntryFromDownloadACUTable(uint address)
        {
            // Any database error is swallowed and reported as 0, "not found", which the caller
            // then treats as unauthorised.
            int returnValue = 0;

            try
            {
                SqlDataReader reader = default(SqlDataReader);

                using(SqlCommand command = new SqlCommand())
                using(SqlConnection connection = new SqlConnection(DataProvider.ConnectionString))
                {
                    connection.Open();
                    command.CommandType = System.Data.CommandType.Text;
                    command.Connection = connection;
                    command.CommandText = String.Format("SELECT " + DataProvider.AcuDealerDealerNumberDownloadedField
                            + " FROM " + DataProvider.TableNameAcuDealerDownloaded
                            + " WHERE " + DataProvider.AcuDealerAcuNumberDownloadedField + " = {0}",
                            address);

                    reader = command.ExecuteReader();
                    if(reader.HasRows == true)
                    {
                        // Only the first matching row is used, if there are duplicates.
                        reader.Read();
                        returnValue = Convert.ToInt32(reader[0]);
                    }

                    connection.Close();
                }
            }
            catch(Exception)
            {
            }

            return returnValue;
        }

        /// <summary>
        /// Updates an ACU with a certain dealer number. Creates a new dealer table entry with the dealer returned from the web service.
        /// </summary>
        /// <param name="address">The address of the ACU</param>
        /// <param name="dealer">The dealer number</param>
        static void UpdateACUDealerEntry(uint address, int dealer)
        {
            using(SqlConnection connection = new SqlConnection(DataProvider.ConnectionString))
            {
                SqlCommand command = new SqlCommand("UPDATE " + DataProvider.TableNameAcuDealer + " SET DealerwareNumber = @dealer WHERE AcuNumber = @address");
                SqlParameter addressValue = new SqlParameter("@address", SqlDbType.Int) { Value = address };
                command.Parameters.Add(addressValue);
                // The dealer id is sent as SmallInt, so it must fit in 16 bits. -1 fits.
                SqlParameter dealerValue = new SqlParameter("@dealer", SqlDbType.SmallInt) { Value = dealer };
                command.Parameters.Add(dealerValue);
                connection.Open();
                command.Connection = connection;

                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.ExecuteNonQuery();

                connection.Close();
            }
        }

        /// <summary>
        /// Gets the dealer number from the used downloaded webservice
        /// </summary>
        /// <param name="address">ACU address</param>
        /// <returns>The dealer id.</returns>
        static int GetEntryFromWebService(uint address)
        {
            try
            {
                // After a failed call this stays false until UpdateWebServiceAvailability runs
                // again on the next Initialise.
                if(WebServiceAvailable == true)
                {
                    return _webService.GetDealerId(address);
                }
            }
            catch(Exception)
            {
                // mark webservice as down...
                WebServiceAvailable = false;
            }

            return 0;
        }

        /// <summary>
        /// Gets an entry in the dealer csv table for the ACU if it exists
        /// </summary>
        /// <param name="address">Address of the ACU</param>
        /// <returns>The dealer key or 0 if not found.</returns>
        static int GetEntryInDealerTable(uint address)
        {
            // 0 here means "no row". A stored -1 is a real row and is returned as -1.
            int returnValue = 0;

            using(SqlConnection connection = new SqlConnection(DataProvider.ConnectionString))
            {
                SqlCommand command = new SqlCommand(String.Format("SELECT " + DataProvider.DealerwareDealerNumberField
                        + " FROM " + DataProvider.TableNameAcuDealer
                        + " WHERE " + DataProvider.AcuDealerAcuNumberField + " = {0}",
                        address));

                connection.Open();
                command.Connection = connection;

                command.CommandType = System.Data.CommandType.Text;
                SqlDataReader reader = command.ExecuteReader();
                if(reader.HasRows == true)
                {
                    reader.Read();
                    returnValue = Convert.ToInt32(reader[0]);
                }

                connection.Close();
            }

            return returnValue;
        }
    }
}
