namespace Zalleren.Net2.Net2SvrComms
{
    /// <summary>
    /// The SQL and the image signatures ClientStartPage uses. The stored start page parts are read
    /// through Activation_GetDisclosureData, the procedure part 028 reads them with; the checksum and
    /// activation detail procedures are named here after what the callers read (their schema is not
    /// in the source).
    /// </summary>
    internal static class Constants
    {
        internal const string SQLGetBinaryImageFileExt = "EXEC Activation_GetDisclosureData ";
        internal const string SQLGetBinaryImageFileExtAndFilter = "@SiteInstallerDisplayType = {0}";

        internal const string SQLGetStartPageInformationChecksum = "EXEC Activation_GetDisclosureDataChecksum ";
        internal const string SQLGetStartPageInformationChecksumId = "@SiteInstallerDisplayType = {0}";

        internal const string SQLGetActivationDetail = "Activation_GetActivationDetails";
        internal const string SQLGetInstallerDisplayData = "Activation_GetDisclosureData";
        internal const string SQLParamUUID = "@SiteInstallerDisplayType";

        // File signatures, as ByteArrayToHexStr writes them (upper-case hex, space separated).
        internal const string signaturePNG = "89 50 4E 47 0D 0A 1A 0A";
        internal const string signaturePNGType = "png";
        internal const string signatureGIF = "47 49 46 38";
        internal const string signatureGIFType = "gif";
        internal const string signatureJPGx1 = "FF D8 FF E0";
        internal const string signatureJPGx2 = "FF D8 FF E1";
        internal const string signatureJPGx3 = "FF D8 FF DB";
        internal const string signatureJPGType = "jpeg";

        internal const string ErrUnexpectedFileExtnSignature = "Unexpected file signature: ";
    }
}
