namespace Zalleren.Net2.Telemetry
{
    /// <summary>
    /// Key of a hidden constant (see VersionInfo.ProductNum). The real table is not in the source.
    /// </summary>
    public enum ProductNum
    {
        PCOREPRO_PROD_NUM
    }
}
