using System;
using System.Data.SqlClient;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using log4net;
using Zalleren.Net2.Comms.Encryption;
using Zalleren.Net2.Net2SvrComms.Messages;
using Zalleren.Net2.Utils;
using Aes = Zalleren.Net2.Comms.Encryption.Aes;

namespace Zalleren.Net2.Net2SvrComms
{
    /// <summary>
    /// The server side of the client's SecureConnection (part 025): the "auth" requests of one
    /// socket connection, which end with both sides holding the client's AES key. The server is
    /// known to clients by the hash of its public key (pkHash), under which they file the key. A
    /// client whose key this server holds proves it with authPasswordHash; otherwise a new key is
    /// handed over under the client's RSA key, encrypted with a transfer key both sides derive from
    /// authPasswordHash: the roaming hash, or, when roaming is off, one from an operator's password.
    /// Keys are kept in key files (SecureStorage), one per client ID.
    /// </summary>
    internal class KeyExchange
    {
        private const string RoamingSecret = "4373";

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly object _lock = new object();
        private static string _publicKeyHash;

        private string _authPasswordHash;
        private string _authKeyHash;

        /// <summary>
        /// Whether a client without a key gets one without an operator's credentials.
        /// </summary>
        public static bool Roaming { get; set; } = true;

        /// <summary>
        /// The key agreed with the client, once the exchange has succeeded; null until then.
        /// </summary>
        public Aes Aes { get; private set; }

