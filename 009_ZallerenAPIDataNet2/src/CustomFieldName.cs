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
    }
}
