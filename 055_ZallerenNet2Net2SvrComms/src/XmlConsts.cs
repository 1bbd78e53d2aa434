namespace Zalleren.Net2.Net2SvrComms
{
    /// <summary>
    /// The names XmlFunctions builds its paths and typed values with.
    /// </summary>
    public static class XmlConsts
    {
        public const string Delimiter = "/";
        public const string Type = "type";
        public const string TypeBase64Binary = "base64Binary";
        public const string XsdNamespace = "http://www.w3.org/2001/XMLSchema";
    }
}
