/*
 * Exports user data from a stored procedure to a delimited UTF-8 text file through a COM-visible
 * class. Both public export methods pass a procedure name to ExportData, which opens the file,
 * reads the first result table, writes a header line and then one delimited line per row.
 * SetConnectionString stores the connection string in the static DatabaseHelper that ExportData
 * reads, so it affects every later export.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Zalleren.Net2.Language;
using Zalleren.Net2.LibraryLegacy;
using Zalleren.Net2.LibraryLegacy.Helpers;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.ImportExportManager
{
    [Guid("3C257959-B75E-4B9A-B604-DF24DCDDDDEC")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("ZallerenNet2ImportExportManager.ExportManager")]
    public class ExportManager : IExportManager
    {
        public void ExportImportUserData(string fileName, string delimiter = ",")
        {
            ExportData(fileName, "apimp_SelectUserImportData", delimiter);
        }

        public void ExportUserData(string fileName, string delimiter = ",")
        {
            ExportData(fileName, "apexp_SelectUserData", delimiter);
        }

        private static void ExportData(string fileName, string sprocName, string delimiter)
        {
            string header = new ExportFieldNames().GetString(delimiter);

            try
            {
                // The file is created or overwritten here, before the row-count check below.
                using (var writer = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    using (DataSet ds = DataProvider.GetDataSet(
                        sprocName, DatabaseHelper.ConnectionString))
                    {
                        DataTable dt = ds.Tables[0];

                        if (dt.Rows.Count <= 0)
                            throw new Exception(Lang.LoadString("IDS_NoDataToExport"));

                        writer.WriteLine(header);

                        StringBuilder sb = new StringBuilder();
                        foreach (DataRow dr in dt.Rows)
                        {
                            for (int i = 0; i < dt.Columns.Count; i++)
                            {
                                string value = dr[i].ToString();
                                // Newlines become ConstChars.COMMA, carriage returns are dropped
                                // and each delimiter becomes ConstChars.SEMICOLON, so a value
                                // cannot split its line.
                                value = value.Replace("\n", ConstChars.COMMA).Replace("\r", "").Replace(delimiter, ConstChars.SEMICOLON);
                                if (value.Contains(delimiter))
                                {
                                    value = string.Concat(ConstChars.QUOTE, value, ConstChars.QUOTE);
                                }
                                else if (DateTime.TryParse(value, out var dateTime))
                                {
                                    value = dateTime.ToString(StringConstants.TIME_FORMAT_DATETIME);
                                }
                                sb.Append(string.Concat(value, delimiter));
                            }
                            // Drops one trailing character: with ",", values "1" and "x" give
                            // "1,x," and then "1,x".
                            writer.WriteLine(sb.ToString().Remove(sb.Length - 1));
                            sb.Clear();
                        }
                    }
                }
            }
            catch (IOException)
            {
                // Failures opening or writing the file surface as the localized invalid-path
                // message.
                throw new Exception(Lang.LoadString("IDS_InvalidExportPath"));
            }
            catch (Exception ex)
            {
                // Other errors, including the no-data case, are rethrown carrying only their
                // message.
                throw new Exception(ex.Message);
            }
        }

        public void SetConnectionString(string connectionString)
        {
            DatabaseHelper.ConnectionString = connectionString;
        }
    }
}
