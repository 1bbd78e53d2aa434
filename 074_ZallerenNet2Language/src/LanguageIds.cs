namespace Zalleren.Net2.Language
{
    /// <summary>
    /// String ids of the import/export texts. Callers pass them as numbers; the first commit does
    /// not give their numbers, so the members keep the compiler's numbering.
    /// </summary>
    public enum LanguageIds
    {
        ActivityLogBeforeImport,
        ActivityLogImportSummary,
        Exception_FileDoesNotExist,
        ImportExport_CsvImporter_FileInvalid,
        ImportExport_CsvImporter_FileLocked,
        ImportExport_CsvImporter_InvalidStructure,
    }
}
