using System.Data.SqlClient;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.ImportExportManager
{
    /// <summary>
    /// The Guid and the DispId values are the contract COM clients bind to, so changing either
    /// breaks existing callers.
    /// </summary>
    [ComVisible(true)]
    [Guid("B8857DDD-00FA-4021-9CD6-0853F4449743")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IImportManager
    {
        /// <summary>
        /// Default values are exposed to COM clients as optional parameters.
        /// </summary>
        [DispId(1)]
        bool ImportFileForValidation(string fileName, bool firstRowHasHeaders = true, string delimiter = ",", bool convertCase = false);

        /// <summary>
        /// Updates a previously imported data row with information included in the xml parameter. The xml
        /// parameter can only contain attributes that can be updated. If any attribute included in the xml
        /// is not specified <code>ImportConsts.UpdateableFields</code> then the update will be rolled back.
        /// </summary>
        /// <param name="xml">The xml delatils of the fields to update</param>
        [DispId(2)]
        void UpdateImportDataRow(string xml);

        [DispId(3)]
        void ValidateImportData();

        [DispId(4)]
        void ValidateUpdatedRow(int rowId);

        [DispId(5)]
        bool ValidateNumberOfTokens();
        [DispId(6)]
        int ImportValidUserDetailsToDatabase(int opId);
        [DispId(7)]
        void ResetImportTables();
        [DispId(8)]
        void SetDeleteExistingUsers(bool delUsers);

        [DispId(9)]
        bool DoesImportHaveInvalidData();

        /// <summary>
        /// COM has no overloading, so this overload needs its own DispId; late-bound callers tell
        /// the two apart only by that number.
        /// </summary>
        [DispId(10)]
        bool DoesImportHaveInvalidData(int rowId);

        [DispId(11)]
        void UpdateExcludedFlag(bool excluded, int rowId = 0);
        [DispId(12)]
        void SetConnectionString(string connectionString);
    }
}
