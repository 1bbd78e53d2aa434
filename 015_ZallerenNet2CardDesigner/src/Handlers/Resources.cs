namespace Zalleren.Net2.CardDesigner.Handlers
{
    /// <summary>
    /// The strings MainHandler reads (it imports this namespace). The resource file behind them is
    /// not in the source; each string is its own name.
    /// </summary>
    internal static class Resources
    {
        internal static string DatabaseLookupFailed => nameof(DatabaseLookupFailed);

        internal static string ExecutingPrintTemplateId => nameof(ExecutingPrintTemplateId);

        internal static string ExecutingPrintUserId => nameof(ExecutingPrintUserId);

        internal static string FatalZallerenInitialisationFailed => nameof(FatalZallerenInitialisationFailed);
    }
}
