using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using Xunit;
using Comms = Zalleren.Net2.Comms;

public class UdpTests
{
    private static string ReceiveOne(UdpClient peer)
    {
        peer.Client.ReceiveTimeout = 5000;
        var from = new IPEndPoint(IPAddress.Any, 0);
        return Encoding.UTF8.GetString(peer.Receive(ref from));
    }

    [Fact]
    public void SendDeliversTheTextToAPeer()
    {
        using (var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            var port = ((IPEndPoint)peer.Client.LocalEndPoint).Port;
            var udp = new Comms.Udp();
            Assert.Equal(Encoding.UTF8.GetByteCount("héllo"), udp.Send("héllo", "127.0.0.1", port));
            Assert.Equal("héllo", ReceiveOne(peer));
        }
    }

    [Fact]
    public void SendBytesTakesOnlyOneDimensionalByteArrays()
    {
        using (var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            var port = ((IPEndPoint)peer.Client.LocalEndPoint).Port;
            var udp = new Comms.Udp();
            Assert.Equal(3, udp.SendBytes(new byte[] { 0x41, 0x42, 0x43 }, "127.0.0.1", port));
            Assert.Equal("ABC", ReceiveOne(peer));
            Assert.Equal(2, udp.SendBytes(Array.CreateInstance(typeof(byte), new[] { 2 }, new[] { 1 }), "127.0.0.1", port));

            Assert.Equal(-1, udp.SendBytes(new[] { 1, 2 }, "127.0.0.1", port));
            Assert.Equal(-1, udp.SendBytes(new byte[2, 2], "127.0.0.1", port));
            Assert.Equal(-1, udp.SendBytes(null, "127.0.0.1", port));
        }
    }

    [Fact]
    public void AFailedSendGivesMinusOne()
    {
        Assert.Equal(-1, new Comms.Udp().Send("x", "127.0.0.1", 70000));
    }

    // Open sets an IP-level socket option whose number comes from the obfuscator's constant
    // table (ResourceArrays); that table is not in the source, so Open stops there and reports false.
    [Fact]
    public void OpenStopsAtTheMissingConstantTable()
    {
        Assert.False(new Comms.Udp().Open("127.0.0.1", 0));
    }
}

public class TcpTests
{
    // Tcp's read buffer size comes from the same missing constant table, so the class cannot be
    // initialised and a Connect to a local peer is never reached. (No instance is made here: its
    // finalizer would rethrow on the finalizer thread and end the process.)
    [Fact]
    public void TcpStopsAtTheMissingConstantTable()
    {
        Assert.Throws<TypeInitializationException>(() => RuntimeHelpers.RunClassConstructor(typeof(Comms.Tcp).TypeHandle));
    }
}

public class SystemTests
{
    [Fact]
    public void ReportsThisMachineAndOnlyIPv4Addresses()
    {
        var system = new Comms.System();
        Assert.Equal(Environment.MachineName, system.Name());
        var addresses = system.Addresses();
        Assert.NotEmpty(addresses);
        Assert.All(addresses, a => Assert.Equal(AddressFamily.InterNetwork, IPAddress.Parse(a).AddressFamily));
    }
}
