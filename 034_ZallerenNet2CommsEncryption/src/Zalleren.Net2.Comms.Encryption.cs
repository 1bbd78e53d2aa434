/*
 * Declares four COM-visible interfaces that late-bound clients call through IDispatch. Every
 * parameter and return value is a string or void, so all data crosses the COM boundary as text.
 */
namespace Zalleren.Net2.Comms.Encryption {
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using DeviceId;
    using System.Security.Cryptography.X509Certificates;
    /// <summary>
    /// The fixed GUID is the interface's COM identity, so changing it breaks clients registered
    /// against the old value.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [GuidAttribute("EB8E1D3C-A6DE-4B4C-A3A1-D23CFAFCE00C")]
    public interface IAes {
        /// <summary>
        /// IDispatch callers reach members by these dispatch IDs, so each ID must stay unique
        /// within its interface and unchanged once clients exist. The same numbers may repeat
        /// across interfaces.
        /// </summary>
        [DispId(1)]
        void InitialiseAes(string key_b64);

        [DispId(2)]
        string Encrypt(string data);

        [DispId(3)]
        string Decrypt(string data);
    }
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [GuidAttribute("E5D422F9-5799-42DF-8F9C-0876B5482421")]
    public interface IRsa {
        [DispId(1)]
        string CreateKeys();

        [DispId(2)]
        string Decrypt(string data);

        [DispId(3)]
        string Encrypt(string data, string publicKey);
    }
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [GuidAttribute("9F7DB8E4-E48C-4D8E-B311-A9F1BB45408F")]
    public interface ISecureStorage {
        [DispId(1)]
        void StoreFile(string filename, string data);

        [DispId(2)]
        string RetrieveFile(string filename);

        [DispId(3)]
        string GetCID();

        [DispId(4)]
        void Unlock(string data);

        /// <summary>
        /// String and string are the same type, so this signature matches the others.
        /// </summary>
        [DispId(5)]
        void StoreRoamingFile(String filename, string data);

        [DispId(6)]
        string RetrieveRoamingFile(String filename);
    }
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [GuidAttribute("F040942E-9586-4669-A893-1DA6D7C57F84")]
    public interface IUtils {
        [DispId(1)]
        string GenerateGuid();

        [DispId(2)]
        string GetFileName(string seed);
        [DispId(3)]
        string GenerateKey(string salt, string enc_str);
    }
}
