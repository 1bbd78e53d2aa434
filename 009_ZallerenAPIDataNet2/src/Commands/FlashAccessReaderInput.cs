/*
 * Names the reader to flash by its AcuAddress and reader number.
 */
namespace Zalleren.APIData.Net2.Commands
{
    public class FlashAccessReaderInput : CommandInput
    {
        public int AcuAddress { get; set; }

        public int ReaderId { get; set; }
    }
}
