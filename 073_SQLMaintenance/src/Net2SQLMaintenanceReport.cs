/*
 * Appends lines to a named text report in the Backup\Reports folder under the Net2 data path,
 * creating the file on first write.
 */
using System.IO;
using Zalleren.Net2.Utils;

namespace SQLMaintenance
{
    public class Net2SQLMaintenanceReport
    {
        string fullPath;
        public Net2SQLMaintenanceReport(string filename)
        {
            // Only the path is built here; the Reports folder must already exist when the first
            // line is written.
            fullPath = Path.Combine(Net2Settings.DataPath, "Backup", "Reports", filename + ".txt");
        }
        public void AppendTextToReport(string text)
        {
            if (!File.Exists(fullPath))
            {
                File.WriteAllText(fullPath, string.Empty);
            }
            File.AppendAllText(fullPath, text + "\r\n" );
        }
    }
}
