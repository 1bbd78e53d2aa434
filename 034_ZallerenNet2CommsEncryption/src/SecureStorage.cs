using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Principal;
using DeviceId;

namespace Zalleren.Net2.Comms.Encryption
{
    [ComVisible(true)]
    [GuidAttribute("AEBDBF2C-BC83-4397-9C36-40B9408B282A")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SecureStorage: ISecureStorage
    {
        private bool _unlocked;
        // For additional security Pin the protected data to the current user.            
        private static byte[] s_additionalEntropy;
        /// <summary>
        /// Static, so both paths are resolved once per process from the resource folder name.
        /// </summary>
        private static string StoragePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Properties.Resources.StorageFolderName);
        private string _key;
        private DateTime? _timeout;
        private string _cid;
        private static string RoamingStoragePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Properties.Resources.StorageFolderName);

        public SecureStorage()
        {
            if (!Directory.Exists(StoragePath))
            {
                Directory.CreateDirectory(StoragePath);
            }

            if (!Directory.Exists(RoamingStoragePath))
            {
                Directory.CreateDirectory(RoamingStoragePath);
            }
            
            // The key depends on this machine's processor, motherboard and system drive. Replacing
            // any of them yields a different key, and files written before can no longer be read.
            GenerateKeys();
        }


        /// <summary>
        /// Store Data However It is Encrypted, and ensure that it writes all the way through to disk
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="data"></param>
        public void StoreFile(string filename, string data)
        {
            // All four storage methods do nothing while _unlocked is false. The retrieve methods
            // then return an empty string.
            if (!_unlocked)
            {
                return;
            }
            
            string path;
            try
            {
                path = System.IO.Path.Combine(StoragePath, filename);
                // Two layers are applied: AES with the hardware key, then DPAPI for the current
                // user with the hardware entropy. Reading needs the same user on the same
                // hardware. The Base64 text is stored as UTF-16 bytes, so reading must also use
                // Encoding.Unicode.
                byte[] encryptedBytes = ProtectedData.Protect(Encoding.Unicode.GetBytes(EncryptData(data)), s_additionalEntropy, DataProtectionScope.CurrentUser);
                
                System.IO.File.WriteAllBytes(path, encryptedBytes);
                // The file is restricted only after it is written. Any failure here or above is
                // swallowed, so the caller is never told a write did not happen.
                SetFilePermissions(path);
            }
            catch { }
        }

        /// <summary>
        /// Retrieve the secure content of the file decrypted
        /// </summary>
        /// <param name="filename"></param>
        public string RetrieveFile(string filename)
        {
            if (!_unlocked)
            {
                return "";
            }

            try
            {

                string path = System.IO.Path.Combine(StoragePath, filename);

                if (File.Exists(path))
                {
                    var encryptedBytes = File.ReadAllBytes(path);

                    // Decrypt the data and store in a byte array.
                    byte[] originalBytes = ProtectedData.Unprotect(encryptedBytes, s_additionalEntropy, DataProtectionScope.CurrentUser);

                    return DecryptData(Encoding.Unicode.GetString(originalBytes));
                }

            }
            catch { }

            // A missing file, a DPAPI failure and a corrupt ciphertext all end here. The caller
            // cannot tell them apart from an empty stored value.
            return "";

        }

        /// <summary>
        /// Store Data However It is Encrypted, and ensure that it writes all the way through to disk
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="data"></param>
        public void StoreRoamingFile(string filename, string data)
        {
            if (!_unlocked)
            {
                return;
            }

            try
            {
                string path = System.IO.Path.Combine(RoamingStoragePath, filename);
                byte[] encryptedBytes = ProtectedData.Protect(Encoding.Unicode.GetBytes(EncryptData(data)), s_additionalEntropy, DataProtectionScope.CurrentUser);

                // Roaming files get no permission change and keep the folder's inherited ACL.
                File.WriteAllBytes(path, encryptedBytes);

            }
            catch { }
        }

        /// <summary>
        /// Retrieve the secure content of the file decrypted
        /// </summary>
        /// <param name="filename"></param>
        public string RetrieveRoamingFile(string filename)
        {
            if (!_unlocked)
            {
                return "";
            }

            try
            {
                string path = System.IO.Path.Combine(RoamingStoragePath, filename);

                if (File.Exists(path))
                {
                    var encryptedBytes = File.ReadAllBytes(path);

                    // Decrypt the data and store in a byte array.
                    byte[] originalBytes = ProtectedData.Unprotect(encryptedBytes, s_additionalEntropy, DataProtectionScope.CurrentUser);

                    // Decoding must mirror StoreRoamingFile: UTF-16 bytes holding the Base64 AES
                    // output.
                    return DecryptData(Encoding.Unicode.GetString(originalBytes));
                }

            }
            catch { }

            return "";

        }

