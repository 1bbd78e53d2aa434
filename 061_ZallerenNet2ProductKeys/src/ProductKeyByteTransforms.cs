using System.Collections.Generic;

namespace Zalleren.Net2.ProductKeys
{
    internal class ProductKeyByteTransforms : Dictionary<string, string>
    {
        internal ProductKeyByteTransforms()
        {
            Add("00", "30"); // 0
            Add("01", "31"); // 1
            Add("02", "32"); // 2
            Add("03", "33"); // 3
        }
    }
}
