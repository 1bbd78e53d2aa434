namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Public firmware version of a controller (Major.Minor.Revision), compared with the firmware
    /// manifest's VersionInfo.
    /// </summary>
    public class PublicVersion
    {
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Revision { get; set; }
    }
}
