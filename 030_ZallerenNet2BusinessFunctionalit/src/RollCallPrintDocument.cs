/*
 * Prints a roll call report from a DataTable, one line per row, showing user name, department,
 * location, time and status. PrintRollCall stores the site, area, date and page-break choice in
 * fields, then passes the table to CreateDocumentAndPrint. The overrides share state:
 * SetColumnWidths fills the five column-width fields that WriteHeader and WriteLineItem both use,
 * so headings and values line up. PreviousDepartment holds the department of the last row handled;
 * NewPageTrigger compares against it and WriteHeader prints it. CalculateTotalPages also uses it
 * and clears it afterwards.
 */
using System;
using System.Data;
using System.Reflection;
using System.Drawing;
using System.Drawing.Printing;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;
using log4net;

namespace Zalleren.Net2.BusinessFunctionality
{
    internal class RollCallPrintDocument : PrintDocumentBase
    {
        #region Private Attributes

        /// <summary>
        /// Every catch block below logs the exception here and carries on, so a failure in one step
        /// never stops the rest of the print.
        /// </summary>
        private readonly static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Widths of the five printed columns, in the same units as the page settings.
        /// SetColumnWidths sets them, and the header and line-item methods draw with them.
        /// </summary>
        private float wUserName = 0;
        private float wDepartment = 0;
        private float wWhere = 0;
        private float wTime = 0;
        private float wStatus = 0;

        /// <summary>
        /// When true, each department starts its own page and the header shows that department
        /// instead of the all-departments text.
        /// </summary>
        private bool PageBreakRollCall;
        /// <summary>
        /// X position for header labels; WriteHeader reloads it from the printer's left margin on
        /// every page.
        /// </summary>
        private int leftMargin = 9;

        private string SiteText = string.Empty;
        private string AreaName = string.Empty;
        private string DateText = string.Empty;

        /// <summary>
        /// Set from column 0 of a row by UpdateDerivedDocumentData and by CalculateTotalPages.
        /// </summary>
        protected string PreviousDepartment = string.Empty; // Use this to see if we have changed department

        #endregion
        
        public RollCallPrintDocument() : base ()
        {
            InitializeGraphics();
            // CalculateTotalPages uses these heights as a page budget: the header height is the
            // starting amount and the footer height is taken off the usable page height.
            heightRequiredForHeader = 16;
            heightRequiredForFooter = 15;
        }

        #region Public Calls

