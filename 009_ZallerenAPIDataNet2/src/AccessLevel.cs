namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Access level identified by id with its name; AccessLevelDetail adds its areas and timezones.
    /// </summary>
    public class AccessLevel : DataItem<int?>
    {
        public override int? Id { get; set; }
        public string Name { get; set; }
    }
}
