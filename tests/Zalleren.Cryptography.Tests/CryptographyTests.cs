/*
 * Round-trips bytes through the AES and RSA wrappers. AES works once the receiver copies the
 * sender's Key and IV, and RSA works once a peer holds the owner's exported public key.
 */
using System.Text;
using Xunit;

namespace Zalleren.Cryptography.Tests
{
    public class CryptographyTests
    {
        [Fact]
        public void AesRoundTripWithSharedKeyAndIv()
        {
            var sender = new AES();
            var receiver = new AES { Key = sender.Key, IV = sender.IV };
            byte[] clear = Encoding.ASCII.GetBytes("door 12 open");

            Assert.Equal(clear, receiver.Decrypt(sender.Encrypt(clear)));
        }

        [Fact]
        public void RsaRoundTripThroughExportedPublicKey()
        {
            var owner = new RSA(0);
            var peer = new RSA(0) { PublicKey = owner.PublicKey };
            byte[] clear = Encoding.ASCII.GetBytes("session key");

            // The peer encrypts with the owner's public key, and the owner decrypts with its own
            // key pair.
            Assert.Equal(clear, owner.Decrypt(peer.Encrypt(clear)));
        }
    }
}
