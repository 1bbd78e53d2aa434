/*
 * Describes an access level by nullable id and name, with rows that pair areas and timezones.
 */
using Newtonsoft.Json;

namespace Zalleren.APIData.Net2
{
    public class AccessLevelDetail : DataItem<int?>
    {
        public override int? Id { get; set; }

        public string Name { get; set; }
        public AccessLevelDetailRow[] DetailRows { get; set; }
    }
}
