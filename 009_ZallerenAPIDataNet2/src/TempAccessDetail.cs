using System;
using System.Collections.Generic;

namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Grants a temporary access level to several users until the expiry time.
    /// </summary>
    public class TempAccessDetail
    {
        /// <summary>
        /// List of users id
        /// </summary>
        public List<int> UserIds { get; set; }

        /// <summary>
        /// Access Level
        /// </summary>
        public int AccessLevelId { get; set; }

        /// <summary>
        /// Expiry DateTime
        /// </summary>
        public DateTime ExpiryDateTime { get; set; }
    }
}
