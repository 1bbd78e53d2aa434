/*
 * Prints the rows of a DataTable as a paged report through System.Drawing.Printing, leaving the
 * layout to subclasses through virtual hooks. CreateDocumentAndPrint stores the table, attaches
 * PagePrint to the PrintPage event, sets printer, margins and copies, then starts printing. Each
 * PrintPage event runs PrintGraphics, which draws a header, then rows starting at currentCount
 * until the page fills or NewPageTrigger asks for a break, then a footer. currentCount carries
 * across events and decides HasMorePages. InitializeGraphics must run before printing, since
 * SetRowHeight measures with reportTextFont, which only that method creates.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Resources;
using Zalleren.Net2.Language;
using log4net;

namespace Zalleren.Net2.Utils
{
    public class PrintDocumentBase : PrintDocument
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private DataTable dt;
        /// <summary>
        /// Row count captured when printing starts; PagePrint compares currentCount with it to
        /// decide whether another page follows.
        /// </summary>
        private int totalRecords;

        /// <summary>
        /// Index of the next row to print, carried from one page to the next.
        /// </summary>
        protected int currentCount;
        protected float CurrentY;
        /// <summary>
        /// Starts at 1 and rises only when PagePrint requests another page, so the first-page setup
        /// runs exactly once per print.
        /// </summary>
        protected int currentPage;
        protected int totalPages;
        protected Pen penDocumentTitleUnderLinePen;
        protected Font fntDocumentTitleFont;
        protected string printerFont;
        protected int printerHeaderFontSize;
        protected int printerBodyFontSize;
        protected SolidBrush textBrush;
        protected Font headerLabelFont;
        protected Font reportTextFont;
        protected Font reportTextFontHeavy;
        protected Pen penHeaderBaseLinePen;
        protected RectangleF boundLogoImageRectangle;
        protected Bitmap imgLogoImage;
        protected string txtDocumentPageNumberText = "";
        protected float heightRequiredPerRow;
        /// <summary>
        /// Subtracted from the paper height in PrintGraphics; a subclass sets it to reserve room
        /// for its footer.
        /// </summary>
        protected int heightRequiredForFooter;
        protected int heightRequiredForHeader;
        /// <summary>
        /// Copied to e.Cancel after every page, so a subclass can stop the job once a page has been
        /// drawn.
        /// </summary>
        protected bool cancelReportAfterProcessing = false;

        private int spaceAvailablePerPage;
        private int spaceTaken;
        /// <summary>
        /// True at the start of each page, so NewPageTrigger is skipped for a page's first row and
        /// a trigger can't leave a page with no rows.
        /// </summary>
        private bool NewPage;

        #region event methods and handlers
        public PrintDocumentBase()
        {
            currentPage = 1;
            totalPages = 1;

            // Setup some default settings
            penDocumentTitleUnderLinePen = new Pen(Color.Black, 0.7f);
            fntDocumentTitleFont = new Font("Lucida Console", 24, FontStyle.Bold, GraphicsUnit.Pixel, 0);
            // An empty result from the "PrFont" value becomes Arial in InitializeGraphics.
            printerFont = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey("printerFont"), "PrFont");
            textBrush = new SolidBrush(Color.Black);
            penHeaderBaseLinePen = new Pen(Color.Black, .7f);
        }

        /// <summary>
        /// Failures are logged and not rethrown; a missing logo only logs a warning and leaves
        /// imgLogoImage null.
        /// </summary>
        protected void InitializeGraphics()
        {
            try
            {
                try
                {
                    // Load the resource
                    ResourceManager rm = new ResourceManager("Zalleren.Net2.Utils.Properties.Resources", Assembly.GetExecutingAssembly());
                    imgLogoImage = (Bitmap)rm.GetObject("Zalleren_logo");
                }
                catch (Exception ex)
                {
                    // Logo not loaded.
                    _logger.Warn("InitialiseGraphics() Load Image: ", ex);
                }

                // Define the dash styles for the lines
                penHeaderBaseLinePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;

                // Load up our custom printer font setting if we have one
                printerFont = (printerFont == "") ? "Arial" : printerFont;
                // TryParse fails on a missing or non-numeric value, so the size falls back to 12.
                if (!Int32.TryParse(RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey("printerFont"), "printHeaderFontSize"), out printerHeaderFontSize))
                {
                    printerHeaderFontSize = 12;
                }
                if (!Int32.TryParse(RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey("printerFont"), "PrintBodyFontSize"), out printerBodyFontSize))
                {
                    printerBodyFontSize = 12;
                }
                // Sizes are in pixels, so the registry value is taken as pixels, not points.
                headerLabelFont = new Font(printerFont, printerHeaderFontSize, FontStyle.Bold, GraphicsUnit.Pixel, 0);
                reportTextFontHeavy = new Font(printerFont, printerBodyFontSize, FontStyle.Bold, GraphicsUnit.Pixel, 0);
                reportTextFont = new Font(printerFont, printerBodyFontSize, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            }
            catch (Exception ex)
            { 
                _logger.Error(ex); 
            }
        }

        protected void CreateDocumentAndPrint(string printerName, DataTable dtTemp)
        { 
            CreateDocumentAndPrint(printerName,dtTemp,1);
        }

        protected void CreateDocumentAndPrint(string printerName, DataTable dtTemp, int numbercopies)
        {
            try
            {
                _logger.InfoFormat("CreateDocumentAndPrint: Printer = {0}, data.count = {1}", printerName, dtTemp);
                PrintPage += new PrintPageEventHandler(this.PagePrint);
                PrinterSettings.PrinterName = printerName;
                dt = dtTemp;
                // The logo box is 100 by 30 at the top right, placed inside the right margin as it
                // stands before the next lines replace the margins; for a paper width of 827 and
                // right margin of 100, x is 627.
                boundLogoImageRectangle = new RectangleF(PrinterSettings.DefaultPageSettings.PaperSize.Width - PrinterSettings.DefaultPageSettings.Margins.Right - 100, 5, 100, 30);
                Margins margins = new Margins(25, 25, 25, 25);
                PrinterSettings.DefaultPageSettings.Margins = margins;
                // StandardPrintController prints without a progress dialog.
                this.PrintController = new StandardPrintController();
                totalRecords = dt.Rows.Count;
                PrinterSettings.Copies = (short)numbercopies;
                this.Print();
            }
            catch (Exception ex)
            { 
                _logger.Error(ex);
                // Only the message is passed on; the full exception, with stack trace, goes to the
                // log.
                throw new Exception(ex.Message);
            }
        }

        private void PagePrint(Object sender, PrintPageEventArgs e)
        {
            try
            {
                _logger.Info("PagePrint - Start");
                Graphics g;
                g = e.Graphics;
                // Column widths, row height and total pages are worked out on the first page only,
                // using that page's Graphics.
                if (currentPage < 2)
                {
                    SetColumnWidths(dt, ref g);
                    SetRowHeight(ref g);
                    totalPages = CalculateTotalPages(dt, ref g);
                }

                PrintGraphics(g, e);
                // Rows still unprinted mean another PrintPage event follows with the next page
                // number.
                if (currentCount < totalRecords)
                {
                    e.HasMorePages = true;
                    currentPage++;
                }
                else
                {
                    e.HasMorePages = false;
                }

                e.Cancel=cancelReportAfterProcessing;
                _logger.Info("PagePrint - End");
            }
            catch (Exception ex)
            { 
                // Exceptions end the page after logging, without reaching the caller.
                _logger.Error(ex); 
            }
        }

        private void SetRowHeight(ref Graphics g)
        {
            // Get the right height per row
            heightRequiredPerRow = g.MeasureString("Test String", reportTextFont).Height + 2;
        }


        private void PrintGraphics(Graphics g, PrintPageEventArgs e)
        {
            try
            {
                _logger.Info("PrintGraphics - Start");
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                NewPage = true;

                // Work out space available per page
                spaceAvailablePerPage = DefaultPageSettings.PaperSize.Height - DefaultPageSettings.Margins.Bottom - heightRequiredForFooter;

                // Update our page number text
                txtDocumentPageNumberText = Lang.LoadStringParam(8850, new object[] { currentPage, totalPages });

                if (dt.Rows.Count > currentCount)
                {
                    // Called with the page's first row before the header, so the header can show
                    // values from that row.
                    UpdateDerivedDocumentData(dt.Rows[currentCount].ItemArray);
                }

                // Each page starts drawing 2 units from the top.
                CurrentY = 2;
                spaceTaken = WriteHeader(ref g, ref CurrentY);

                _logger.Info("PrintGraphics - WriteHeader - End");

                for (int i = currentCount; i < dt.Rows.Count; i++)
                {
                    // The check comes before writing, so the last row may run past the limit: at
                    // spaceTaken 1090 of 1094 one more row is still drawn.
                    if (spaceTaken > spaceAvailablePerPage)
                    {
                        break; // No more room on this page
                    }

                    if (NewPage == false)
                    {
                        if (NewPageTrigger(dt.Rows[i].ItemArray) == true)
                        {
                            break; // No more room on this page
                        }
                    }

                    spaceTaken += WriteLineItem(ref g, ref CurrentY, dt.Rows[i].ItemArray);
                    currentCount++;

                    // Derived data is updated after each row, so NewPageTrigger sees the state
                    // left by the previous row.
                    UpdateDerivedDocumentData(dt.Rows[i].ItemArray);

                    NewPage = false;
                }

                _logger.Info("PrintGraphics - WriteLineItem - End");
                WriteFooter(ref g);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Trims the text one character at a time until it plus "..." fits the width, then appends
        /// "..."; returns the area's right edge so callers can chain columns left to right. Errors
        /// are logged and the edge is still returned.
        /// </summary>
        protected float DrawString(string textToDraw, System.Drawing.RectangleF drawArea, ref System.Drawing.Graphics g, System.Drawing.Font textFont)
        {
            try
            {
                SizeF str_size = new SizeF();
                string tmp_str = textToDraw;

                str_size = g.MeasureString(tmp_str, textFont);

                if (str_size.Width > drawArea.Width)
                {
                    while (str_size.Width > drawArea.Width - g.MeasureString("...", textFont).Width)
                    {
                        tmp_str = tmp_str.Substring(0, tmp_str.Length - 1);
                        str_size = g.MeasureString(tmp_str, textFont);
                    }

                    if (tmp_str.Length != textToDraw.Length)
                    {
                        tmp_str += "...";
                    }
                }

                g.DrawString(tmp_str, textFont, textBrush, drawArea, System.Drawing.StringFormat.GenericDefault);
            }
            catch (Exception ex)
            { 
                _logger.Error(ex); 
            }

            return drawArea.Left + drawArea.Width;
        }


        protected virtual int WriteHeader(ref Graphics g, ref float CurrentY)
        {
            // Returns the vertical space the header used, which starts the page's spaceTaken
            // total.
            return 0;
        }

        protected virtual void WriteFooter(ref Graphics g)
        {
        }

        /// <summary>
        /// We have virtual method implementations just so we never have to define a NULL body
        /// in the specific document printing class we use.
        /// </summary>
        protected virtual bool NewPageTrigger(object[] ArayObj)
        {
            // Returning false means rows break only when the page is full.
            return false;
        }

        protected virtual void UpdateDerivedDocumentData(object[] ArrayObj)
        {            
        }

        protected virtual int WriteLineItem(ref Graphics g, ref float CurrentY, object[] ItemArray)
        {
            // Returns the space the row used, added to spaceTaken to fill the page.
            return 0;
        }

        protected virtual int CalculateTotalPages(DataTable dt, ref Graphics g)
        {
            // The result becomes the total shown in the page number text; the base returns 0.
            return 0;
        }

        protected virtual void SetColumnWidths(DataTable dt, ref Graphics g)
        {

        }

        #endregion
    }
}
