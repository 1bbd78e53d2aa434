/*
 * Carries one custom field's string value, keyed by the field's nullable integer id.
 */
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    public class CustomFieldValue : DataItem<int?>
    {
        public override int? Id { get; set; }
        public string Value { get; set; }
    }
}
