using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Zalleren.Net2.ProductKeys
{
    public enum ProductKeyStatus
    {
        SUCCESS,
        INVALID,
        BLACKLISTED
    }

    /// <summary>
    /// Checks a product key as entered (digits in hyphen-separated groups). A key outside that form
    /// is invalid and a black-listed key (its MD5 digest on the list) is refused. The table of issued
    /// licence types (LicenseInfoType: sales code, product code bytes, seed) and the key layout that
    /// decide a valid key are not in the source, so no key is valid here.
    /// </summary>
    public class ProductKey
    {
        private readonly BlackList _blackList = new BlackList();

        public ProductKeyStatus ValidateProductKey(string productKey)
        {
            string digits = (productKey ?? string.Empty).Replace("-", "");
            if (digits.Length == 0 || !digits.All(char.IsDigit))
            {
                return ProductKeyStatus.INVALID;
            }

            using (MD5 md5 = MD5.Create())
            {
                string digest = string.Concat(md5.ComputeHash(Encoding.ASCII.GetBytes(digits)).Select(b => b.ToString("X2")));
                if (_blackList.Contains(digest))
                {
                    return ProductKeyStatus.BLACKLISTED;
                }
            }

            return ProductKeyStatus.INVALID;
        }
    }
}
