/*
 * Feeds KeyExchange.Answer hand-built "auth" messages, each with a fresh client ID, and checks
 * that two cases get status "failed": a password hash the server never filed, and a key handover
 * naming a public key hash that the answering exchange did not issue.
 */
using System;
using Xunit;

namespace Zalleren.Net2.Net2SvrComms.Tests
{
    public class KeyExchangeTests
    {
        private static XmlMessage Auth(params string[] tagsAndValues)
        {
            var message = new XmlMessage();
            message.SetValue("action", "auth");
            message.SetValue("clientID", Guid.NewGuid().ToString());
            for (int i = 0; i < tagsAndValues.Length; i += 2)
                message.SetValue(tagsAndValues[i], tagsAndValues[i + 1]);
            return message;
        }

        [Fact]
        public void A_key_the_server_did_not_file_for_the_client_is_refused()
        {
            var exchange = new KeyExchange();

            Assert.Equal("failed", exchange.Answer(Auth("authPasswordHash", "hash")).GetValue("status"));
            Assert.Null(exchange.Aes);
        }

        [Fact]
        public void A_key_handover_outside_an_exchange_is_refused()
        {
            var exchange = new KeyExchange();
            // The pkHash comes from a first exchange, but the handover goes to a second, new
            // KeyExchange, so the hash is real but foreign to the exchange that answers it.
            var pkHash = exchange.Answer(Auth()).GetValue("pkHash");

            var reply = new KeyExchange().Answer(Auth("encPassword", "<xmlTags><tag name=\"guid\">g</tag><tag name=\"publicKeyHash\">" + pkHash + "</tag><tag name=\"encData\">x</tag></xmlTags>"));

            Assert.Equal("failed", reply.GetValue("status"));
            Assert.Null(reply.GetValue("authKeyHash"));
        }
    }
}
