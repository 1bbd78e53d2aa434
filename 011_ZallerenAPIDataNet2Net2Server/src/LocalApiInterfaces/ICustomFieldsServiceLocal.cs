namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    /// <summary>
    /// Contract for renaming custom fields, addressed by field id.
    /// </summary>
    public interface ICustomFieldsServiceLocal
    {
        /// <summary>
        /// Returns false when the rename did not take place.
        /// </summary>
        bool SetFieldName(int fieldId, string newName);

        /// <summary>
        /// Renames the field and returns it as stored.
        /// </summary>
        System.Threading.Tasks.Task<CustomFieldName> SetCustomFieldName(int fieldId, string newName, bool showOnPhoto);
    }
}
