/*
 * Pairs a version string with its install date as one history entry.
 */
using System;

namespace Zalleren.Net2.Models
{
    public class VersionHistory
    {
        public String Version { get; set; }
        public DateTime InstallDate { get; set; }
    }
}
