namespace Zalleren.Net2.LocalWebApi.Auth
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Security.Cryptography;
    using log4net;
    using Microsoft.Owin.Security.DataHandler.Encoder;
    using Zalleren.Net2.LocalWebApi.Dependencies;
    using Zalleren.Net2.LocalWebApi.Models;
    using Zalleren.Net2.Utils;
    using Portable.Licensing;
    using Portable.Licensing.Validation;

    public static class ClientStore
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public static ConcurrentDictionary<string, Client> ClientsList = new ConcurrentDictionary<string, Client>();

        /// <summary>
        /// AddClient - adds a new client to the incoming request stream
        /// </summary>
        /// <param name="clientId">Client ID</param>
        /// <param name="name">Client's Name</param>
        /// <returns>A new instance of the <see cref="Client"/> class</returns>
        public static Client AddClient(string clientId, string name)
        {
            var key = new byte[32];
            RandomNumberGenerator.Create().GetBytes(key);
            var codingKey = TextEncodings.Base64.Encode(key);

            var client = new Client
            {
                ClientId = clientId,
                Base64Secret = codingKey,
                Name = name,
            };

            ClientsList.TryAdd(clientId, client);

            return client;
        }

        /// <summary>
        /// FindClient - checks the <see cref="ClientsList"/> for the existence of the specifed Client ID
        /// </summary>
        /// <param name="clientId">the client id</param>
        /// <returns>the <see cref="Client"/> instance</returns>
        public static Client FindClient(string clientId)
        {
            Client client = null;
            if (ClientsList.TryGetValue(clientId, out client))
            {
                return client;
            }
            return null;
        }

        /// <summary>
        /// GetValidClients returns a list of enabled clients (defined in the registry) that that meets the core token validation criteria
        /// </summary>
        /// <returns>a list of client API's</returns>
        public static List<Client> GetValidClients()
        {
            var tokenClients = new List<Client>();

            UnityConfig.CreateRandomClientID();
            var newClient = AddClient(UnityConfig.ClientId, "Net2 Token Client");
            tokenClients.Add(newClient);

            //we want to use the Net2 location by default
            string baseReaderLocation = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions
                .GetRegistryKey(@"SYSTEM\CurrentControlSet\Services\Net2ApiServer"), "InstallDir") + "CardReaders";
            if (!Directory.Exists(baseReaderLocation))
            {
                return tokenClients;
            }

            //we cannot continue unless we have a valid collection of files
            string[] files;
            if ((files = Directory.GetFiles(baseReaderLocation)).Length < 1)
            {
                return tokenClients;
            }

            //we've got more than one so we are going to validate them one by one and create a list of valid readers
            foreach (var file in files)
            {
                var accessDetails = ValidateFile(file);
                if (accessDetails != null)
                {
                    var client = AddClient(accessDetails.Item1, accessDetails.Item2);
                    tokenClients.Add(client);
                }
            }

            return tokenClients;
        }

        /// <summary>
        /// ValidateFile validates each file against its embedded licence. 
        /// </summary>
        /// <param name="file">the name of the file to validate</param>
        private static Tuple<string, string> ValidateFile(string file)
        {
            const string publicKey = "Net2Token:PublicKey";
            var licenceName = "";

            License fileLicence;

            try
            {
                var fi = new FileInfo(file);
                licenceName = fi.Name.Substring(0, fi.Name.LastIndexOf("."));

                using (var fs = new StreamReader(file))
                {
                    fileLicence = License.Load(fs);
                }

                foreach (var err in fileLicence.Validate().Signature(publicKey).And().ExpirationDate().AssertValidLicense())
                {
                    //if there is a specific message let the reader know
                    _logger.ErrorFormat("Reader ({0}) is not valid (reason: {1})", licenceName, err.Message);
                    return null;
                }

                if (licenceName != fileLicence.AdditionalAttributes.Get("Reader Name"))
                {
                    _logger.Error("Reader (" + licenceName + ") is not valid (reason: Invalid reader ID)");
                    return null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Reader (" + licenceName + ") is not valid (reason: " + ex.Message + ")");
                return null;
            }

            _logger.Info("Connected Reader (" + licenceName + ": " + fileLicence.AdditionalAttributes.Get("Reader Comments") + ")");
            return new Tuple<string, string>(licenceName, fileLicence.AdditionalAttributes.Get("Reader Comments"));
        }
    }
}
