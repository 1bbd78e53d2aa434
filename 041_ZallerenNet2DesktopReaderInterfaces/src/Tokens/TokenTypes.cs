namespace Zalleren.Net2.DesktopReaderInterfaces.Tokens
{
    /// <summary>
    /// Type of a token read by the desktop reader. A token whose pages carry a numeric type header
    /// is cast from that number; every other token is a Zalleren token.
    /// </summary>
    public enum TokenTypes
    {
        Zalleren
    }
}
