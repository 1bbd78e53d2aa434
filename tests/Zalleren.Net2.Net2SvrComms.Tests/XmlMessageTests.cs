using System;
using System.Text;
using Xunit;
using Zalleren.Net2.Comms.Encryption;

namespace Zalleren.Net2.Net2SvrComms.Tests
{
    public class XmlMessageTests
    {
        [Fact]
        public void A_byte_value_set_on_a_received_message_is_kept()
        {
            var message = new XmlMessage(new XmlMessage().XmlString());

            message.SetValue("logo", new byte[] { 1, 2, 3 });

            Assert.Equal(Convert.ToBase64String(new byte[] { 1, 2, 3 }), message.GetValue("logo"));
        }

        [Fact]
        public void A_message_already_framed_can_be_encrypted()
        {
            var message = new XmlMessage();
            message.SetValue("action", "auth");
            message.GetMessage();
            var aes = new Aes();
            aes.InitialiseAes(Convert.ToBase64String(new byte[16]));

            var frame = Encoding.UTF8.GetString(message.GetMessage(aes)).Split(new[] { ',' }, 3);

            Assert.Equal("2", frame[1]);
            Assert.Equal("auth", new XmlMessage(aes.Decrypt(frame[2])).GetValue("action"));
        }
    }
}
