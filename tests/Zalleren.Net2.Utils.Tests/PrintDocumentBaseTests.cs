using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using Xunit;

namespace Zalleren.Net2.Utils.Tests
{
    /// <summary>
    /// The page loop of PrintDocumentBase (PagePrint, private, as the print controller calls it for
    /// each page), drawn on a bitmap instead of a printer. Where no printer is installed, reading
    /// the page settings already throws inside the page's drawing, before the rows.
    /// </summary>
    public class PrintDocumentBaseTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        private sealed class Report : PrintDocumentBase
        {
            public Report(DataTable table)
            {
                InitializeGraphics();
                typeof(PrintDocumentBase).GetField("dt", Private).SetValue(this, table);
                typeof(PrintDocumentBase).GetField("totalRecords", Private).SetValue(this, table.Rows.Count);
            }

            protected override int WriteLineItem(ref Graphics g, ref float CurrentY, object[] ItemArray)
            {
                throw new InvalidOperationException("row drawing failed");
            }
        }

        [Fact]
        public void Page_whose_drawing_throws_ends_the_print_job()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Rows.Add("a");
            var report = new Report(table);

            using (var bitmap = new Bitmap(100, 100))
            using (var g = Graphics.FromImage(bitmap))
            {
                var page = new PrintPageEventArgs(g, Rectangle.Empty, Rectangle.Empty, new PageSettings());
                typeof(PrintDocumentBase).GetMethod("PagePrint", Private).Invoke(report, new object[] { report, page });

                Assert.False(page.HasMorePages);
            }
        }
    }
}
