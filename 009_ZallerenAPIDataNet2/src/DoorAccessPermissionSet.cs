using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Both lists are required, so send empty lists rather than null when a user has no access.
    /// </summary>
    public class DoorAccessPermissionSet
    {
        /// <summary>
        /// List of access level Ids
        /// </summary>
        [Required]
        public IList<Int32> AccessLevels { get; set; }

        /// <summary>
        /// Individual door permissions
        /// </summary>
        [Required]
        public IList<DoorAccessRight> IndividualPermissions { get; set; }
    }
}
