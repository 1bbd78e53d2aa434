using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;
using Zalleren.Net2.Utils;
using Zalleren.Tests.Shared;

namespace Zalleren.Net2.CommsServer.Tests
{
    [Collection("server")]
    public class ActionDoorsCommandTests
    {
        /// <summary>The @SerialNumber parameter of a request as sp_executesql sends it: name, status, int of 4 bytes.</summary>
        private static byte[] SerialNumber(int address)
        {
            return new byte[] { 13 }.Concat(Encoding.Unicode.GetBytes("@SerialNumber")).Concat(new byte[] { 0, 0x26, 4, 4 }).Concat(BitConverter.GetBytes(address)).ToArray();
        }

        // ACTIONDOORBATCH queues one OPENDOOR_EX row in Net2Messages per door address of each door,
        // for that door's address. As ActionDoor's arguments are ordered, the door address goes in
        // data byte 0 and the output in the open-time digits (bytes 2 to 5); bytes 1, 6, 7 and 8
        // are the batch's output type, event type, event subtype and output state.
        [Fact]
        public void A_door_batch_queues_each_door_with_its_own_address_output_and_door_address()
        {
            const string command = "<Net2><CommsServer><FunctionCode>ACTIONDOORBATCH</FunctionCode></CommsServer>" +
                "<EventType>1</EventType><EventSubType>2</EventSubType><OutputType>3</OutputType><OutputState>4</OutputState><DoorList>" +
                "<Door><Address>1001</Address><OutputID>5</OutputID><DoorAddresses><DoorAddress>11</DoorAddress></DoorAddresses></Door>" +
                "<Door><Address>1002</Address><OutputID>6</OutputID><DoorAddresses><DoorAddress>12</DoorAddress></DoorAddresses></Door>" +
                "</DoorList></Net2>";
            string connectionString = DataProvider.ConnectionString;
            using (var recorder = new SqlRelay())
            {
                DataProvider.ConnectionString = recorder.ConnectionString;
                using (var server = new CommsServer())
                {
                    typeof(CommsServer).GetField("_commsChannels", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(server, new CommsChannels());

                    server.DoCommand(command);

                    Func<bool> bothQueued = () =>
                        recorder.Sent("INSERT INTO [Net2Messages]", SerialNumber(1001), "11030000000501020400000000000000") &&
                        recorder.Sent("INSERT INTO [Net2Messages]", SerialNumber(1002), "12030000000601020400000000000000");
                    for (int i = 0; i < 100 && !bothQueued(); i++) Thread.Sleep(100);
                    Assert.True(bothQueued());
                }

                DataProvider.ConnectionString = connectionString;
            }
        }
    }
}
