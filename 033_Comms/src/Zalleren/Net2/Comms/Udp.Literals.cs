namespace Zalleren.Net2.Comms
{
    public partial class Udp
    {
        // Hidden-string helper of the obfuscator: the real literals are not in the source.
        // Each call returns its key (the encrypted text it was given); nothing is decoded.
        private static string literal_ShIjkAYbwLKjHKlz(string key)
        {
            return key;
        }
    }
}