        // Create a Key Specific to this Machine.
        private void GenerateKeys()
        {
            string deviceId = new DeviceIdBuilder().OnWindows(windows =>windows.AddProcessorId().AddMotherboardSerialNumber().AddSystemDriveSerialNumber()).ToString();
            // This gives a 32-byte hash. Its first 16 bytes become the AES-128 key, and its SHA512
            // gives 64 bytes of DPAPI entropy.
            byte[] originalBytes = SHA256.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(deviceId));

            s_additionalEntropy = SHA512.Create().ComputeHash(originalBytes);

            _key = Convert.ToBase64String(originalBytes.Take(16).ToArray());
        }


        // Use This Key to encrypt other local files.
        private string EncryptData(string data)
        {
            var aesObj = new Aes();
            aesObj.InitialiseAes(_key);

            return aesObj.Encrypt(data);
        }

        private string DecryptData(string data)
        {
            var aesObj = new Aes();
            aesObj.InitialiseAes(_key);

            return aesObj.Decrypt(data);
        }

        public string GetCID()
        {
            byte[] buffer = null;
            _timeout = DateTime.Now.AddMilliseconds(500);

            using (var rng = new RNGCryptoServiceProvider())
            {
                buffer = new byte[16];
                rng.GetBytes(buffer);
            }
            // 16 random bytes give a 24-character Base64 string ending in "==". A new value is
            // made on every call.
            _cid = Convert.ToBase64String(buffer);

            return _cid;
        }

        /// <summary>
        /// Opens the four storage methods. data must be the Base64 SHA256 of the CID from GetCID,
        /// its pieces reordered as the caller does, and arrive within the 500 ms GetCID allows.
        /// </summary>
        public void Unlock(string data)
        {
            _unlocked = false;
            if (_cid == null || _timeout == null || DateTime.Now > _timeout)
            {
                return;
            }

            var storageKey = string.Format("{0}{1}{2}{3}{4}", _cid.Substring(4, 5), _cid.Substring(8, 4), _cid.Substring(7, 7), _cid.Substring(0, 5), _cid.Substring(9));
            using (var sha256 = SHA256.Create())
            {
                _unlocked = Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(storageKey))) == data;
            }
        }
        // Restrict file access to current user + system
        private void SetFilePermissions(string filePath)
        {
            try
            {
                FileInfo file = new FileInfo(filePath);
                // Throws if the file is missing. The catch below turns that into no change.
                FileSecurity fileSecurity = file.GetAccessControl();

                // disable inheritance, do not preserve inherited rules, as these might contain people we don't want
                fileSecurity.SetAccessRuleProtection(true, false);

                // user account fully in control
                var userSid = WindowsIdentity.GetCurrent().User;
                var userAccountRule = new FileSystemAccessRule(
                    userSid,
                    FileSystemRights.Read | FileSystemRights.Write | FileSystemRights.Delete | FileSystemRights.ChangePermissions | FileSystemRights.Synchronize,
                    AccessControlType.Allow);
                // The user gets read, write, delete and permission change, but not execute or
                // ownership.
                fileSecurity.AddAccessRule(userAccountRule);

                // system account fully in control
                var systemAccount = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
                var systemAccountRule = new FileSystemAccessRule(
                    systemAccount,
                    FileSystemRights.ReadAndExecute | FileSystemRights.Write | FileSystemRights.Synchronize,
                    AccessControlType.Allow);
                fileSecurity.AddAccessRule(systemAccountRule);

                // administrators can read
                // they'll need access if troubleshooting an issue
                var administratorsGroup = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
                var administratorsGroupRule = new FileSystemAccessRule(
                    administratorsGroup,
                    FileSystemRights.Read | FileSystemRights.Synchronize,
                    AccessControlType.Allow);
                fileSecurity.AddAccessRule(administratorsGroupRule);

                // apply the new permissions (this does not set the owner)
                file.SetAccessControl(fileSecurity);
            }
            catch
            {
                // no-op, the file doesn't exist but the client does that's okay
            }
        }
    }
}
