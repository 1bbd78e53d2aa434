/*
 * Paints one user's label on a timeline and builds the tooltip shown for it. Draw fills a 7-pixel
 * strip along the top edge, then stacks a Bradford-factor meter above a holiday meter in a column
 * on the right, and writes the name at the origin. GetTooltipInfo lists the allowance, holiday
 * taken, remaining holiday and the Bradford values. Both read the UserRow and the average and
 * threshold given to the constructor. SetSelect only changes the colours the next Draw uses, and
 * both methods log exceptions instead of throwing them.
 */
using System;
using System.Drawing;
using System.Text;

namespace Zalleren.Net2.Timeline.Control
{
    public class UserLabel
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Meters begin at this fraction of the label width. For a width of 400 they start 300
        /// pixels in.
        /// </summary>
        public const float X_PROPORTION_FOR_METER_DISPLAY = 0.75f;
        private readonly String _name;
        /// <summary>
        /// Kept as a float, although passed in as an int, so it can be formatted with "0.00" and
        /// used in float division.
        /// </summary>
        private readonly float _bradfordThreshold;
        private readonly float _bradfordAverage;
        private bool _selected = false;
        readonly UserRow _userRow;
        #region Constructors
        public UserLabel(String name, UserRow userRow, float bradfordAverage, int bradfordThreshold)
        {
            _name = name;
            _bradfordAverage = bradfordAverage;
            _bradfordThreshold = bradfordThreshold;
            _userRow = userRow;
        }
        #endregion

