/*
 * One access level row pairs an area id with a timezone id, held as public fields rather than
 * properties.
 */
using Newtonsoft.Json;

namespace Zalleren.APIData.Net2
{
    public class AccessLevelDetailRow
    {
        public int AreaID;
        public int TimezoneID;
    }
}
