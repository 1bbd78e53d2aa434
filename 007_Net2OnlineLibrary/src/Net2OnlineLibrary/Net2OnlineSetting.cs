/*
 * A named setting value; the queue handler finds entries by matching Name.
 */
namespace Net2OnlineLibrary
{
    public class Net2OnlineSetting
    {
        public string Value { get; set; }
        public string Name { get; set; }
    }
}
