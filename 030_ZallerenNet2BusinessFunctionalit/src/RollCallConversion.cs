using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using log4net;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.BusinessFunctionality
{
    /// <summary>
    /// Moves roll call reports kept as XML documents in the Rollcall data folder into the
    /// RollCallReports table (name from the file name, the document as its template). A file is
    /// deleted only after its insert succeeds; a file that is not well-formed XML is left in place.
    /// </summary>
    public static class RollCallConversion
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string InsertReport =
            "INSERT INTO RollCallReports (ReportName, SoundAlarm, ReportTemplate) VALUES (@ReportName, @SoundAlarm, @ReportTemplate)";

        public static void ImportXMLDocumentsToSQLTable(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }

            foreach (var file in Directory.GetFiles(folder, "*.xml"))
            {
                try
                {
                    var document = XDocument.Load(file).ToString();

                    DataProvider.ExecuteNonQuery(InsertReport,
                        new SqlParameter("@ReportName", SqlDbType.NVarChar) { Value = Path.GetFileNameWithoutExtension(file) },
                        new SqlParameter("@SoundAlarm", SqlDbType.Bit) { Value = false },
                        new SqlParameter("@ReportTemplate", SqlDbType.NVarChar) { Value = document });

                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                    _logger.InfoFormat("Imported roll call document {0}", file);
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Unable to import roll call document {0}", file), ex);
                }
            }
        }
    }
}
