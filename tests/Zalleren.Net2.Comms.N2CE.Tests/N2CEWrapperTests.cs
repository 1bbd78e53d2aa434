using System;
using Xunit;
using Zalleren.Net2.Comms.N2CE;

// This test assembly is not signed with the product's key, so the wrapper's caller check refuses
// every call after the constructor (which makes no check and initialises the native state).
public class N2CEWrapperTests
{
    [Fact]
    public void TheConstructorInitialisesTheNativeLibraryWithoutACallerCheck()
    {
        IN2CE enc = new N2CEWrapper(1234);
        Assert.False(enc.IsKeySet);
    }

    [Fact]
    public void ACallerWithoutTheProductKeyTokenIsRefusedAndNothingChanges()
    {
        var wrapper = new N2CEWrapper(1234);
        IN2CE enc = wrapper;
        var key = new byte[16];
        var packet = new byte[] { 0x02, 0x10, 0x20 };
        var original = packet;
        uint len = 7;

        Assert.False(wrapper.Init(1234));
        Assert.False(enc.SetKey(ref key));
        Assert.False(enc.IsKeySet);
        Assert.False(enc.IsEncrypted(ref packet));
        Assert.False(enc.EncryptPacket(ref packet, ref len));
        Assert.False(enc.DecryptPacket(ref packet, ref len));
        Assert.False(wrapper.EncryptMsg(ref packet, ref len));
        Assert.False(wrapper.DecryptMessage(ref packet, ref len));

        Assert.Same(original, packet);
        Assert.Equal(new byte[] { 0x02, 0x10, 0x20 }, packet);
        Assert.Equal(7u, len);
    }
}
