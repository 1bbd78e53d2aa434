/*
 * Holds one discovered driver library: the DLL path it was loaded from and the supplier name the
 * driver reported.
 */
namespace Zalleren.Net2.OemDvrUniDriver
{
    public class OemDvrAssembly
    {
        public string DllName { get; private set; }
        public string SupplierDescription { get; private set; }

        public OemDvrAssembly(string dll, string description)
        {
            DllName = dll;
            SupplierDescription = description;         
        }
    }
}
