namespace Zalleren.Net2.DisclosureService
{
    public class DriveInfoDetailsVo
    {
        /// <summary>
        /// Property for drive letter holder
        /// </summary>
        public string DriveLetter { get; private set; }
        /// <summary>
        /// Property for Capacity Bytes
        /// </summary>
        public long CapacityBytes { get; private set; }
        /// <summary>
        /// Property for Space Remaining Bytes
        /// </summary>
        public long SpaceRemainingBytes { get; private set; }
        /// <summary>
        /// Constructor for the DriveInfoDetails value object
        /// </summary>
        /// <param name="driveLetter"></param>
        /// <param name="capacityBytes"></param>
        /// <param name="spaceRemainingBytes"></param>
        public DriveInfoDetailsVo(string driveLetter, long capacityBytes, long spaceRemainingBytes)
        {
            // Keeps only the first character, upper-cased with the current culture, so "c:\"
            // becomes "C". A null argument throws NullReferenceException and an empty string
            // throws ArgumentOutOfRangeException.
            DriveLetter = driveLetter.Substring(0, 1).ToUpper();
            // Sizes are stored unchecked, and nothing ensures the remaining space is within
            // capacity.
            CapacityBytes = capacityBytes;
            SpaceRemainingBytes = spaceRemainingBytes;
        }
    }
}
