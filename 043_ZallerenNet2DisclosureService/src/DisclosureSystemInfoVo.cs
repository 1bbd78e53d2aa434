namespace Zalleren.Net2.DisclosureService
{
    /// <summary>
    /// The Value Object for passing System info details that we are disclosing
    /// </summary>
    public class DisclosureSystemInfoVo
    {
        /// <summary>
        /// Setters are private, so the values are fixed once the constructor has run.
        /// </summary>
        public string CpuDescription { get; private set; }
        public string OsDescription { get; private set; }
        public string RamDescription { get; private set; }
        public DriveInfoDetailsVo DriveInfo { get; private set; }

        /// <summary>
        /// Constructor sets the parameters returned by this class
        /// </summary>
        /// <param name="cpuDescription"></param>
        /// <param name="osDescription"></param>
        /// <param name="ramDescription"></param>
        /// <param name="driveInfo"></param>
        public DisclosureSystemInfoVo(string cpuDescription, string osDescription, string ramDescription, DriveInfoDetailsVo driveInfo)
        {
            // Values are stored exactly as passed, with no null checks, so any description or the
            // drive details may be null and readers must allow for that.
            CpuDescription = cpuDescription;
            OsDescription = osDescription;
            RamDescription = ramDescription;
            DriveInfo = driveInfo;
        }
    }
}
