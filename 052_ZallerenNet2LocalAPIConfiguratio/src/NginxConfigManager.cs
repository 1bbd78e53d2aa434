using System;
using System.IO;
using System.Linq;

namespace Zalleren.Net2.LocalAPI.ConfigurationUtility
{
    /// <summary>
    /// Reads and rewrites the web server's SSL include files in the folder given at construction;
    /// file names are appended with a backslash.
    /// </summary>
    public class NginxConfigManager : INginxConfigManager
    {
        private readonly string certificateConfigLocation;

        public NginxConfigManager(string certifcateConfiLocation)
        {
            this.certificateConfigLocation = certifcateConfiLocation;
        }

        public string ReadCurrentCertificate()
        {
            string certificateName = string.Empty;
            try
            {
                // Get certificate info
                string[] allLines = File.ReadAllLines(certificateConfigLocation + @"\ssl-cert.conf");
                // UpdateConfigFile writes "ssl on;" first, so the certificate is then on the next line.
                string certLine = allLines[0].StartsWith("ssl on") ? allLines[1] : allLines[0];
                // Takes the directive's value and the text after its last '/', so the result is a
                // file name only, not a path.
                string[] row = { certLine.Substring(certLine.IndexOf(' ') + 1).Split('/').Last() };
                // Drops the last character, the trailing ';' of the directive, and the quotes that
                // UpdateConfigFile writes, e.g. "a.crt;" gives "a.crt". An empty line throws.
                certificateName = row[0].Substring(0, row[0].Length - 1).Trim('"');
                return certificateName;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string ReadCurrentKey()
        {
            string[] lines = File.ReadAllLines(certificateConfigLocation + @"\ssl-key.conf");
            // The key is read from the second line of ssl-key.conf, unlike the certificate.
            string[] row = { lines[1].Substring(lines[1].IndexOf(' ') + 1).Split('/').Last() };

            string keyfilename = row[0];
            return keyfilename.Substring(0, keyfilename.Length - 1).Trim('"');
        }

        public void UpdateConfigFile(string newCertFile, string NewKeyFile)
        {
            string path = certificateConfigLocation + @"\ssl-cert.conf";
            // Change file content
            File.WriteAllText(path, CertificateConfigFileBuilder(newCertFile, NewKeyFile));
            string keyPath = certificateConfigLocation + @"\ssl-key.conf";
            string[] keyLines = File.ReadAllLines(keyPath);
            keyLines[1] = string.Format(@"ssl_certificate_key ""{0}"";", NewKeyFile);
            File.WriteAllLines(keyPath, keyLines);
        }

        static string CertificateConfigFileBuilder(string certFilename, string keyFilename)
        {
            // Builds the content of ssl-cert.conf, which carries both directives.
            return string.Format(@"ssl on;
ssl_certificate ""{0}"";
ssl_certificate_key ""{1}"";", certFilename, keyFilename);
        }
    }
}
