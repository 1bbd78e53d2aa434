using DVR.OnSSISDk;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.SDK.Config;
using Xunit;
using Zalleren.DVR;

namespace Zalleren.Tests
{
    public class DVRDiscoveryTests
    {
        static DVRDiscoveryTests()
        {
            // The Milestone stand-in's camera tree: two groups, one camera disabled.
            var lobby = new CameraGroup();
            lobby.CameraFolder.Cameras.Add(new Camera("8a1c5e2e-0000-0000-0000-000000000001", "Lobby", true));
            lobby.CameraFolder.Cameras.Add(new Camera("8a1c5e2e-0000-0000-0000-000000000002", "Lobby spare", false));
            var yard = new CameraGroup();
            yard.CameraFolder.Cameras.Add(new Camera("8a1c5e2e-0000-0000-0000-000000000003", "Yard", true));
            ManagementServer.StandInCameraGroups.Add(lobby);
            ManagementServer.StandInCameraGroups.Add(yard);
        }

        private static DVRDiscovery Discovery(CameraServerType type, string host, int authenticationType)
        {
            var discovery = new DVRDiscovery
            {
                dvrTypeInt = (int)type,
                host = host,
                username = "operator",
                password = "secret",
                authenticationType = authenticationType
            };
            discovery.InitialiseDLL();
            return discovery;
        }

        [Theory]
        [InlineData(CameraServerType.MilestoneXProtect, "127.0.0.1", AuthenticationType.Basic)]
        [InlineData(CameraServerType.OnSSI, "localhost", AuthenticationType.Windows)]
        public void Connect_ListsTheEnabledCamerasOfTheRecorder(CameraServerType type, string host, AuthenticationType authentication)
        {
            var discovery = Discovery(type, host, (int)authentication);

            Assert.True(discovery.Connect());

            Assert.Equal(2, discovery.CameraCount);
            Assert.Equal("8a1c5e2e-0000-0000-0000-000000000001", discovery.Cameras[0].Number);
            Assert.Equal("Lobby", discovery.Cameras[0].Name);
            Assert.Equal("Yard", discovery.Cameras[1].Name);
        }

        [Fact]
        public void Connect_WithAnAuthenticationTypeThatAddsNoServer_ListsNoCameras()
        {
            // NonWindows adds no server in discovery, so the login finds none and the error is
            // only logged.
            var discovery = Discovery(CameraServerType.MilestoneXProtect, "127.0.0.2", (int)AuthenticationType.NonWindows);

            Assert.True(discovery.Connect());
            Assert.Equal(0, discovery.CameraCount);
        }

        [Fact]
        public void Connect_ToAnExacqServer_NamesUnnamedCamerasByTheirIds()
        {
            // The evAPI stand-in reports cameras 1 and 2 without names.
            var discovery = new DVRDiscovery { dvrTypeInt = (int)CameraServerType.ExacqCameraServer, host = "127.0.0.1", port = 22609 };

            Assert.True(discovery.Connect());

            Assert.Equal(new[] { "1", "2" }, new[] { discovery.Cameras[0].Name, discovery.Cameras[1].Name });
        }

        [Fact]
        public void Connect_ToAnExacqServerOnAPortAboveShortRange_ListsItsCameras()
        {
            var discovery = new DVRDiscovery { dvrTypeInt = (int)CameraServerType.ExacqCameraServer, host = "127.0.0.1", port = 40000 };

            Assert.True(discovery.Connect());
            Assert.Equal(2, discovery.CameraCount);
        }

        [Fact]
        public void Connect_WithAnUnknownRecorderKind_ListsNoCameras()
        {
            var discovery = new DVRDiscovery { dvrTypeInt = 99, host = "127.0.0.1" };

            Assert.True(discovery.Connect());
            Assert.Equal(0, discovery.CameraCount);
        }
    }
}
