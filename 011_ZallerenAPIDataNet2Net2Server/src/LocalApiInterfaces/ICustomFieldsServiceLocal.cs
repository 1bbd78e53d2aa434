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
    }
}