        #region Accessors
        public void SetSelect(bool value)
        {
            _selected = value;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns null if the tooltip cannot be created, or a tooltip without body text if the
        /// text fails after creation.
        /// </summary>
        public DevComponents.DotNetBar.SuperTooltipInfo GetTooltipInfo()
        {
            DevComponents.DotNetBar.SuperTooltipInfo superTooltipInfo = null;

            StringBuilder sb = new StringBuilder();

            try
            {
                superTooltipInfo = new DevComponents.DotNetBar.SuperTooltipInfo
                {
                    Color = DevComponents.DotNetBar.eTooltipColor.Lemon,
                    CustomSize = new Size(301, 155),
                    HeaderText = Language.GetText(750) + _name
                };

                // Each section starts a new line, apart from the factor, which follows the
                // remaining holiday after two tabs.
                sb.AppendFormat("{0}: {1}", Language.GetText(751), _userRow.HolidayAllowance.ToString());
                sb.AppendFormat("\n{0}: {1}", Language.GetText(752), _bradfordAverage.ToString("0.00"));
                sb.AppendFormat("\n{0}: {1}", Language.GetText(753), _bradfordThreshold.ToString("0.00"));
                sb.AppendFormat("\n{0}: {1}", Language.GetText(754), _userRow.HolidayTaken.ToString());
                // Remaining holiday is allowance minus taken, for example 25 - 10 = 15.
                sb.AppendFormat("\n{0}: {1}", Language.GetText(755), (_userRow.HolidayAllowance - _userRow.HolidayTaken).ToString());
                sb.Append("\t\t");
                sb.AppendFormat("{0}: {1}", Language.GetText(756), _userRow.BradfordFactor.ToString("0.00"));
                sb.AppendFormat("\n{0}", Language.GetText(757));

                // A factor above the threshold, such as 60 against 50, raises the tooltip height
                // from 155 to 205.
                if (_userRow.BradfordFactor > _bradfordThreshold)
                {
                    superTooltipInfo.CustomSize = new Size(301, 205);
                }
                superTooltipInfo.BodyText = sb.ToString();
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
            return superTooltipInfo;
        }

        public void Draw(Graphics dc, PointF originF, int width)
        {
            if( dc == null)
            {
                return;
            }

            try
            {
                Point origin = new Point((int)originF.X, (int)originF.Y);
                // [x prop] * width is the width of the meter bars

                Brush background;

                // For width 400, meterWidth is 300 and meterX is 400 - 300 - 25 = 75. The
                // rectangle below uses meterX as the meter width, which leaves a 25-pixel right
                // margin.
                int meterWidth = (int)(width * X_PROPORTION_FOR_METER_DISPLAY);
                int meterX = width - meterWidth - 25;

                if (_selected)
                {
                    background = System.Drawing.Brushes.White;
                }
                else
                {
                    // The gradient runs over 6 pixels, from blue at the top to white, and fills
                    // the 7-pixel strip.
                    background = new System.Drawing.Drawing2D.LinearGradientBrush( origin, new Point(origin.X, origin.Y + 6), Color.CornflowerBlue, Color.White);
                }
                dc.FillRectangle(background, new Rectangle(origin.X, origin.Y, width, 7));

                Color foreColor = Color.Black;
                if( _selected)
                {
                    foreColor = Color.White;
                }

                System.Drawing.Font boldFont = new System.Drawing.Font("Microsoft Sans Serif", 15);
                // Each meter is 52 pixels high and starts 3 pixels below the origin.
                Rectangle clientRect = new Rectangle(origin.X + meterWidth, origin.Y + 3, meterX, 52);

                DrawBradfordMeter(dc, origin, clientRect);

                // Moves the rectangle down 51 pixels so the holiday meter sits directly beneath
                // the Bradford meter.
                clientRect.Offset(0, 51);

                DrawHolidayMeter(dc, origin, clientRect);

                dc.DrawString(_name, boldFont, new SolidBrush(foreColor), origin);
                // The font is created for each Draw call and disposed once the name has been
                // drawn.
                boldFont.Dispose();
                
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }

        }

        private void DrawHolidayMeter(Graphics dc, Point origin, Rectangle meterRect)
        {
            int barWidth;
            Rectangle realBar;
            // The bar colour is read from configuration as a packed ARGB integer.
            Color barColour = Color.FromArgb(EventTimelineControl.SystemConfig.HolidayBarColour);
            // draw root (background)
            dc.FillRectangle(System.Drawing.Brushes.White, meterRect);
            //create your bars
            if( _userRow.HolidayAllowance > 0)
            {
                // The bar is proportional to holiday taken. With 10 taken, an allowance of 25 and
                // width 75, it is 750 / 25 = 30 pixels. The allowance check above prevents
                // division by zero.
                barWidth = (int)(((_userRow.HolidayTaken) * meterRect.Width) / _userRow.HolidayAllowance);
                // The bar is placed at meterRect's position, matching the background and frame.
                realBar = new Rectangle(meterRect.X, meterRect.Y, barWidth, meterRect.Height);
                dc.FillRectangle(new System.Drawing.SolidBrush(barColour), realBar);
            }

            //draw your meter
            dc.DrawRectangle(System.Drawing.Pens.Gray, meterRect);
        }

        private void DrawBradfordMeter(Graphics dc, Point origin, Rectangle meterRect)
        {
            int barWidth;
            Color barColour = Color.FromArgb(EventTimelineControl.SystemConfig.BradfordBarColour);
            // draw root (background)
            dc.FillRectangle(System.Drawing.Brushes.White, meterRect);
            //create your bars
            barWidth = (int)((_userRow.BradfordFactor * meterRect.Width) / _bradfordThreshold);
            // The width is capped at the meter width. A factor of 100 against a threshold of 50
            // gives 150 for width 75, which becomes 75.
            if (barWidth > meterRect.Width)
            {
                barWidth = meterRect.Width;
            }
            // The bar is drawn only for a positive threshold. Otherwise the meter stays an empty
            // white frame.
            if (_bradfordThreshold > 0)
            {
                // The bar is placed at meterRect's own position.
                Rectangle realBar = new Rectangle(meterRect.X, meterRect.Y, barWidth, meterRect.Height);
                dc.FillRectangle(new System.Drawing.SolidBrush(barColour), realBar);
            }
            //draw your meter
            dc.DrawRectangle(System.Drawing.Pens.Gray, meterRect);
        }
        #endregion
    }
      
}
