using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using Xunit;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using Zalleren.Tests.Shared;

namespace Zalleren.Net2.CommsServer.Tests
{
    [Collection("server")]
    public class PendingMessagesTests
    {
        /// <summary>A channel whose pending message list is kept, so the message pump's reload can be read.</summary>
        private sealed class QueueChannel : RealProxy
        {
            public readonly Net2Messages Pending = new Net2Messages();

            public QueueChannel() : base(typeof(ICommsChannel))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
                object result = returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
                if (call.MethodName == "get_PendingMessages") result = Pending;
                if (call.MethodName == "get_ID") result = 1u;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        // One PendingMessages row as the pump reads it by ordinal: ID, ACU address, two int
        // columns it skips, sub-address (smallint), Data (nvarchar, each byte as four characters:
        // high nibble + 0x20, two fillers, low nibble + 0x20) and FunctionCode (smallint).
        // "/  /" is 0xFF and "!  %" is 0x15.
        private static byte[] PendingMessageRow(string data)
        {
            var w = new BinaryWriter(new MemoryStream());
            string[] columns = { "ID", "Address", "C2", "C3", "SubAddress", "Data", "FunctionCode" };
            byte[] types = { 0x38, 0x38, 0x38, 0x38, 0x34, 0xE7, 0x34 };
            w.Write((byte)0x81); w.Write((ushort)columns.Length);
            for (int i = 0; i < columns.Length; i++)
            {
                w.Write(0); w.Write((ushort)(types[i] == 0xE7 ? 1 : 0)); w.Write(types[i]);
                if (types[i] == 0xE7) { w.Write((ushort)8000); w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); }
                w.Write((byte)columns[i].Length); w.Write(Encoding.Unicode.GetBytes(columns[i]));
            }
            byte[] text = Encoding.Unicode.GetBytes(data);
            w.Write((byte)0xD1);
            w.Write(9); w.Write(100); w.Write(0); w.Write(0); w.Write((short)0);
            w.Write((ushort)text.Length); w.Write(text);
            w.Write((short)FunctionCodes.RemotePasswordChallenge);
            w.Write((byte)0xFD); w.Write((ushort)0x10); w.Write((ushort)0xC1); w.Write(1L);
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        [Fact]
        public void The_message_pump_loads_a_pending_message_with_its_data_bytes()
        {
            string connectionString = DataProvider.ConnectionString;
            using (var sql = new SqlRelay())
            using (var channels = new CommsChannels())
            using (var pass = new ManualResetEventSlim())
            {
                sql.Answer("SELECT * FROM PendingMessages", PendingMessageRow("/  /!  %"));
                DataProvider.ConnectionString = sql.ConnectionString;
                try
                {
                    var channel = new QueueChannel();
                    channels.Add(1u, (ICommsChannel)channel.GetTransparentProxy());
                    channels.OutstandingMsgsEvent += (sender, e) => pass.Set();

                    channels.StartMessagePump();
                    Assert.True(pass.Wait(10000));
                    channels.StopMessagePump();

                    Net2Message message = channel.Pending.Single();
                    Assert.Equal(100u, message.Address);
                    Assert.Equal(new byte[] { 0xFF, 0x15 }, message.Data);
                }
                finally
                {
                    DataProvider.ConnectionString = connectionString;
                }
            }
        }
    }
}
