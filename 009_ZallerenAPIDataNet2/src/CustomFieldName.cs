using System;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Definition of a custom user field; Name is required and MaxLength is optional.
    /// </summary>
    public class CustomFieldName : DataItem<int?>
    {
        public override int? Id { get; set; }
        [Required]
        public string Name { get; set; }
        public CustomFieldType Type { get; set; }
        public int? MaxLength { get; set; }
        /// <summary>
        /// Whether the field is shown with the user's photo (set through the Local API's custom field names).
        /// </summary>
        public bool ShowOnPhoto { get; set; }
    }
}
