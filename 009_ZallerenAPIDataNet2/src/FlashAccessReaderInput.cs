/*
 * A CommandInput that identifies a reader by its AcuAddress and ReaderId.
 */
using System.Runtime.CompilerServices;

namespace Zalleren.APIData.Net2
{
    public class FlashAccessReaderInput : CommandInput
    {
        public int AcuAddress { get; set; }

        public int ReaderId { get; set; }
    }
}
