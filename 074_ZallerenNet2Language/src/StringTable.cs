using System.Collections.Generic;

namespace Zalleren.Net2.Language
{
    /// <summary>
    /// The string table read by <see cref="Lang"/>, keyed by string id (as decimal text) or by
    /// key. It holds only the text the project's own code gives for an id or key (the default a
    /// caller shows when the table has none, noted at each entry); every other id or key comes
    /// back as text. Where a caller parses the text (link markers), the entry is the key itself in
    /// the form that caller parses.
    /// </summary>
    internal static class StringTable
    {
        internal static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "225", "NOT.AUTHORISED" },                                        // AuthoriseACUDealer (036)
            { "1007", "Stopping NETSVC to provide mdf-file unlocked" },         // SavingFilesPage (006)
            { "1008", "Stopping MSSQL$NET2 to provide mdf-file unlocked" },     // SavingFilesPage (006)
            { "1017", "Saving {0}" },                                           // SavingFilesPage (006)
            { "1018", "Check {0}: {1}/{2}" },                                   // SavingFilesPage (006)
            { "1019", "Finishing zip file" },                                   // SavingFilesPage (006)
            { "1128", "ARM/DISARM PARTITION: {0}" },                            // Net2EventDAO (036)
            { "1305", "Creating {0}" },                                         // SavingFilesPage (006)
            { nameof(ID_NAME.eTimedOpeningRelay2Name), "Button" },              // ACUDAO (036)
            { "L_OFFLINE_ACTIVATION_INSTRUCTIONS_STEP_1", "[*L_OFFLINE_ACTIVATION_INSTRUCTIONS_STEP_1*]" },   // OfflineActivationPanel (028)
            { "L_OFFLINE_ACTIVATION_INSTRUCTIONS_STEP_2", "[*L_OFFLINE_ACTIVATION_INSTRUCTIONS_STEP_2*]" },   // OfflineActivationPanel (028)
            { "L_OFFLINE_ACTIVATION_INSTRUCTIONS_STEP_3", "[*L_OFFLINE_ACTIVATION_INSTRUCTIONS_STEP_3*]" },   // OfflineActivationPanel (028)
        };
    }
}
