using System.Collections.Generic;

namespace Zalleren.Net2.ProductKeys
{
    internal class BlackList : List<string>
    {
        internal BlackList()
        {
            Add("DA395AC3FE0AA5DEB7C13DF5608BDB89");
        }
    }
}
