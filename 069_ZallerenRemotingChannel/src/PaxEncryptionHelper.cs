/*
 * Encrypts and decrypts remoting message streams with AES keys kept per session in shared static
 * state. Streams over 2048 bytes go through temporary files: they are base64-encoded into one
 * file, then encrypted file to file. Smaller streams are turned into base64 ASCII bytes in memory
 * and encrypted in one call. Decryption runs the same steps in reverse. Each encrypt or decrypt
 * step here first calls PresetLocalKey under _keyAccessLock, so a key for the session id must
 * already be in m_ClientSessionsInfo (client) or m_SessionList (server).
 */
using Zalleren.Cryptography;
using Zalleren.Remoting.RemotingLayerInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Zalleren.Remoting.Channel
{
    public static class PaxEncryptionHelper
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Guards m_aes, which PresetLocalKey overwrites on every call, so that one thread's key
        /// cannot be swapped out while another thread is still using it.
        /// </summary>
        private static readonly object _keyAccessLock;

        /// <summary>
        /// Holds whichever session key was set most recently, so code here reads it only right
        /// after PresetLocalKey and inside the lock.
        /// </summary>
        public static AES m_aes;
        public static RSA m_rsa;

        public static Guid m_SessionId;
        public static string m_serverEndpoint; //for client purposes

        public static bool m_ShouldRequestNewSession;

        public static bool m_StartedByServer;
        public static bool m_StartedByClient;

        /// <summary>
        /// Server side: the AES instance for each session id, which PresetLocalKey uses as is when
        /// isOnClient is false.
        /// </summary>
        public static Dictionary<Guid, AES> m_SessionList;
        public static Dictionary<Guid, DateTime> m_LastUsed;
        /// <summary>
        /// Client side: the stored key and IV for each session id, from which PresetLocalKey builds
        /// a new AES instance.
        /// </summary>
        public static Dictionary<Guid, PaxClientEncryptionInfo> m_ClientSessionsInfo;

        public static Stream EncryptStream(Stream inStream, bool isOnClient, Guid localId)
        {
            // A stream of exactly 2048 bytes takes the in-memory path. Note that the two helpers
            // take localId and isOnClient in different orders.
            return inStream.Length > 2048 ? EncryptLargeStream(inStream, isOnClient, localId) : EncryptSmallStream(inStream, localId, isOnClient);
        }

        public static Stream DecryptStream(Stream inStream, bool isOnClient, Guid localId)
        {
            return inStream.Length > 2048 ? DecryptLargeStream(inStream, isOnClient, localId) : DecryptSmallStream(inStream, localId, isOnClient);
        }

        /// <summary>
        /// Must be called while holding _keyAccessLock. An id that is not in the dictionary for its
        /// side makes the indexer throw KeyNotFoundException before m_aes is replaced.
        /// </summary>
        private static void PresetLocalKey(Guid localId, bool isOnClient)
        {
            if (isOnClient)
            {
                var info = m_ClientSessionsInfo[localId];

                m_aes = new AES();
                m_aes.Key = info.SessionAesKey;
                m_aes.IV = info.SessionIv;
            }
            else
            {
                m_aes = m_SessionList[localId];
            }
        }

        /// <summary>
        /// Starts with a fresh random session id and sets m_ShouldRequestNewSession to true. All
        /// three session dictionaries start empty, so keys must be added before any stream is
        /// processed.
        /// </summary>
        static PaxEncryptionHelper()
        {
            m_SessionId = Guid.NewGuid();

            m_rsa = new RSA(0);
            m_aes = new AES();

            m_ShouldRequestNewSession = true;

            m_SessionList = new Dictionary<Guid, AES>();
            m_LastUsed = new Dictionary<Guid, DateTime>();
            m_ClientSessionsInfo = new Dictionary<Guid, PaxClientEncryptionInfo>();

            _keyAccessLock = new object();
        }

        private static Stream EncryptSmallStream(Stream inStream, Guid localId, bool isOnClient)
        {
            byte[] normalData = new byte[inStream.Length];
            inStream.Position = 0;
            inStream.Read(normalData, 0, normalData.Length);

            //Convert to a base 64 string and then to ASCII Byte[]
            byte[] base64Data = System.Text.Encoding.ASCII.GetBytes(Convert.ToBase64String(normalData));

            object keyLock = _keyAccessLock;
            bool gotLock = false;
            try
            {
                Monitor.Enter(keyLock, ref gotLock);

                // Key selection and encryption share one lock scope, so m_aes cannot change
                // between the two steps.
                PresetLocalKey(localId, isOnClient);
                byte[] encryptedData = m_aes.Encrypt(base64Data);

                MemoryStream encryptedMemStream = new MemoryStream();
                encryptedMemStream.Write(encryptedData, 0, encryptedData.Length);

                // Rewinds the stream so the caller reads the ciphertext from the start.
                encryptedMemStream.Position = 0;
                return encryptedMemStream;
            }
            finally
            {
                if (gotLock) Monitor.Exit(keyLock);
            }
        }

        /// <summary>
        /// Uses two temp files: one holds the base64 plaintext and the other is the target for the
        /// ciphertext. The second is only needed for its path, because EncryptFile works on file
        /// paths.
        /// </summary>
        private static Stream EncryptLargeStream(Stream inStream, bool isOnClient, Guid localId)
        {
            FileStream tempFile = PaxMessage.CreateNewStream(inStream.Length, isOnClient) as FileStream;
            long renameLength = inStream.Length;
            if (tempFile == null)
            {
                _logger.Error("The requested stream could not be opened or is of the wrong type for using as a Sink");
                throw new InvalidOperationException("The requested stream could not be opened or is of the wrong type for using as a Sink");
            }
            string localTempPath = tempFile.Name;

            // Encodes in 2048-byte chunks, so a large payload is never held in memory all at once.
            Base64Encoding.EncodeStream(inStream, tempFile, 2048);

            FileStream encTempFile = PaxMessage.CreateNewStream(renameLength, isOnClient) as FileStream;
            if (encTempFile == null)
            {
                _logger.Error("The requested stream could not be opened or is of the wrong type for using as a Sink");
                throw new InvalidOperationException("The requested stream could not be opened or is of the wrong type for using as a Sink");
            }
            string encTempFilePath = encTempFile.Name;
            encTempFile.Close();

            object keyLock = _keyAccessLock;
            bool gotLock = false;
            try
            {
                Monitor.Enter(keyLock, ref gotLock);

                PresetLocalKey(localId, isOnClient);
                m_aes.EncryptFile(localTempPath, encTempFilePath);
            }
            finally
            {
                if (gotLock) Monitor.Exit(keyLock);
            }

            // Drops the base64 intermediate file and hands back a read-only stream over the
            // encrypted file.
            PaxMessage.DisposeSinkStream(tempFile);
            return new FileStream(encTempFilePath, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Reverses EncryptSmallStream. The plaintext after AES decryption is base64 ASCII text,
        /// which is then decoded back into the original bytes.
        /// </summary>
        private static Stream DecryptSmallStream(Stream inStream, Guid localId, bool isOnClient)
        {
            byte[] encryptedBase64Data = new byte[inStream.Length];
            inStream.Position = 0;
            inStream.Read(encryptedBase64Data, 0, encryptedBase64Data.Length);

            object keyLock = _keyAccessLock;
            bool gotLock = false;
            try
            {
                Monitor.Enter(keyLock, ref gotLock);

                PresetLocalKey(localId, isOnClient);
                byte[] decryptedData = m_aes.Decrypt(encryptedBase64Data);

                byte[] properDecryptedData = Convert.FromBase64String(System.Text.Encoding.ASCII.GetString(decryptedData));

                MemoryStream decryptedMemStream = new MemoryStream();
                decryptedMemStream.Write(properDecryptedData, 0, properDecryptedData.Length);

                decryptedMemStream.Position = 0;
                return decryptedMemStream;
            }
            finally
            {
                if (gotLock) Monitor.Exit(keyLock);
            }
        }

        /// <summary>
        /// inStream must be a FileStream, because the ciphertext is decrypted by path. It is closed
        /// so that DecryptFile can open the file, and the file is deleted once decryption is done.
        /// </summary>
        private static Stream DecryptLargeStream(Stream inStream, bool isOnClient, Guid localId)
        {
            FileStream toDecrypt = PaxMessage.GetTempFileStream(isOnClient) as FileStream;
            if (toDecrypt == null)
            {
                _logger.Error("The requested stream could not be opened or is of the wrong type for using as a Sink");
                throw new InvalidOperationException("The requested stream could not be opened or is of the wrong type for using as a Sink");
            }
            string encryptedPath = toDecrypt.Name;
            // Only the path of this temp file is kept. DecryptFile writes the base64 plaintext to
            // it.
            toDecrypt.Close();

            FileStream encryptedTemp = inStream as FileStream;
            if (encryptedTemp == null)
            {
                _logger.Error("The stream specified is of the wrong type. It MUST be a PaxMemoryStream if it was not already converted to Read-Only.");
                throw new InvalidOperationException("The stream specified is of the wrong type. It MUST be a PaxMemoryStream if it was not already converted to Read-Only.");
            }
            string localTempPath = encryptedTemp.Name;
            encryptedTemp.Close();

            object keyLock = _keyAccessLock;
            bool gotLock = false;
            try
            {
                Monitor.Enter(keyLock, ref gotLock);

                PresetLocalKey(localId, isOnClient);
                m_aes.DecryptFile(localTempPath, encryptedPath);
            }
            finally
            {
                if (gotLock) Monitor.Exit(keyLock);
            }

            File.Delete(localTempPath);

            FileStream decTempFile = PaxMessage.GetTempFileStream(isOnClient) as FileStream;
            if (decTempFile == null)
            {
                _logger.Error("The requested stream could not be opened or is of the wrong type for using as a Sink");
                throw new InvalidOperationException("The requested stream could not be opened or is of the wrong type for using as a Sink");
            }

            // The decrypted file's stream was closed earlier, so it goes through
            // PaxMessage.ConvertToReadOnly before being used as the decode source.
            toDecrypt = PaxMessage.ConvertToReadOnly(toDecrypt);
            string decPath = decTempFile.Name;

            // Base64-decodes in 2048-byte chunks into the last temp file. That file is then
            // reopened by path for reading and returned to the caller.
            Base64Encoding.DecodeStream(toDecrypt, decTempFile, 2048);

            PaxMessage.DisposeSinkStream(toDecrypt);
            return new FileStream(decPath, FileMode.Open, FileAccess.Read);
        }
    }
}
