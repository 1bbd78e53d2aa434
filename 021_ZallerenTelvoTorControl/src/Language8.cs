namespace Zalleren.TelvoTor.Language
{
    /// <summary>
    /// The speed labels of PlaybackTimeControl. The resource table behind them is missing: each
    /// label is its own resource name.
    /// </summary>
    internal static class Language8
    {
        internal static string lbl1 { get { return "lbl1"; } }
        internal static string lbl2 { get { return "lbl2"; } }
        internal static string lbl4 { get { return "lbl4"; } }
        internal static string lbl8 { get { return "lbl8"; } }
        internal static string lbl16 { get { return "lbl16"; } }
        internal static string lbl32 { get { return "lbl32"; } }
    }
}
