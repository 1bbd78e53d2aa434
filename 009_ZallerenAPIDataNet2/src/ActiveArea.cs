/*
 * Names an area by its integer id and display name.
 */
namespace Zalleren.APIData.Net2
{
    public class ActiveArea
    {
        public int AreaId { get; set; }
        public string Name { get; set; }
    }
}
