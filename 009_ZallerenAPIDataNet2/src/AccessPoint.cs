/*
 * An EntityBase that also records the id of its peripheral.
 */
namespace Zalleren.APIData.Net2
{
    public class AccessPoint : EntityBase
    {
        public int PeripheralId { get; set; }
    }
}
