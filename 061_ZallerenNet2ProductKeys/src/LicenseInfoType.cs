using System.Runtime.InteropServices;

namespace Zalleren.Net2.ProductKeys
{
    [Guid("DB7F6E62-548F-4DA7-BD52-6D46EAC8A47A")]
    [ComVisible(true)]
    public class LicenseInfoType
    {
        public string SalesCode { get; set; }
        public int ProductCodeBytes { get; set; }
        public int SeedValue { get; set; }

        public override bool Equals(object obj)
        {
            bool equal = false;

            if (obj != null && obj.GetType() == typeof(LicenseInfoType))
            {
                LicenseInfoType temp = obj as LicenseInfoType;
                if (temp.SalesCode == this.SalesCode)
                {
                    if (temp.ProductCodeBytes == this.ProductCodeBytes)
                    {
                        if (temp.SeedValue == this.SeedValue)
                        {
                            equal = true;
                        }
                    }
                }
            }
            return equal;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
