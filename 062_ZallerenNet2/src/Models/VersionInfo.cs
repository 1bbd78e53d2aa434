/*
 * Groups a site's current version, upgrade count and past versions under its SiteID.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.Net2.Models
{
    public partial class VersionInfo
    {
        public VersionHistory CurrentVersion { get; set; }
        public Int32 NumberOfUpgrades { get; set; }
        public IEnumerable<VersionHistory> History { get; set; }

        public String SiteID { get; set; }

        /// <summary>
        /// Starts CurrentVersion and History as empty objects so they can be read without null
        /// checks, while SiteID stays null.
        /// </summary>
        public VersionInfo() 
        {
            CurrentVersion = new VersionHistory();
            History = new List<VersionHistory>();
        }
    }
}
