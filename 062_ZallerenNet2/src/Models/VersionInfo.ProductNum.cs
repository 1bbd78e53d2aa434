namespace Zalleren.Net2.Models
{
    /// <summary>
    /// Hidden-constant lookup: the real table is not in the source, so each call returns its key.
    /// </summary>
    public partial class VersionInfo
    {
        public static int ProductNum(int key)
        {
            return key;
        }
    }
}
