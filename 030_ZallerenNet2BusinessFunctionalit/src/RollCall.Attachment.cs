using System;
using System.Data;
using System.IO;
using System.Text;

namespace Zalleren.Net2.BusinessFunctionality
{
    static partial class RollCall
    {
        /// <summary>
        /// Writes the roll call as an HTML file in the temp folder and returns its path. Each row
        /// fills the five header cells, two columns to a cell (columns 0 and 1 under Level1/Level2,
        /// and so on), rows alternating the sl1 and sl2 styles.
        /// </summary>
        private static string CreateRollcallAttachment(object pParams)
        {
            PrintParams printParams = (PrintParams)pParams;
            DataTable dt = printParams.dataTable;
            StringBuilder builder = new StringBuilder(BuildReportHeader(printParams));

            for (int r = 0; r < dt.Rows.Count; r++)
            {
                builder.AppendLine(string.Format("<tr class=\"sl{0}\">", (r % 2) + 1));
                for (int c = 0; c < 10; c += 2)
                {
                    builder.AppendLine("<td>" + CellText(dt, r, c) + "<br>" + CellText(dt, r, c + 1) + "</td>");
                }

                builder.AppendLine("</tr>");
            }

            builder.AppendLine("</table>");
            builder.AppendLine(BuildReportFooter());
            builder.AppendLine("</body>");

            string fileName = GetTempFileName(printParams.AreaName);
            File.WriteAllText(fileName, builder.ToString(), Encoding.UTF8);
            return fileName;
        }

        private static string CellText(DataTable dt, int row, int column)
        {
            return column < dt.Columns.Count ? System.Web.HttpUtility.HtmlEncode(dt.Rows[row][column].ToString()) : string.Empty;
        }
    }
}