        /// <summary>
        /// The hash of this server's public key, made and filed on first use.
        /// </summary>
        private static string PublicKeyHash
        {
            get
            {
                lock (_lock)
                {
                    if (_publicKeyHash == null)
                    {
                        var storage = OpenStorage();
                        var fileName = new Comms.Encryption.Utils().GetFileName(Environment.MachineName);
                        _publicKeyHash = storage.RetrieveFile(fileName);
                        if (string.IsNullOrEmpty(_publicKeyHash))
                        {
                            using (var sha256 = SHA256.Create())
                            {
                                _publicKeyHash = Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(new Rsa().CreateKeys())));
                            }
                            storage.StoreFile(fileName, _publicKeyHash);
                        }
                    }
                    return _publicKeyHash;
                }
            }
        }

        /// <summary>
        /// Answers one "auth" request; the reply goes out unencrypted, as the client is not yet secure.
        /// </summary>
        public XmlMessage Answer(XmlMessage message)
        {
            string clientID = message.GetValue(MessageTags.ClientID, "");
            string pkHash = PublicKeyHash;
            var reply = new XmlMessage();
            var encPassword = message.XmlDocument().DocumentElement[MessageTags.EncPassword]?[MessageTags.XmlTags];

            if (encPassword != null)
            {
                string machineKey = HandOverKey(clientID, pkHash, encPassword);
                if (machineKey == null)
                {
                    reply.SetValue(MessageTags.Status, MessageTags.StatusFailed);
                    return reply;
                }
                string aesKey = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                OpenStorage().StoreFile(new Comms.Encryption.Utils().GetFileName(clientID), aesKey);
                Aes = new Aes();
                Aes.InitialiseAes(aesKey);
                reply.SetValue(MessageTags.AuthKeyHash, new Rsa().Encrypt(aesKey, machineKey));
            }
            else if (message.GetValue(MessageTags.AuthPasswordHash) != null && message.GetValue(MessageTags.UserID) != null)
            {
                // An operator's password, salted and hashed as stored, then hashed with pkHash.
                string stored = StoredPassword(message.GetValue(MessageTags.UserID));
                bool valid = stored != null && Net2Encryption.SHA256CreatePasswordHash(stored.Substring(stored.Length / 2), pkHash) == message.GetValue(MessageTags.AuthPasswordHash);
                reply.SetValue(MessageTags.Status, valid ? MessageTags.StatusSuccess : MessageTags.StatusFailed);
                if (valid)
                {
                    _authPasswordHash = message.GetValue(MessageTags.AuthPasswordHash);
                    _authKeyHash = Guid.NewGuid().ToString();
                    reply.SetValue(MessageTags.AuthKeyHash, _authKeyHash);
                }
            }
            else if (message.GetValue(MessageTags.AuthPasswordHash) != null)
            {
                // The client holds a key filed under pkHash: the one this server filed for it?
                string aesKey = OpenStorage().RetrieveFile(new Comms.Encryption.Utils().GetFileName(clientID));
                bool known = !string.IsNullOrEmpty(aesKey) && Net2Encryption.SHA256CreatePasswordHash(aesKey, pkHash) == message.GetValue(MessageTags.AuthPasswordHash);
                reply.SetValue(MessageTags.Status, known ? MessageTags.StatusSuccess : MessageTags.StatusFailed);
                if (known)
                {
                    Aes = new Aes();
                    Aes.InitialiseAes(aesKey);
                }
            }
            else if (message.GetValue(MessageTags.UserID) != null)
            {
                // An unknown operator gets a salt all the same.
                string stored = StoredPassword(message.GetValue(MessageTags.UserID)) ?? Net2Encryption.SHA256CreateSalt() + Net2Encryption.SHA256CreateSalt();
                reply.SetValue(MessageTags.PkHash, pkHash);
                reply.SetValue(MessageTags.Salt, stored.Substring(0, stored.Length / 2));
            }
            else
            {
                reply.SetValue(MessageTags.PkHash, pkHash);
                reply.SetValue(MessageTags.Roaming, Roaming.ToString().ToLowerInvariant());
                if (Roaming)
                {
                    _authPasswordHash = Net2Encryption.SHA256CreatePasswordHash(pkHash, RoamingSecret);
                    _authKeyHash = Guid.NewGuid().ToString();
                    reply.SetValue(MessageTags.AuthKeyHash, _authKeyHash);
                }
            }
            return reply;
        }

        /// <summary>
        /// Opens the client's data with the transfer key and checks it against this exchange;
        /// returns the client's public key, or null.
        /// </summary>
        private string HandOverKey(string clientID, string pkHash, XmlNode encPassword)
        {
            string guid = Tag(encPassword, MessageTags.Guid)?.InnerText;
            if (_authPasswordHash == null || guid == null || Tag(encPassword, MessageTags.ClientID)?.InnerText != clientID || Tag(encPassword, MessageTags.PublicKeyHash)?.InnerText != pkHash)
            {
                return null;
            }
            try
            {
                var transfer = new Aes();
                transfer.InitialiseAes(new Comms.Encryption.Utils().GenerateKey(guid, clientID + pkHash + guid + _authPasswordHash));
                var data = new XmlDocument();
                data.LoadXml(transfer.Decrypt(Tag(encPassword, MessageTags.EncData)?.InnerText));
                if (Tag(data.DocumentElement, MessageTags.Guid)?.InnerText != guid || Tag(data.DocumentElement, MessageTags.AuthKeyHash)?.InnerText != _authKeyHash)
                {
                    return null;
                }
                return Tag(data.DocumentElement, MessageTags.MachineKey)?.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Warn("Client key data could not be read", e);
                return null;
            }
        }

        private static XmlNode Tag(XmlNode tags, string name)
        {
            foreach (XmlNode tag in tags.ChildNodes)
            {
                if (tag.Attributes?["name"]?.Value == name)
                {
                    return tag;
                }
            }
            return null;
        }

        /// <summary>
        /// The operator's stored password (salt followed by hash, as ClientLogin reads it), or null.
        /// </summary>
        private static string StoredPassword(string userName)
        {
            var param = new[] { new SqlParameter("@Username", System.Data.SqlDbType.NVarChar) { Value = userName } };
            var rows = DataProvider.GetDataSet(param, "SELECT Password FROM NET2_Operator WHERE Deleted = 0 AND UPPER(UserName) = UPPER(@Username)").Tables[0].Rows;
            string stored = rows.Count == 0 ? null : rows[0]["Password"].ToString();
            return string.IsNullOrEmpty(stored) ? null : stored;
        }

        /// <summary>
        /// SecureStorage opens for the caller that answers its CID as the client does.
        /// </summary>
        private static SecureStorage OpenStorage()
        {
            var storage = new SecureStorage();
            var cid = storage.GetCID();
            var storageKey = string.Format("{0}{1}{2}{3}{4}", cid.Substring(4, 5), cid.Substring(8, 4), cid.Substring(7, 7), cid.Substring(0, 5), cid.Substring(9));
            using (var sha256 = SHA256.Create())
            {
                storage.Unlock(Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(storageKey))));
            }
            return storage;
        }
    }
}
