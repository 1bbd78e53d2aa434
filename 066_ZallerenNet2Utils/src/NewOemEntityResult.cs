using System;

namespace Zalleren.Net2.Utils
{
    /// <summary>
    /// Holds return data to indicate success if creation of a new access group or door
    /// </summary>
    [Serializable]
    public class NewOemEntityResult
    {
        /// <summary>
        /// Key of the created access group or door.
        /// </summary>
        public int NewOemEntityKey { get; set; }
        public Guid NewOemMultiSiteId { get; set; }
        /// <summary>
        /// Tells whether the creation succeeded.
        /// </summary>
        public bool EntityCreationResult { get; set; }
    }
}
