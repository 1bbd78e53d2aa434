/*
 * Exposes licence and region queries to COM clients through a dual interface, so callers can bind
 * early through the vtable or late through IDispatch using the fixed dispatch IDs.
 */
using System.Runtime.InteropServices;

namespace Zalleren.Legacy
{
    /// <summary>
    /// Licencing interface.
    /// </summary>
    [Guid("DA31BBAB-7916-419A-A945-8D67CE8F84DC"),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    System.ComponentModel.Description("Licencing interface"),
    ComVisible(true)]
    public interface ILicencing
    {
        [DispId(1)]
        Licencing.ProductType GetProductType();
        /// <summary>
        /// Marshalled as VARIANT_BOOL, so true reaches COM callers as -1 and false as 0, the form
        /// scripting clients expect.
        /// </summary>
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool IsApplicationLicenced(string ApplicationName);
        [DispId(3)]
        string GetProductKey();
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool IsExemptRegion();
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool IsUpgraded();
        [DispId(6)]
        string GetLegacyCdKey();
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool IsUsRegion();
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool IsUkRegion();

    }
}