        /// <summary>
        /// Any exception is logged and swallowed, so the caller gets no sign that printing failed.
        /// </summary>
        internal void PrintRollCall(string printerName, string site, string areaName, DateTime Date, DataTable dtTemp, bool pageBreakRollCall, int numbercopies)
        {
            try
            {
                _logger.Info("RollCallPrintDocument:PrintRollCall");
                SiteText = site;
                AreaName = areaName;
                // Invariant culture keeps the date text in the same month/day/year form whatever
                // the machine's culture settings are.
                DateText = Date.ToString(System.Globalization.CultureInfo.InvariantCulture);
                PageBreakRollCall = pageBreakRollCall;
                _logger.Info(ResourceStringLoader.GetCachedString(30846));
                CreateDocumentAndPrint(printerName, dtTemp, numbercopies);
                // These two lines run only after CreateDocumentAndPrint returns; WriteHeader reads
                // the margin again from PrinterSettings itself.
                DefaultPageSettings = PrinterSettings.DefaultPageSettings;
                leftMargin = DefaultPageSettings.Margins.Left;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return;
        }

        #region PrintDocumentBase methods

        /// <summary>
        /// Measures every cell and the combined user name with the report font, applies minimum
        /// widths, then narrows columns in a fixed order until the row fits the printable width.
        /// </summary>
        protected override void SetColumnWidths(DataTable dt, ref Graphics g)
        {
            float PageWidth=0;

            try
            {
                float[] ColumnWidth = new float[dt.Columns.Count];

                // Calculate the maximum column width per column;

                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    Object[] ItemArray = dt.Rows[r].ItemArray;
                    for (int c = 0; c < dt.Columns.Count; c++)
                    {
                        // Every column is measured, including ones that are never printed, because
                        // the printed columns are picked out by index below.
                        ColumnWidth[c] = Math.Max(ColumnWidth[c], g.MeasureString(ItemArray[c].ToString(), reportTextFont).Width);
                    }
                    // and for the username, which is a concatenation of the username fields
                    string username = GetUserName(ItemArray);
                    wUserName = Math.Max(wUserName, g.MeasureString(username, reportTextFont).Width);
                }

                // Minimums: 100 for the user name, 50 for each other column.
                wUserName = Math.Max(wUserName, 100);

                // Apply minimums
                wDepartment = Math.Max(ColumnWidth[0], 50);
                // Column indices match the layout listed in GetUserName: 6 is Where, 3 is the
                // time, 9 is the status.
                wWhere = Math.Max(ColumnWidth[6], 50);
                wTime = Math.Max(ColumnWidth[3], 50);
                wStatus = Math.Max(ColumnWidth[9], 50);

                // Then Work out if we have too much text for the available space
                // If this is so we have to decide what is prioritised for displaying

                // Get total page width
                PageWidth = PrinterSettings.DefaultPageSettings.PaperSize.Width -
                    PrinterSettings.DefaultPageSettings.Margins.Left - PrinterSettings.DefaultPageSettings.Margins.Right;

                // Each step runs only if the total plus 20 still exceeds the page width. Example:
                // a width of 650, a user name of 300 and four columns of 150 give 920, so
                // Department becomes 32.5. That gives 802.5, so Where becomes 13. That gives
                // 665.5, so Time becomes 48.75. The total is now 564.25, so Status and the user
                // name keep their widths.
                if (wUserName + wDepartment + wWhere + wTime + wStatus + 20 > PageWidth)
                    wDepartment = PageWidth * 0.05f; // 5% of page allocated to Department

                if (wUserName + wDepartment + wWhere + wTime + wStatus + 20 > PageWidth)
                    wWhere = PageWidth * 0.02f; // Let it fit any way it will !

                if (wUserName + wDepartment + wWhere + wTime + wStatus + 20 > PageWidth)
                    wTime = PageWidth * 0.075f; // Time of Day now formatted in a way which guarantees a maximum length

                if (wUserName + wDepartment + wWhere + wTime + wStatus + 20 > PageWidth)
                    wStatus = PageWidth * 0.1f; // We are enough for 'Request to Exit'

                // Only this last step shrinks the user name; it gets exactly the width the other
                // four columns leave over.
                if (wUserName + wDepartment + wWhere + wTime + wStatus + 20 > PageWidth)

                    // Give the user name whatever space is left over

                    wUserName = PageWidth - (wDepartment + wWhere + wTime + wStatus + 20);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Centres the page-number text across the full paper width and places it 30 units above
        /// the bottom edge of the paper, ignoring the margins.
        /// </summary>
        protected override void WriteFooter(ref Graphics g)
        {
            try
            {
                g.DrawString(txtDocumentPageNumberText,
                        reportTextFont,
                        textBrush,
                        (PrinterSettings.DefaultPageSettings.PaperSize.Width - Convert.ToInt32(g.MeasureString(txtDocumentPageNumberText, reportTextFont).Width)) / 2,
                        PrinterSettings.DefaultPageSettings.PaperSize.Height - 30);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Draws the title, logo and rule, the site, area, date and department lines, a second
        /// rule, then the column headings. It returns the Y position as an int. The headings sit at
        /// that Y, and WriteLineItem moves down one row height before drawing each row.
        /// </summary>
        protected override int WriteHeader(ref Graphics g, ref float CurrentY)
        {
            float RightCurrentX;

            try
            {
                // The top margin is added to whatever Y the caller passes in.
                CurrentY += PrinterSettings.DefaultPageSettings.Margins.Top;

                leftMargin = PrinterSettings.DefaultPageSettings.Margins.Left;

                g.DrawString(Lang.LoadString("RollCallReportTitle"),
                    fntDocumentTitleFont,
                    textBrush,
                    leftMargin,
                    CurrentY);

                if (imgLogoImage != null)
                {
                    g.DrawImage(imgLogoImage, boundLogoImageRectangle);
                }

                // Fixed vertical steps: 25 under the title, 30 after each rule, 20 per label line.
                CurrentY += 25;

                g.DrawLine(penDocumentTitleUnderLinePen,
                    new PointF(leftMargin, CurrentY),
                    new PointF(PrinterSettings.DefaultPageSettings.PaperSize.Width - PrinterSettings.DefaultPageSettings.Margins.Right, CurrentY));

                CurrentY += 30;

                g.DrawString(Lang.LoadString("Site"),
                    headerLabelFont,
                    textBrush,
                    leftMargin,
                    CurrentY);

                // Every label value starts at a fixed x of 200, whatever the left margin is.
                g.DrawString(SiteText,
                    reportTextFont,
                    textBrush,
                    200,
                    CurrentY);
                CurrentY += 20;

                g.DrawString(Lang.LoadString("Area"),
                    headerLabelFont,
                    textBrush,
                    leftMargin,
                    CurrentY);

                g.DrawString(AreaName,
                    reportTextFont,
                    textBrush,
                    200,
                    CurrentY);
                CurrentY += 20;

                g.DrawString(Lang.LoadString("Date"),
                    headerLabelFont,
                    textBrush,
                    leftMargin,
                    CurrentY);
                
                g.DrawString(DateText,
                    reportTextFont,
                    textBrush,
                    200,
                    CurrentY);
                     
                CurrentY += 20;

                g.DrawString(Lang.LoadString("Department"),
                    headerLabelFont,
                    textBrush,
                    leftMargin,
                    CurrentY);

                // With page breaks on, this shows the department that PreviousDepartment holds
                // when the header is drawn.
                g.DrawString(PageBreakRollCall ? PreviousDepartment : Lang.LoadString("AllDepartments"),
                    reportTextFont,
                    textBrush,
                    200,
                    CurrentY);
                
                CurrentY += 20;

                g.DrawLine(penDocumentTitleUnderLinePen,
                    new PointF(leftMargin, CurrentY),
                    new PointF(PrinterSettings.DefaultPageSettings.PaperSize.Width - PrinterSettings.DefaultPageSettings.Margins.Right, CurrentY));

                CurrentY += 30;

                // Headings start at the printer's left margin, the same x that WriteLineItem uses
                // for each row.
                RightCurrentX = PrinterSettings.DefaultPageSettings.Margins.Left;

                RightCurrentX = DrawString(Lang.LoadString("UserName"),
                    new RectangleF(RightCurrentX, CurrentY, wUserName, 20),
                    ref g,
                    reportTextFontHeavy);

                // Each later column starts 15 units after the x that DrawString returned for the
                // previous one. WriteLineItem uses the same spacing, which keeps the values under
                // their headings.
                RightCurrentX = DrawString(Lang.LoadString("Department"),
                    new RectangleF(RightCurrentX + 5 + 10, CurrentY, wDepartment, heightRequiredPerRow),
                        ref g,
                        reportTextFontHeavy);

                RightCurrentX = DrawString(Lang.LoadString("Where"),
                    new RectangleF(RightCurrentX + 5 + 10, CurrentY, wWhere, heightRequiredPerRow),
                        ref g,
                        reportTextFontHeavy);

                // This heading sits over the time column, which holds column 3.
                RightCurrentX = DrawString(Lang.LoadString("Date"),
                    new RectangleF(RightCurrentX + 5 + 10, CurrentY, wTime, heightRequiredPerRow),
                        ref g,
                        reportTextFontHeavy);

                RightCurrentX = DrawString(Lang.LoadString("Status"),
                    new RectangleF(RightCurrentX + 5 + 10, CurrentY, wStatus, heightRequiredPerRow),
                        ref g,
                        reportTextFontHeavy);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return (int)CurrentY;
        }

        /// <summary>
        /// Draws one row at the next row position and always returns the row height, even if
        /// drawing threw.
        /// </summary>
        protected override int WriteLineItem(ref Graphics g, ref float CurrentY, Object[] ItemArray)
        {
            float RightCurrentX=0;
            string USERNAME;
           
            try
            {
                // The Y position moves down before drawing, so the first row lands one row height
                // below the column headings.
                CurrentY += heightRequiredPerRow;
                RightCurrentX = PrinterSettings.DefaultPageSettings.Margins.Left;

                USERNAME = GetUserName(ItemArray);

                RightCurrentX = DrawString(USERNAME,
                                    new RectangleF(RightCurrentX,
                                        CurrentY,
                                        wUserName,
                                        20),
                                    ref g,
                                    reportTextFont);

                RightCurrentX = DrawString(ItemArray[0].ToString(),
                                new RectangleF(RightCurrentX + 5 + 10, CurrentY, wDepartment, heightRequiredPerRow),
                                ref g,
                                reportTextFont);

                RightCurrentX = DrawString(ItemArray[6].ToString(),
                    new RectangleF(RightCurrentX + 5 + 10, CurrentY, wWhere, heightRequiredPerRow),
                    ref g,
                    reportTextFont);

                RightCurrentX = DrawString(ItemArray[3].ToString(),
                    new RectangleF(RightCurrentX + 5 + 10, CurrentY, wTime, heightRequiredPerRow),
                    ref g,
                    reportTextFont);   

                RightCurrentX = DrawString(ItemArray[9].ToString(),
                    new RectangleF(RightCurrentX + 5 + 10, CurrentY, wStatus, heightRequiredPerRow),
                    ref g,
                    reportTextFont);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return Convert.ToInt32(heightRequiredPerRow);
        }

        /// <summary>
        /// If either column 10 or column 11 has text, the result is "10, 11"; for example, X and an
        /// empty value give "X, ". The else branch runs only when both are empty, so it yields an
        /// empty string.
        /// </summary>
        private static string GetUserName(Object[] ItemArray)
        {
            string username = string.Empty;
            // Column order

            // Department Name           0
            // TimeType                  3
            // Where                     6
            // Status                    9
            // First Name               10
            // Preferred Name           11

            try
            {
                if (!string.IsNullOrEmpty(ItemArray[10].ToString()) || !string.IsNullOrEmpty(ItemArray[11].ToString()))
                {
                    username =  ItemArray[10] + ", " + ItemArray[11];
                }
                else
                {
                    username = ItemArray[11].ToString() + ItemArray[10];
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return username;
        }

        /// <summary>
        /// Lays out the rows without drawing them, to count pages. Each row adds the row height to
        /// a running total that starts at the header height. A new page is counted when the
        /// department changes (with page breaks on) or when the total has passed the page height
        /// minus the bottom margin and footer. Example: a height of 985 and rows of 20 put 49 rows
        /// on page 1, since the total reaches 996 after the 49th row.
        /// </summary>
        protected override int CalculateTotalPages(DataTable dt, ref Graphics g)
        {
            
            int totalpagescount = 1;
            float remainingBodysize;
            float pageHeight;

            try
            {
                remainingBodysize = heightRequiredForHeader;

                pageHeight = PrinterSettings.DefaultPageSettings.PaperSize.Height -
                        PrinterSettings.DefaultPageSettings.Margins.Bottom - heightRequiredForFooter;

                for (int row = 0; row < dt.Rows.Count; row++)
                {
                    // As in printing, the first row is not checked for a page break, since it
                    // already opens the first page.
                    if ((row > 0 && NewPageTrigger(dt.Rows[row].ItemArray)) ||
                        remainingBodysize > pageHeight ||
                        (int)remainingBodysize == 0)
                    {
                        totalpagescount++;
                        remainingBodysize = heightRequiredForHeader;
                    }

                    remainingBodysize += heightRequiredPerRow;

                    // Updating PreviousDepartment here is what lets NewPageTrigger see a
                    // department change on the next row.
                    PreviousDepartment = dt.Rows[row].ItemArray[0].ToString();
                }

                // Cleared so that printing starts with no remembered department.
                PreviousDepartment = string.Empty;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            
            return totalpagescount;
        }

        /// <summary>
        /// Returns true only when page breaks by department are on and this row's column 0 differs
        /// from PreviousDepartment; otherwise no page break is forced.
        /// </summary>
        protected override bool NewPageTrigger(object[] currentItem)
        {
            if (PageBreakRollCall)
            {
                return currentItem[0].ToString() != PreviousDepartment; //enforce page break for new department
            }
            return false; //avoid page break irrespective
        }

        /// <summary>
        /// Keeps PreviousDepartment in step with the row just handled, for NewPageTrigger and the
        /// header's department line.
        /// </summary>
        protected override void UpdateDerivedDocumentData(object[] currentItem)
        {
            PreviousDepartment = currentItem[0].ToString();
        }
        #endregion
        #endregion


    }
}
