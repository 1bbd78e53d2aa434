// Hidden-string helper of Nanos.NanoUsers.cs. The real table (an obfuscator's encoded strings) is not in the
// source: each member returns its own name as the key, and nothing is decoded.
internal static class S
{
        internal static string AbvTewBHKxvASaPgItnJyOZSXlIdSEHY() => "AbvTewBHKxvASaPgItnJyOZSXlIdSEHY";
        internal static string BEZfCMKZxfZlJgZXFWyqFYHAuklcurQY() => "BEZfCMKZxfZlJgZXFWyqFYHAuklcurQY";
        internal static string DmyGZrlQyAinocWJraZRGKBwzCpLebSM() => "DmyGZrlQyAinocWJraZRGKBwzCpLebSM";
        internal static string EzbVvAjNzxYtGcocZjYjbahSrQRJvOuS() => "EzbVvAjNzxYtGcocZjYjbahSrQRJvOuS";
        internal static string IsmVNcdRRANWNnLHXkKXWFNOKSIWNwFL() => "IsmVNcdRRANWNnLHXkKXWFNOKSIWNwFL";
        internal static string IzwEbUVJNqJFYixvyABlIoTLSIIvmDXq() => "IzwEbUVJNqJFYixvyABlIoTLSIIvmDXq";
        internal static string KCziXJZyJhvYKQRPsCQEpzXuwaIMZrMN() => "KCziXJZyJhvYKQRPsCQEpzXuwaIMZrMN";
        internal static string KKyCIiGwnViDBhWuwEnHjvSRsOlQhJXM() => "KKyCIiGwnViDBhWuwEnHjvSRsOlQhJXM";
        internal static string QZqcjmMFlyhCRwEiAlXPIqcCdTiKtYxp() => "QZqcjmMFlyhCRwEiAlXPIqcCdTiKtYxp";
        internal static string RAXqzfmEptoXUuxundpubWAggoErJuyN() => "RAXqzfmEptoXUuxundpubWAggoErJuyN";
        internal static string RbikqlaKXEyExFRbkHeVgHbSQSkrukop() => "RbikqlaKXEyExFRbkHeVgHbSQSkrukop";
        internal static string SuNIAjjtWaEkXLtBcCGOXOItXrLrzjrl() => "SuNIAjjtWaEkXLtBcCGOXOItXrLrzjrl";
        internal static string XsIBMsWGvDSNlqTTmoaobgpbXWwvbFzH() => "XsIBMsWGvDSNlqTTmoaobgpbXWwvbFzH";
        internal static string cMemtKyVckEYZojCLyigJHRaezwqiGSu() => "cMemtKyVckEYZojCLyigJHRaezwqiGSu";
        internal static string dExsudgyAtKoMkurTFsVHUBnCxiisjKL() => "dExsudgyAtKoMkurTFsVHUBnCxiisjKL";
        internal static string eBvnieStJspNwFJvQgCbmCwybihxKHBS() => "eBvnieStJspNwFJvQgCbmCwybihxKHBS";
        internal static string eYxQIfpRdrmKEDoCsAEmTwjgEMVtDDPL() => "eYxQIfpRdrmKEDoCsAEmTwjgEMVtDDPL";
        internal static string hVnUZuBAVSiOzvaGvVSnMFHOzzCbKbhb() => "hVnUZuBAVSiOzvaGvVSnMFHOzzCbKbhb";
        internal static string haBPusFNxYaYboqteeNhzfxvuBLcEyno() => "haBPusFNxYaYboqteeNhzfxvuBLcEyno";
        internal static string hwWglnaLuZCJgzdDaOiykqUFEhRVZJYX() => "hwWglnaLuZCJgzdDaOiykqUFEhRVZJYX";
        internal static string jutDxpINGYqtusGGlFqzuHJjXKrDFNdv() => "jutDxpINGYqtusGGlFqzuHJjXKrDFNdv";
        internal static string mCTwgzwpsJaBJocNCQFFUuCQhsyXPHQk() => "mCTwgzwpsJaBJocNCQFFUuCQhsyXPHQk";
        internal static string nnYHjaIvzjyLBHftfIJfbrUCZAeKLIXf() => "nnYHjaIvzjyLBHftfIJfbrUCZAeKLIXf";
        internal static string ntFSDhESDalgLLiydzqzZPJPLRzzzxwHU() => "ntFSDhESDalgLLiydzqzZPJPLRzzzxwHU";
        internal static string ojQrHRqaifmJOREtLzmTcCAVxTyqamZG() => "ojQrHRqaifmJOREtLzmTcCAVxTyqamZG";
        internal static string pIukKvVunlaBuzSuvVWANFKSehteFubo() => "pIukKvVunlaBuzSuvVWANFKSehteFubo";
        internal static string pxYqgEJmscAnjxjJdGVNUiKwKkyaEWkK() => "pxYqgEJmscAnjxjJdGVNUiKwKkyaEWkK";
        internal static string qDVwInWARBSmPySCIHknaDTKONElEayG() => "qDVwInWARBSmPySCIHknaDTKONElEayG";
        internal static string riDArBFMyRmRMvzHVJEWExrcUrgYIPxz() => "riDArBFMyRmRMvzHVJEWExrcUrgYIPxz";
        internal static string tCsaRseDlAfpoWimdZLYaEUYpArwLKpC() => "tCsaRseDlAfpoWimdZLYaEUYpArwLKpC";
        internal static string uWrzOUHKpcBWALXHQooCxtJJfZmqdMuL() => "uWrzOUHKpcBWALXHQooCxtJJfZmqdMuL";
        internal static string uwWEYxLhyCDfLTzkkdJUjMLBdvCJBpWK() => "uwWEYxLhyCDfLTzkkdJUjMLBdvCJBpWK";
        internal static string veeJgVyUPzwdNGJsBuuCUIHSaZQUMjJn() => "veeJgVyUPzwdNGJsBuuCUIHSaZQUMjJn";
        internal static string vzEbddIaZdoBPLeLXnUBEQqgfqpGgYMZ() => "vzEbddIaZdoBPLeLXnUBEQqgfqpGgYMZ";
        internal static string xQhGQSKizSacKLcoWxWITcdkSwowZMPm() => "xQhGQSKizSacKLcoWxWITcdkSwowZMPm";
        internal static string ygFYNFxgRUVaIkvlrRSLMWUAslAsHPAb() => "ygFYNFxgRUVaIkvlrRSLMWUAslAsHPAb";
}
