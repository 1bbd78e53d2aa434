/*
 * Tests four encryption classes. For Aes, it covers a round trip with a new IV per call, refusal
 * of a key of the wrong length, and failure when decrypting under another key. For Rsa, text
 * encrypted to a public key is readable only by the owner of the current key pair. SecureStorage
 * opens only when unlocked with a key derived from its own CID, in time. The Utils derivations
 * give the same output for the same input and different output for different input.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;
using Zalleren.Net2.Comms.Encryption;
using Aes = Zalleren.Net2.Comms.Encryption.Aes;

public class AesTests
{
    /// <summary>
    /// Sixteen ASCII bytes, Base64-encoded, which makes a 128-bit AES key.
    /// </summary>
    private static readonly string Key = Convert.ToBase64String(Encoding.ASCII.GetBytes("0123456789abcdef"));

    [Fact]
    public void EncryptThenDecryptGivesTheTextBack_WithAFreshIvEachTime()
    {
        var aes = new Aes();
        aes.InitialiseAes(Key);
        var first = aes.Encrypt("Net2 £ payload");
        var second = aes.Encrypt("Net2 £ payload");

        // The same plaintext gives two different ciphertexts, so each Encrypt call uses a new IV.
        // A separate instance still decrypts both, so the IV must travel inside the ciphertext.
        Assert.NotEqual(first, second);
        var other = new Aes();
        other.InitialiseAes(Key);
        Assert.Equal("Net2 £ payload", other.Decrypt(first));
        Assert.Equal("Net2 £ payload", other.Decrypt(second));
    }

    [Fact]
    public void AKeyOfAnotherLengthThanAesAllowsIsRefused()
    {
        // Ten bytes is none of the AES key sizes, which are 16, 24 and 32 bytes.
        Assert.ThrowsAny<CryptographicException>(() => new Aes().InitialiseAes(Convert.ToBase64String(new byte[10])));
    }

    [Fact]
    public void DecryptingWithAnotherKeyFails()
    {
        var aes = new Aes();
        aes.InitialiseAes(Key);
        var cipher = aes.Encrypt("secret");
        var other = new Aes();
        other.InitialiseAes(Convert.ToBase64String(new byte[16]));
        Assert.ThrowsAny<CryptographicException>(() => other.Decrypt(cipher));
    }
}

public class RsaTests
{
    [Fact]
    public void TextEncryptedToThePublicKeyIsDecryptedByTheKeyOwner()
    {
        var owner = new Rsa();
        // CreateKeys makes a key pair and returns the public half that another Rsa instance
        // encrypts to.
        var publicKey = owner.CreateKeys();
        var cipher = new Rsa().Encrypt("aes key", publicKey);
        Assert.Equal("aes key", owner.Decrypt(cipher));
    }

    [Fact]
    public void DecryptBeforeCreateKeysReturnsNull()
    {
        // No key pair exists yet, and Decrypt returns null here rather than throwing.
        Assert.Null(new Rsa().Decrypt(Convert.ToBase64String(new byte[256])));
    }

    [Fact]
    public void NewKeysCannotDecryptWhatWasSentToTheOldOnes()
    {
        var owner = new Rsa();
        var cipher = new Rsa().Encrypt("aes key", owner.CreateKeys());
        // Replaces the key pair, so the cipher made for the first public key now meets a different
        // private key.
        owner.CreateKeys();
        // PKCS#1 padding usually refuses a wrong key, but random bytes can pass its check now and then.
        string plain;
        try { plain = owner.Decrypt(cipher); } catch (CryptographicException) { plain = null; }
        Assert.NotEqual("aes key", plain);
    }
}

public class SecureStorageTests
{
    // The client's unlock (part 025's SocketConnection.SecureConnection).
    private static string UnlockKey(string cid)
    {
        // Reorders overlapping pieces of the CID. Substring(7, 7) needs at least 14 characters, so
        // a shorter CID throws here.
        var storageKey = string.Format("{0}{1}{2}{3}{4}", cid.Substring(4, 5), cid.Substring(8, 4), cid.Substring(7, 7), cid.Substring(0, 5), cid.Substring(9));
        using (var sha256 = SHA256.Create())
            return Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(storageKey)));
    }

    private static SecureStorage Unlocked()
    {
        var storage = new SecureStorage();
        // The unlock key is derived from the CID of this same instance; another instance's CID
        // does not open it.
        storage.Unlock(UnlockKey(storage.GetCID()));
        return storage;
    }

    [Fact]
    public void StoredFilesAreReadBackOnceUnlocked()
    {
        var name = "test-" + Guid.NewGuid().ToString("N");
        Unlocked().StoreFile(name, "aes-key-value");
        // Every call uses a new instance, so the stored values outlive the instance that wrote
        // them.
        Unlocked().StoreRoamingFile(name, "roaming-value");

        Assert.Equal("aes-key-value", Unlocked().RetrieveFile(name));
        Assert.Equal("roaming-value", Unlocked().RetrieveRoamingFile(name));
        // A name that was never stored reads back as an empty string, not null or an exception.
        Assert.Equal("", Unlocked().RetrieveFile("missing-" + name));
    }

    [Fact]
    public void AWrongOrLateUnlockKeepsTheStorageLocked()
    {
        var name = "test-" + Guid.NewGuid().ToString("N");
        Unlocked().StoreFile(name, "value");

        var never = new SecureStorage();
        var wrong = new SecureStorage();
        // Derived from a different instance's CID, so it is the wrong key for this one.
        wrong.Unlock(UnlockKey(new SecureStorage().GetCID()));
        var late = new SecureStorage();
        var cid = late.GetCID();
        // The test relies on 700 ms being beyond the time SecureStorage accepts an unlock after
        // GetCID.
        Thread.Sleep(700);
        late.Unlock(UnlockKey(cid));

        foreach (var storage in new[] { never, wrong, late })
        {
            Assert.Equal("", storage.RetrieveFile(name));
            // While locked, storing must not overwrite anything; the check after the loop proves
            // the first value survived.
            storage.StoreFile(name, "overwritten");
        }
        Assert.Equal("value", Unlocked().RetrieveFile(name));
    }
}

public class UtilsTests
{
    [Fact]
    public void GenerateKeyIsA128BitKeyFixedBySaltAndText()
    {
        var utils = new Utils();
        var key = utils.GenerateKey("salt", "text");
        // Sixteen bytes after Base64 decoding is 128 bits.
        Assert.Equal(16, Convert.FromBase64String(key).Length);
        Assert.Equal(key, utils.GenerateKey("salt", "text"));
        Assert.NotEqual(key, utils.GenerateKey("salt", "text2"));
    }

    [Fact]
    public void GetFileNameIsAStableGuidPerSeed()
    {
        var utils = new Utils();
        var name = utils.GetFileName("pkHash");
        Assert.True(Guid.TryParse(name, out _));
        Assert.Equal(name, utils.GetFileName("pkHash"));
        Assert.NotEqual(name, utils.GetFileName("pkHash2"));
    }
}
