using System;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Roll call run for one area group; AreaGroup is required.
    /// </summary>
    public class RollCallReport: DataItem<Int32?>
    {
        /// <summary>
        /// Date and time report was created
        /// </summary>
        public DateTimeOffset? DateTimeCreated { get; set; }
        /// <summary>
        /// The area selected based on the defined area groups.
        /// </summary>
        [Required]
        public AreaGroup AreaGroup { get; set; }
        /// <summary>
        /// The unique identifier for the instance of the roll cal report generated.
        /// </summary>
        public override Int32? Id { get; set; }
    }
}
