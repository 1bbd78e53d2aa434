/*
 * Represents one event subtype record: a nullable integer Id overriding the DataItem key, plus a
 * Name.
 */
using Zalleren.APIData;
using System.Runtime.CompilerServices;

namespace Zalleren.APIData.Net2
{
    public class EventSubTypes : DataItem<int?>
    {
        public override int? Id { get; set; }

        public string Name { get; set; }
    }
}
