namespace Zalleren.Net2.Comms.N2CE
{
    /// <summary>
    /// The caller check's constants. The calling assembly must be signed with the product's key:
    /// its full name ends in CSCommon followed by CSPubToken (the token part 025 checks for too).
    /// The logged text is not in the source: it is its own name.
    /// </summary>
    public partial class N2CEWrapper
    {
        private const string CSCommon = "PublicKeyToken=";
        private const string CSPubToken = "026b85d157741232";
        private const string Message = nameof(Message);
    }
}
