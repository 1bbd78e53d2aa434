using System;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using Aes = Zalleren.Net2.Comms.Encryption.Aes;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalleren.Login.Tests
{
    public class MessageTests
    {
        private static string Payload(byte[] framed, out string flag)
        {
            var m = Regex.Match(Encoding.UTF8.GetString(framed), "^<Net2 xmlns=\"urn:schemas-microsoft-com:xml-data\" length=\"(\\d+)\"(\\d) type=\"array\">(.*)</Net2>$");
            Assert.True(m.Success);
            flag = m.Groups[2].Value;
            Assert.Equal(m.Groups[3].Value.Length + 37, int.Parse(m.Groups[1].Value));
            return m.Groups[3].Value;
        }

        [Fact]
        public void BuiltMessageIsFramedAsBase64AndParsesBack()
        {
            var message = new Message();
            message.SetValue("action", "auth");
            message.SetValue("Net2/Data/FunctionCode", "12");
            Assert.Equal("12", message.FunctionCode);

            string flag;
            var xml = Encoding.UTF8.GetString(Convert.FromBase64String(Payload(message.GetMessage(), out flag)));

            Assert.Equal("0", flag);
            Assert.Contains("<action xmlns=\"\">auth</action>", xml);
            Assert.Contains("<Data xmlns=\"\"><MachineAffinity>" + Environment.MachineName + "</MachineAffinity><FunctionCode>12</FunctionCode></Data>", xml);
        }

        [Fact]
        public void EncryptedMessageDecryptsWithTheSessionKey()
        {
            var aes = new Aes();
            aes.InitialiseAes(Convert.ToBase64String(new byte[16]));
            var message = new Message();
            message.SetValue("username", "admin");

            string flag;
            var payload = Payload(message.GetMessage(aes), out flag);

            Assert.Equal("1", flag);
            Assert.True(message.IsEncrypted);
            Assert.Contains("<username xmlns=\"\">admin</username>", aes.Decrypt(payload));
        }

        [Fact]
        public void ServerReplyIsReadBelowItsRootWithDefaultsForMissingValues()
        {
            var reply = new Message("<Net2 xmlns=\"urn:schemas-microsoft-com:xml-data\"><status>success</status><UserId>7</UserId></Net2>");

            Assert.Equal("success", reply.GetValue("status"));
            Assert.Null(reply.GetValue("result"));
            Assert.Equal("none", reply.GetValue("result", "none"));
        }

        [Fact]
        public void MarkupValueBecomesChildElementsAndTextWithBrokenMarkupStaysText()
        {
            var message = new Message();
            message.SetValue("encPassword", "<xmlTags><tag name=\"guid\">g1</tag></xmlTags>");
            // An encoded challenge (SocketConnection.Authenticate's clientData) may hold a "<" after plain text.
            message.SetValue("clientData", "ab<\u0013cd");

            Assert.Equal("g1", message.XmlDocument().SelectSingleNode("//encPassword/xmlTags/tag").InnerText);
            Assert.Equal("ab<\u0013cd", message.GetValue("clientData"));
        }

        [Fact]
        public void DottedNamesAreSingleElements()
        {
            var message = new Message();
            message.SetValue("doorcommand.user", "0,0,0");

            Assert.Equal("0,0,0", message.GetValue("doorcommand.user"));
            Assert.Null(message.XmlDocument().SelectSingleNode("//doorcommand"));
        }

        [Fact]
        public void AFollowUpReplyWithoutTheMfaFieldsKeepsTheEarlierOnes()
        {
            var state = Models.LoginServerMessage.Processor(new Models.LoginServerMessage(),
                new Message("<Net2><MFA_APP_ENABLED>Y</MFA_APP_ENABLED><MFA_EMAIL_ENABLED>N</MFA_EMAIL_ENABLED><EMAIL_SET_UP>Y</EMAIL_SET_UP></Net2>"));

            state = Models.LoginServerMessage.Processor(state, new Message("<Net2><Result>3</Result></Net2>"));

            Assert.Equal(MFAType.App, state.MfaType);
            Assert.True(state.EmailSetUp);
        }

        [Fact]
        public void AFollowUpReplyWithoutTheLockedOutFieldKeepsTheLockedState()
        {
            var state = Models.LoginServerMessage.Processor(new Models.LoginServerMessage(),
                new Message("<Net2><LOCKEDOUT>Y</LOCKEDOUT><FIRST_TIME_APP_AUTH>Y</FIRST_TIME_APP_AUTH></Net2>"));

            state = Models.LoginServerMessage.Processor(state, new Message("<Net2><Result>3</Result></Net2>"));

            Assert.True(state.LockedOut);
            Assert.True(state.FirstTimeAppAuth);
        }
    }
}
