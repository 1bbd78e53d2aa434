using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Xunit;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using Zalleren.Tests.Shared;

// DataProvider's connection string is process-wide, so test classes take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalleren.Net2.BusinessFunctionality.Tests
{
    /// <summary>
    /// A roll call raised by a notification, as the remoting engine (070) passes it on, e-mailed to
    /// the recipients configured in NetServiceSender. The SQL relay answers the ApplicationSettings
    /// query with the roll call feature switched on (one byte, 1); mail goes to a stand-in SMTP listener on 127.0.0.1 that keeps the recipients it is given.
    /// </summary>
    public sealed class RollCallEmailTests : IDisposable
    {
        private readonly SqlRelay _sql = new SqlRelay();
        private readonly TcpListener _smtp = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<string> _recipients = new List<string>();

        public RollCallEmailTests()
        {
            _sql.Answer("ApplicationSettings", SettingOn());
            _smtp.Start();
            new Thread(Smtp) { IsBackground = true }.Start();
            DataProvider.ConnectionString = _sql.ConnectionString;
            using (var key = Registry.LocalMachine.CreateSubKey(RegistryFunctions.GetRegistryKey("Comms Server")))
            {
                key.SetValue("Email", new[]
                {
                    Net2Encryption.RijndaelEncrypt("127.0.0.1"), Net2Encryption.RijndaelEncrypt(""), Net2Encryption.RijndaelEncrypt(""),
                    Net2Encryption.RijndaelEncrypt("rollcall@site.test"), "0", ((IPEndPoint)_smtp.LocalEndpoint).Port.ToString()
                }, RegistryValueKind.MultiString);
            }
        }

        public void Dispose()
        {
            _smtp.Stop();
            _sql.Dispose();
            Registry.LocalMachine.CreateSubKey(RegistryFunctions.GetRegistryKey("Comms Server")).DeleteValue("Email", false);
            Registry.LocalMachine.CreateSubKey(RegistryFunctions.GetRegistryKey("NetServiceSender")).DeleteValue("EmailBody", false);
        }

        [Fact]
        public void A_roll_call_is_mailed_to_the_configured_recipients()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(RegistryFunctions.GetRegistryKey("NetServiceSender")))
            {
                key.SetValue("EmailBody", new[] { "warden@site.test", "office@site.test" }, RegistryValueKind.MultiString);
            }

            // Event type 0: the roll call code of the notification table, whose stand-in returns its key.
            FunctionalityManager.CheckForBusinessFunctionality(new Net2Notification { EventType = 0, Addrs = 5001 });

            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < 10000)
            {
                lock (_recipients) if (_recipients.Count == 2) break;
                Thread.Sleep(50);
            }

            lock (_recipients) Assert.Equal(new[] { "warden@site.test", "office@site.test" }, _recipients);
        }

        private void Smtp()
        {
            try
            {
                while (true)
                {
                    using (var client = _smtp.AcceptTcpClient())
                    {
                        var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                        var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                        writer.WriteLine("220 stand-in");
                        string line;
                        while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase))
                        {
                            if (line.StartsWith("RCPT TO:", StringComparison.OrdinalIgnoreCase))
                                lock (_recipients) _recipients.Add(line.Substring(8).Trim(' ', '<', '>'));
                            if (line.Equals("DATA", StringComparison.OrdinalIgnoreCase))
                            {
                                writer.WriteLine("354 go on");
                                while ((line = reader.ReadLine()) != null && line != ".") { }
                            }
                            writer.WriteLine("250 ok");
                        }

                        writer.WriteLine("221 bye");
                    }
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        /// <summary>COLMETADATA (one varbinary column), ROW (0x01), DONEINPROC, RETURNSTATUS 0, DONEPROC (MS-TDS 2.2.7).</summary>
        private static byte[] SettingOn()
        {
            var w = new BinaryWriter(new MemoryStream());
            w.Write((byte)0x81); w.Write((ushort)1); w.Write(0); w.Write((ushort)1); w.Write((byte)0xA5); w.Write((ushort)8000); w.Write((byte)0);
            w.Write((byte)0xD1); w.Write((ushort)1); w.Write((byte)1);
            w.Write((byte)0xFF); w.Write((ushort)0x11); w.Write((ushort)0xC1); w.Write(1L);
            w.Write((byte)0x79); w.Write(0);
            w.Write((byte)0xFE); w.Write((ushort)0); w.Write((ushort)0); w.Write(0L);
            return ((MemoryStream)w.BaseStream).ToArray();
        }
    }
}
