/*
 * Reads and rewrites nginx SSL include files in one configured folder. The two readers each take a
 * file name from a fixed line of ssl-cert.conf or ssl-key.conf, and UpdateConfigFile overwrites
 * ssl-cert.conf.
 */
using System;
using System.IO;
using System.Linq;

namespace Zalleren.Net2.LocalAPI.ConfigurationUtility
{
    public class NginxConfigManager : INginxConfigManager
    {
        private readonly string certificateConfigLocation;

        public NginxConfigManager(string certifcateConfiLocation)
        {
            this.certificateConfigLocation = certifcateConfiLocation;
        }

        public string ReadCurrentCertificate()
        {
            string CertificateName = string.Empty;
            try
            {
                // Get certificate info
                string[] allines = File.ReadAllLines(certificateConfigLocation + @"\ssl-cert.conf");
                // Keeps the first line's text after its last '/' and drops its final character:
                // "ssl_certificate certs/site.crt;" yields "site.crt". An empty file throws
                // IndexOutOfRangeException.
                string[] row = { allines[0].Split('/').Last() };
                CertificateName = row[0].Substring(0, row[0].Length - 1);
                return CertificateName;
            }
            catch (Exception)
            {
                // Rethrows unchanged, so I/O and parsing errors reach the caller.
                throw;
            }
        }

        public string ReadCurrentKey()
        {
            string[] lines = File.ReadAllLines(certificateConfigLocation + @"\ssl-key.conf");
            // Same parsing as the certificate, but from the second line, so a shorter file throws.
            string[] row = { lines[1].Split('/').Last() };

            string keyfilename = row[0];
            return keyfilename.Substring(0, keyfilename.Length - 1);
        }

        public void UpdateConfigFile(string newCertFile, string NewKeyFile)
        {
            // Both directives go into ssl-cert.conf, replacing its whole content.
            string path = certificateConfigLocation + @"\ssl-cert.conf";
            // Change file content
            File.WriteAllText(path, CertificateConfigFileBuilder(newCertFile, NewKeyFile));
        }

        static string CertificateConfigFileBuilder(string certFilename, string keyFilename)
        {
            return string.Format(@"ssl on;
ssl_certificate ""{0}"";
ssl_certificate_key ""{1}"";", certFilename, keyFilename);
        }
    }
}
