/*
 * A timezone as a data item: its id, its name and the timeslots that make it up.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Zalleren.APIData.Net2
{
    public class TimezoneDetail : DataItem<int?>
    {
        public override int? Id { get; set; }
        public string Name { get; set; }
        public Timeslot[] Timeslots { get; set; }
    }
}
