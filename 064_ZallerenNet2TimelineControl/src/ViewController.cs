using System;
using System.Linq;

//log4net required
using log4net;

namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// This class handles events around Zooming and Scrolling
    /// </summary>
    public class ViewController
    {
        #region properties

        /// <summary>
        /// The First Y Position that rows should be drawn 
        /// </summary>
        public Int32 OffsetY { get { return (Int32)_offsetY; } set { _offsetY = value; } }
        /// <summary>
        /// Identifies the first X position that rows should be drawn.
        /// </summary>
        public Int32 OffsetX { get; set; }
        /// <summary>
        /// The First index (inclusive) of User row to be drawn
        /// </summary>
        public Int32 StartRowIndex { get; private set; }
        /// <summary>
        /// The Last index (inclusive) of User row to be drawn
        /// </summary>
        public Int32 EndRowIndex { get; private set; }
        /// <summary>
        /// The First index (inclusive) of Day row to be drawn
        /// </summary>
        public Int32 StartDayIndex { get; private set; }
        /// <summary>
        /// The last index (inclusive) of Day row to be drawn
        /// </summary>
        public Int32 EndDayIndex { get; private set; }
        /// <summary>
        /// The detect mode being currently Rendered - defines which strategy should be used to render all painting methods
        /// </summary>
        public DrawMode CurrentDrawMode { get; set; }
        /// <summary>
        /// Get the Day Width currently being used (in pixels). Setting the DayWidth will update the DrawMode accordingly.
        /// </summary>
        public Int32 DayWidth
        {
            get
            {
                return _dayWidth;
            }
            set
            {
                _dayWidth = value;
                // Setting DayWidth also changes CurrentDrawMode, so painting code that reads the
                // mode sees a change in width straight away.
                CurrentDrawMode = DetermineDrawMode(_dayWidth);
            }
        }

        /// <summary>
        /// The x position the Last zoom event was executed from - on the ControlTimeline
        /// </summary>
        public Int32 ZoomOriginX { get; set; }

        #endregion properties

        #region events

        /// <summary>
        /// Event raised when the Time Scroller Max is changed  (Read only - changes with zoom level).
        /// Use unsubscribe and subscribe around any get/set on the direct Scroller itself rather
        /// than the value on this that can be altered by default events/changes
        /// </summary>
        public event EventHandler TimeScrollerLargeChangeEvent;
        /// <summary>
        /// Event raised when the Time Scroller Small Change is changed  (Read only - changes with zoom level).
        /// Use unsubscribe and subscribe around any get/set on the direct Scroller itself rather
        /// than the value on this that can be altered by default events/changes
        /// </summary>
        public event EventHandler TimeScrollerSmallChangeEvent;
        /// <summary>
        /// Event raised when the Time Scroller Value is changed.
        /// Use unsubscribe and subscribe around any get/set on the direct Scroller itself rather
        /// than the value on this that can be altered by default events/changes
        /// </summary>
        public event EventHandler TimeScrollerValueEvent;
        /// <summary>
        /// Event raised when the Zoom Slider Value is Changed
        /// Use unsubscribe and subscribe around any get/set on the direct Scroller itself rather
        /// than the value on this that can be altered by default events/changes
        /// </summary>
        public event EventHandler ZoomSliderValueEvent;
        /// <summary>
        /// Event raised when the User Scroll Value is Changed
        /// Use unsubscribe and subscribe around any get/set on the direct Scroller itself rather
        /// than the value on this that can be altered by default events/changes
        /// </summary>
        public event EventHandler UserScrollerValueEvent;

        #endregion events

        #region constant properties

        /// <summary>
        /// Define the minimum value allowed on the zoom slider - do not set below 1
        /// </summary>
        public const Int32 ZOOM_SLIDER_MIN = 1;
        /// <summary>
        /// Define the maximum value allowed on the zoom slider - do not set above 100
        /// </summary>
        public const Int32 ZOOM_SLIDER_MAX = 100;
        /// <summary>
        /// Define the amount the Zoom Level will increment per mouse wheel 'click' - often known as 'detent'
        /// </summary>
        public const Int32 ZOOM_INCREMENT = 5;
        /// <summary>
        /// Defines the amount the Mouse Wheel Delta value should be divided to in order to account for 
        /// Mouse Wheel sensitivity - effectively the amount allowed to be spun in one direction before 
        /// a click is registered.
        /// </summary>
        public const Int32 MOUSEWHEEL_DIVIDE = 50;
        /// <summary>
        /// The minimum value allowed for the User Scroll Bar (V Scrollbar) - should never be changed from 0. 
        /// If changed the ViewController will need to be updated as all calculations use 0 to USER_SCROLL_MAX
        /// range
        /// </summary>
        public const Int32 USER_SCROLL_MIN = 0;
        /// <summary>
        /// The maximum value allowed for the User Scroll Bar (V Scrollbar) - should never be changed from 10000. 
        /// If changed the ViewController will need to be updated as all calculations use 0 to USER_SCROLL_MAX
        /// range
        /// </summary>
        public const Int32 USER_SCROLL_MAX = 10000;
        /// <summary>
        /// The value to signal how User should change during a LargeChange action - DEPRECATED formerly used for Up/Down Page clicks
        /// </summary>
        public const Int32 USER_SCROLL_LARGE_CHANGE = 1000;
        /// <summary>
        /// The amount the User Scroll Bar (V Scrollbar) should change in Small Change actions - DEPRECATED
        /// </summary>
        public const Int32 USER_SCROLL_SMALL_CHANGE = 100;
        /// <summary>
        /// The theoretical endpoints of the User Scrollbar. Should always be 9000 = 10000 - displayarea which is the 1000px of the control not occupied
        /// by user drawing
        /// </summary>
        public const Int32 USER_SCROLL_RANGE = USER_SCROLL_MAX - USER_SCROLL_LARGE_CHANGE;
        /// <summary>
        /// The minimum value allowed for the Time Scroll Bar (H Scroll Bar)  - do not set below 1
        /// </summary>
        public const Int32 TIME_SCROLL_MIN = 1;
        /// <summary>
        /// The maximum value allowed for the Time Scroll Bar (H Scroll Bar) - should not be set above 100000
        /// </summary>
        public const Int32 TIME_SCROLL_MAX = 100000;
        /// <summary>
        /// The amount the time scrollbar changes when a LargeChange action is triggered
        /// </summary>
        public const Int32 TIME_SCROLL_LARGE_CHANGE = 4000;
        /// <summary>
        /// The amount the time scrollbar changes when a SmallChange action is triggered
        /// </summary>
        public const Int32 TIME_SCROLL_SMALL_CHANGE = 200;

        #endregion constant properties

        #region private fields

        /// <summary>
        /// Logger for this class
        /// </summary>
        private static readonly ILog _logger =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        //User Scroll (i.e. Vertical Scroll) and associated values

        /// <summary>
        /// The current value of the user scroll bar
        /// </summary>
        private Int32 _userScrollerValue;

        //ZoomSlider and associated values

        /// <summary>
        /// The current value of the zoom slider
        /// </summary>
        private Int32 _zoomSliderValue;

        //Time Scroll values

        /// <summary>
        /// The time scroller value calculated dependent upon curently selected day and day count, and last scrolled value
        /// </summary>
        private Int32 _timeScrollerValue;
        /// <summary>
        /// The amount the time scroller value changes by on a LargeChange event
        /// </summary>
        private Int32 _timeScrollerLargeChange;
        /// <summary>
        /// The amount the time scroller value changes by on a SmallChange event
        /// </summary>
        private Int32 _timeScrollerSmallChange;

        //Size of display area - used for most calculations

        /// <summary>
        /// The width (in actual pixels) of the display area
        /// </summary>
        private Int32 _displayWidth;
        /// <summary>
        /// The height (in actual pixels) of the display area
        /// </summary>
        private Int32 _displayHeight;

        /// <summary>
        /// The current day width (i.e. zoom level in actual hard pixel terms)
        /// </summary>
        private Int32 _dayWidth;

        //Virtual Extents - used to calculate Start and End Indexes

        /// <summary>
        /// The virtual start day being displayed - can be negative if the earliest day is not rendered
        /// </summary>
        private Double _virtualDayExtentLeft;
        /// <summary>
        /// The last virtual day being displayed - can be more than the DayCount of the data if the last day is not rendered
        /// </summary>
        private Double _virtualDayExtentRight;

        /// <summary>
        /// Storage of the DataDocument for use within ViewController
        /// </summary>
        private readonly DataDocument _dataDocument;

        /// <summary>
        /// Y Distance currently offset from the usual calculated Start Row pixel location.
        /// </summary>
        private Single _offsetY;

        //Store last central location of each direction to enable next/prev calculations - also cut down value change events

        /// <summary>
        /// _lastCentreUserLocation temporary store of last user row
        /// </summary>
        private int _lastCentreUserLocation;
        /// <summary>
        /// _lastCentreDayLocation temporary store of last day row
        /// </summary>
        private int _lastCentreDayLocation;

        #endregion private fields

        #region constructors

        /// <summary>
        /// Provides constructor to load the datadocument as a local copy
        /// </summary>
        /// <param name="dataDocument"></param>
        public ViewController(DataDocument dataDocument)
        {
            _dataDocument = dataDocument;
        }

        #endregion constructors

        #region zoom/scroll setup methods

        /// <summary>
        /// Method to determine the DrawMode based on day width
        /// </summary>
        /// <param name="width"></param>
        /// <returns></returns>
        public static DrawMode DetermineDrawMode(Int32 width)
        {
            // Day widths come only from the zoom slider as multiples of 15, so the bands work out
            // as: zoom 1 to 3 (15 to 45 px) is Normal, zoom 4 to 13 (60 to 195 px) is
            // DayMonthTime, and zoom 14 and up (210 px and over) is TimeOnly.
            if (width > 205) //time only
            {
                return DrawMode.TimeOnly;
            }

            if (width > 206) //day and month
            {
                return DrawMode.DayAndMonth;
            }

            if (width > 53) //Day/Month/Time start
            {
                return DrawMode.DayMonthTime;
            }

            return DrawMode.Normal; //Day/Month/Time standard
        }

        /// <summary>
        /// Initialise all current variables to definitive RESET state
        /// </summary>
        /// <param name="displayWidth">The width available to render to</param>
        public void InitialiseToDefaultState(Int32 displayWidth)
        {
            _timeScrollerLargeChange = TIME_SCROLL_LARGE_CHANGE;
            _timeScrollerSmallChange = TIME_SCROLL_SMALL_CHANGE;
            _lastCentreUserLocation = 0;
            _lastCentreDayLocation = 0;
            CurrentDrawMode = DrawMode.Normal;
            _dayWidth = 15;
            // The stored scroller and zoom values are set to -1, which a real scroller never
            // reports. The next SetAbsolute call is then never skipped by its "value changed"
            // check, even when it passes the same value the control shows.
            _timeScrollerValue = -1;
            _zoomSliderValue = -1;
            _userScrollerValue = -1;
            _displayWidth = displayWidth;
            // fire the reset events
            if (TimeScrollerLargeChangeEvent != null)
            {
                // These events go out in the same order as a zoom change (large change, small
                // change, value, zoom). Handlers that set a scrollbar's Value after its range can
                // rely on that order.
                TimeScrollerLargeChangeEvent(this, new ValueEventArgs(_timeScrollerLargeChange));
            }
            if (TimeScrollerSmallChangeEvent != null)
            {
                TimeScrollerSmallChangeEvent(this, new ValueEventArgs(_timeScrollerSmallChange));
            }
            if (TimeScrollerValueEvent != null)
            {
                TimeScrollerValueEvent(this, new ValueEventArgs(TIME_SCROLL_MIN));
            }
            if (ZoomSliderValueEvent != null)
            {
                ZoomSliderValueEvent(this, new ValueEventArgs(ZOOM_SLIDER_MIN));
            }
            if (UserScrollerValueEvent != null)
            {
                // Subscribers are sent the minimum positions, not the -1 sentinels stored above.
                UserScrollerValueEvent(this, new ValueEventArgs(0));
            }
        }

        /// <summary>
        /// Sets the display size to adjust according to ControlTimeline size
        /// </summary>
        /// <param name="displayWidth">The width of the panel that the ControlTimeline will fit within</param>
        /// <param name="displayHeight">The height of the panel the ControlTimeline will fit within</param>
        public void SetDisplaySize(Int32 displayWidth, Int32 displayHeight)
        {
            try
            {
                //check the displayWidth is greater than display escape value
                if (displayWidth > 0)
                {
                    _displayWidth = displayWidth;

                    Int32 lastStoredScrollTimeValue = _timeScrollerValue;
                    // The value is cleared before being passed back in. Without this,
                    // SetAbsoluteTimeScrollerValue would see an unchanged value and return early,
                    // and the visible day range would keep the old width.
                    _timeScrollerValue = -1;

                    //trigger calculation of valid scrolltime value
                    SetAbsoluteTimeScrollerValue(lastStoredScrollTimeValue);
                }

                //check the display height is greater than display escape value
                if (displayHeight > 0)
                {
                    _displayHeight = displayHeight;

                    //trigger recalculation of user-scroll value
                    Int32 lastStoredScrollUserValue = _userScrollerValue;
                    // Same trick for the vertical scroller: clearing the stored value forces the
                    // row indexes to be recalculated for the new height.
                    _userScrollerValue = -1;
                    SetAbsoluteUserScrollerValue(lastStoredScrollUserValue);
                }
            }
            catch (Exception e)
            {
                // A failure is logged and not rethrown, so a resize can never take the host form
                // down. The view may then hold partly updated values.
                _logger.Error(e);
            }
        }

        /// <summary>
        /// In Single Day Mode use to adjust sliders such that any current centre day is finds that day again centred (as closely as possible)
        /// </summary>
        /// <returns></returns>
        public void SetSingleDayAdjustment(bool toRight)
        {
            Single virtualCentreDay = GetCentreDay();

            if (toRight == true)
            {
                // Moving the centre by half a day per call means two calls step one whole day.
                virtualCentreDay += 0.5F;
            }
            else
            {
                virtualCentreDay -= 0.5F;
            }

            //call individual adjustments that make up the overall adjust
            SetCentreDay(virtualCentreDay);
        }

        /// <summary>
        /// Adjust the user scrollbar to advance to the next/previous user row
        /// </summary>
        /// <param name="toBottom"></param>
        public void SetSingleUserAdjustment(Boolean toBottom)
        {
            Int32 newScrollValue = _userScrollerValue;

            try
            {
                // This is the pixel height of all rows minus the visible row area below the day
                // header, i.e. how far the rows can scroll.
                Int32 totalNeededScrollerHeight = (_dataDocument.UserCount * ControlTimeline.CELL_HEIGHT) - (_displayHeight - ControlTimeline.DAY_HEADER_HEIGHT);
                    //need to display X rows over a total height space of available height
                Int32 changeRatio = ControlTimeline.CELL_HEIGHT * USER_SCROLL_MAX / totalNeededScrollerHeight;

                if (toBottom == true)
                {
                    newScrollValue += changeRatio;
                }
                else
                {
                    newScrollValue -= changeRatio;
                }

                //call individual adjustments that make up the overall adjust
                SetAbsoluteUserScrollerValue(BoundsCheckUserScrollValue(newScrollValue));
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Sets the user scroller value directly.  Used by fully exposed ControlTimeline wrapper
        /// method to signal that a user scroll values has been forced by code having external knowledge
        /// </summary>
        /// <param name="scrollValue">New scroll value to set</param>
        public void SetAbsoluteUserScrollerValue(Int32 scrollValue)
        {
            //Have a scrollvalue of 0 to 10000
            //effectively need to scrolldown to row n

            //need to work out actual user offsets to start at and number to draw
            Single usersAfterMoveOffset;
            try
            {
                // An unchanged value does nothing and raises no event. This stops a scrollbar's
                // own change event, echoed back here, from recalculating again.
                if (scrollValue != _userScrollerValue)
                {
                    _userScrollerValue = scrollValue;

                    Int32 totalNeededScrollerHeight = (_dataDocument.UserCount * ControlTimeline.CELL_HEIGHT) - (_displayHeight - ControlTimeline.DAY_HEADER_HEIGHT);

                    // The value is divided by 9000 (max minus large change), because the thumb
                    // takes up 1000 units and a scrollbar's Value never goes past 9000. So 4500
                    // scrolls half of the total height and 9000 reaches the last row.
                    usersAfterMoveOffset = totalNeededScrollerHeight * (Single)_userScrollerValue / (USER_SCROLL_MAX - USER_SCROLL_LARGE_CHANGE);

                    //effectively need to scrolldown to row n
                    if (totalNeededScrollerHeight > 0)
                    {
                        // The first row is the one partly covered by the scroll offset, and it is
                        // drawn from its top.
                        StartRowIndex = (Int32)Math.Floor(usersAfterMoveOffset / ControlTimeline.CELL_HEIGHT);
                        // OffsetY is zero or negative: the part of the first row that has scrolled
                        // above the header. For example, an offset of 2.5 rows gives StartRowIndex
                        // 2 and OffsetY of minus half a row height.
                        _offsetY = (Int32)((StartRowIndex * ControlTimeline.CELL_HEIGHT) - usersAfterMoveOffset); //will be negative number

                        // Ceiling takes in a bottom row that is only partly visible. The clamp
                        // below keeps this below UserCount.
                        EndRowIndex = (Int32)Math.Ceiling(((Double)usersAfterMoveOffset + _displayHeight - ControlTimeline.DAY_HEADER_HEIGHT) / ControlTimeline.CELL_HEIGHT);
                    }
                    else
                    {
                        //smaller than a single screen, show whole set and reset associated values
                        StartRowIndex = 0;
                        // With zero users this gives EndRowIndex -1, so the range from start to
                        // end is empty.
                        EndRowIndex = _dataDocument.UserCount - 1;
                        _offsetY = 0;
                    }

                    //keep the start index within bounds
                    if (StartRowIndex < 0)
                    {
                        StartRowIndex = 0;
                    }

                    //keep the end index within bounds
                    if (EndRowIndex >= _dataDocument.UserCount)
                    {
                        EndRowIndex = _dataDocument.UserCount - 1;
                    }

                    //Don't fire the event unless needed and has subscription
                    if (UserScrollerValueEvent != null)
                    {
                        // The event is raised before the data document is told, so a scrollbar
                        // handler sees the new value first.
                        UserScrollerValueEvent(this, new ValueEventArgs(_userScrollerValue));
                    }

                    //calculate central location for datadocument use
                    UpdateDataDocumentLocation();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Sets the time scroller value directly. Used by fully exposed ControlTimeline methods to adjust the
        /// ViewController when changed by external direction
        /// </summary>
        /// <param name="scrollValue">the new time scroller value to set</param>
        public void SetAbsoluteTimeScrollerValue(Int32 scrollValue)
        {
            Double afterScrollDayValue;
            try
            {
                // Same early-return rule as the user scroller: only a real change recalculates and
                // raises the event.
                if (scrollValue != _timeScrollerValue)
                {
                    _timeScrollerValue = scrollValue;

                    // Maps the scroller to a centre day. 0 to 96000 (with large change 4000)
                    // covers day 0 to DayCount-1. For example, with 101 days, a value of 48000
                    // gives day 50.
                    afterScrollDayValue = (Double)scrollValue * (_dataDocument.DayCount - 1) / (TIME_SCROLL_MAX - _timeScrollerLargeChange);
                        //scroller range is TIME_SCROLL_MIN 1 to TIME_SCROLL_MAX 100,000 whereas days are 1 to dateRange().Days allow over 1000 days

                    //calculate start and end day
                    _virtualDayExtentLeft = afterScrollDayValue - ((Double)_displayWidth / (_dayWidth * 2));
                    _virtualDayExtentRight = afterScrollDayValue + ((Double)_displayWidth / (_dayWidth * 2));
                    CalculateXLimitsFromVirtualExtents();

                    //calculate central location for datadocument use
                    UpdateDataDocumentLocation();

                    if (TimeScrollerValueEvent != null)
                    {
                        TimeScrollerValueEvent(this, new ValueEventArgs(_timeScrollerValue));
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Sets the zoom slider value directly. Used by fully exposed ControlTimeline wrapper methods
        /// to adjust ViewController when changed by external direction
        /// </summary>
        /// <param name="zoomValue">the new zoom slider value to set</param>
        public void SetAbsoluteZoomSliderValue(Int32 zoomValue)
        {
            try
            {
                if (zoomValue != _zoomSliderValue)
                {
                    _zoomSliderValue = zoomValue;

                    //keep the day width from before the zoom
                    Int32 previousDayWidth = _dayWidth;

                    //Set new dayWidth
                    _dayWidth = _zoomSliderValue * 15;
                    //Trigger mode change as necessary
                    CurrentDrawMode = DetermineDrawMode(_dayWidth);

                    Double mouseOriginX = ZoomOriginX;

                    //limit the mouse position to the last rendered day
                    Double afterZoomOriginValTest = (_dataDocument.DayCount - _virtualDayExtentLeft) * previousDayWidth;
                    if (mouseOriginX > afterZoomOriginValTest)
                    {
                        mouseOriginX = afterZoomOriginValTest;
                    }
                    // When the view starts before day 1 and the mouse is over that empty lead-in,
                    // the anchor moves to the left extent's pixel distance.
                    if (_virtualDayExtentLeft < 1 && (mouseOriginX / previousDayWidth) + _virtualDayExtentLeft < 1)
                    {
                        //mouseOriginx needs to be = virtualExtentLeft in pixels
                        mouseOriginX = Math.Abs(_virtualDayExtentLeft) * previousDayWidth;
                    }

                    //calculate position of scroll after zoom
                    Double beforeZoomDayCount = (Double)_displayWidth / previousDayWidth;
                    Double showableDayCount = (Double)_displayWidth / _dayWidth;
                    // The fraction of the width to the left of the mouse. It sets how the gained
                    // or lost days are shared between the two sides.
                    Double mouseOriginXFractionalValue = mouseOriginX / _displayWidth; //should be 0<=v<=1
                    // Worked example: width 1500, old width 15 px (100 days), new width 30 px (50
                    // days), mouse at 300 px gives fraction 0.2 and a change of -50 days. Left
                    // moves by +10 and right by -40, so the day under the mouse stays under the
                    // mouse (left+20 before, left+10+10 after).
                    Double afterZoomChangeVal = mouseOriginXFractionalValue * (showableDayCount - beforeZoomDayCount);
                    Double beforeZoomChangeVal = (1 - mouseOriginXFractionalValue) * (showableDayCount - beforeZoomDayCount);

                    //spread the change in visible days either side of the mouse position
                    _virtualDayExtentLeft -= afterZoomChangeVal;
                    _virtualDayExtentRight += beforeZoomChangeVal;

                    //set the time scroller value - this is actually the position on the scroller not the position behind the scroller
                    Double zoomPosAfter = (_virtualDayExtentLeft + _virtualDayExtentRight) / 2;
                    // Step sizes shrink with zoom using integer division. For example, zoom 3
                    // gives a small change of 66 and a large change of 1333, and zoom 100 gives 2
                    // and 40.
                    _timeScrollerSmallChange = TIME_SCROLL_SMALL_CHANGE / _zoomSliderValue;
                    _timeScrollerLargeChange = TIME_SCROLL_LARGE_CHANGE / _zoomSliderValue;
                    // Reverse of the scroller-to-day mapping. It uses the new large change set
                    // above, and it is held at 1 or above so a view centred before day 0 still maps
                    // to a valid scroller position.
                    _timeScrollerValue = (Int32)Math.Max(zoomPosAfter * (TIME_SCROLL_MAX - _timeScrollerLargeChange) / (_dataDocument.DayCount - 1), TIME_SCROLL_MIN);

                    if (TimeScrollerLargeChangeEvent != null)
                    {
                        TimeScrollerLargeChangeEvent(this, new ValueEventArgs(_timeScrollerLargeChange));
                    }
                    if (TimeScrollerSmallChangeEvent != null)
                    {
                        TimeScrollerSmallChangeEvent(this, new ValueEventArgs(_timeScrollerSmallChange));
                    }
                    if (TimeScrollerValueEvent != null)
                    {
                        TimeScrollerValueEvent(this, new ValueEventArgs(_timeScrollerValue));
                    }
                    if (ZoomSliderValueEvent != null)
                    {
                        ZoomSliderValueEvent(this, new ValueEventArgs(_zoomSliderValue));
                    }

                    //this comes after the events to ensure the xStart/endDays are updated
                    CalculateXLimitsFromVirtualExtents();
                    //calculate central location for datadocument use
                    UpdateDataDocumentLocation();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// In Single Day Mode use to determine which day is the centre day and return it
        /// </summary>
        /// <returns>Floating point value indicating the day in the centre of the view</returns>
        public Single GetCentreDay()
        {
            return (Single)(_virtualDayExtentLeft + _virtualDayExtentRight) / 2F;
        }

        /// <summary>
        /// In Single Day Mode must find the specific day you want in the centre and use this method to find it
        /// </summary>
        /// <param name="targetVirtualCentre">Floating point value indicating the day you want to be centre for display</param>
        public void SetCentreDay(Single targetVirtualCentre)
        {
            try
            {
                // A target outside 0 to DayCount is ignored and the view stays as it is.
                if (targetVirtualCentre >= 0 && targetVirtualCentre < _dataDocument.DayCount)
                {
                    //total scrollrange / (daycount - 1) * targetvirtualDay
                    Int32 afterMoveTimeScrollerVal = (Int32)(targetVirtualCentre * (TIME_SCROLL_MAX - _timeScrollerLargeChange)) / Math.Max(_dataDocument.DayCount - 1, 1);

                    // Held between 1 and 100000, so the raised value is always inside the
                    // scrollbar's range.
                    _timeScrollerValue = Math.Min(Math.Max(afterMoveTimeScrollerVal, TIME_SCROLL_MIN), TIME_SCROLL_MAX);
                    _virtualDayExtentLeft = targetVirtualCentre - ((Double)_displayWidth / ((Double)_dayWidth * 2));
                    _virtualDayExtentRight = targetVirtualCentre + (Double)_displayWidth / ((Double)_dayWidth * 2);
                    CalculateXLimitsFromVirtualExtents();
                    if (TimeScrollerValueEvent != null)
                    {
                        TimeScrollerValueEvent(this, new ValueEventArgs(_timeScrollerValue));
                    }

                    //calculate central location for datadocument use
                    UpdateDataDocumentLocation();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Used by ControlTimeline to signal that some X or Y panning has occured. Uses the x and y 
        /// values to calculate much like the setAbsolute methods
        /// </summary>
        /// <param name="xPixels">The amount the panel needs to X pan by (supplied in pixels)</param>
        /// <param name="yPixels">The amount the panel needs to Y pan by (supplied in pixels)</param>
        public void SetPixelAdjustment(Int32 xPixels, Int32 yPixels)
        {
            Double centreDay;
            Boolean noYPixels;

            try
            {
                //x section - only pan while there are days left to show in that direction
                if ((xPixels < 0 && _virtualDayExtentLeft > 1) || (xPixels > 0 && _virtualDayExtentRight <= _dataDocument.DayCount))
                {
                    //move both extents
                    _virtualDayExtentLeft += xPixels / (Single)_dayWidth;
                    _virtualDayExtentRight += xPixels / (Single)_dayWidth;

                    centreDay = (_virtualDayExtentLeft + _virtualDayExtentRight) / 2; //get us back to after scroll value

                    // Same mapping as after a zoom, held at 1 or above.
                    Double afterMoveTimeScrollerVal = (Int32)Math.Max(centreDay * (TIME_SCROLL_MAX - _timeScrollerLargeChange) / (_dataDocument.DayCount - 1), TIME_SCROLL_MIN);
                    _timeScrollerValue = (Int32)afterMoveTimeScrollerVal;

                    CalculateXLimitsFromVirtualExtents();

                    //the y section updates the datadocument itself when there is any y panning
                    noYPixels = yPixels == 0;
                    // When there is also a y movement, the y branch below goes through
                    // SetAbsoluteUserScrollerValue, which updates the document. Calling it here as
                    // well would send a second update for the same pan.
                    if (noYPixels)
                    {
                        UpdateDataDocumentLocation();
                    }

                    if (TimeScrollerValueEvent != null)
                    {
                        // The extra flag passes on whether this pan had no vertical part.
                        TimeScrollerValueEvent(this, new ValueEventArgs(_timeScrollerValue, noYPixels));
                    }
                }

                //y section
                if (yPixels != 0)
                {
                    Int32 newScrollValue = _userScrollerValue;

                    //total needed scroller
                    Int32 totalNeededScrollerHeight = (_dataDocument.UserCount * ControlTimeline.CELL_HEIGHT) - (_displayHeight - ControlTimeline.DAY_HEADER_HEIGHT);

                    //change ratio for row to scroll value
                    Int32 changeRatio = yPixels * USER_SCROLL_MAX / totalNeededScrollerHeight;

                    newScrollValue += changeRatio;
                    SetAbsoluteUserScrollerValue(BoundsCheckUserScrollValue(newScrollValue));
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Ensures the supplied user scroll value is within bounds
        /// </summary>
        /// <param name="newScrollValue">value to be checked</param>
        /// <returns>scroll value not exceeding maximum or less than minimum for that, modifies to be within bounds if required</returns>
        public static int BoundsCheckUserScrollValue(int newScrollValue)
        {
            //limit max size
            if (newScrollValue > USER_SCROLL_RANGE)
            {
                newScrollValue = USER_SCROLL_RANGE;
            }

            //check if less than zero then show zero
            if (newScrollValue < USER_SCROLL_MIN)
            {
                newScrollValue = USER_SCROLL_MIN;
            }

            return newScrollValue;
        }

        /// <summary>
        /// Ensures the supplied zoom value is within bounds
        /// </summary>
        /// <param name="newZoomValue">value to be checked</param>
        /// <returns>zoom value not exceeding maximum or less than minimum for that, modifies to be within bounds if required</returns>
        public static int BoundsCheckZoomValue(int newZoomValue)
        {
            if (newZoomValue > ZOOM_SLIDER_MAX)
            {
                newZoomValue = ZOOM_SLIDER_MAX;
            }
            if (newZoomValue < ZOOM_SLIDER_MIN)
            {
                newZoomValue = ZOOM_SLIDER_MIN;
            }
            return newZoomValue;
        }

        /// <summary>
        /// Ensures the supplied time scroll value is within bounds
        /// </summary>
        /// <param name="newScrollValue">value to be checked</param>
        /// <returns>time scroll value not exceeding maximum or less than minimum for that, modifies to be within bounds if required</returns>
        public static int BoundsCheckTimeScrollValue(int newScrollValue)
        {
            if (newScrollValue > TIME_SCROLL_MAX)
            {
                newScrollValue = TIME_SCROLL_MAX;
            }

            if (newScrollValue < TIME_SCROLL_MIN)
            {
                newScrollValue = TIME_SCROLL_MIN;
            }
            return newScrollValue;
        }

        /// <summary>
        /// Provides a common method that is called whenever anything is likely to alter the users/days start (initial viewing position) index - 
        /// updates to do required calculation of start/end times and positions/indexes
        /// </summary>
        private void UpdateDataDocumentLocation()
        {
            // Integer division of the pixel widths here, then the result is stored as a float.
            float totalUsers = _displayWidth / _dayWidth;

            //calculate central location for data document use, doc needs new update call each move
            Single centreUserLocation = (StartRowIndex + EndRowIndex) / 2;
            Single centreDayLocation = GetCentreDay();
            Single viewableUsers = _displayHeight / ControlTimeline.CELL_HEIGHT;

            //Check values have changed and then update doc
            if ((Int32)centreUserLocation != _lastCentreUserLocation || (Int32)centreDayLocation != _lastCentreDayLocation)
            {
                _dataDocument.UpdateCurrentLocation(GetCentreDay(), centreUserLocation, totalUsers, viewableUsers);
                _lastCentreUserLocation = (Int32)centreUserLocation;
                _lastCentreDayLocation = (Int32)centreDayLocation;
            }
        }

        /// <summary>
        /// Sets the start/end indexes base on virtual extents
        /// </summary>
        private void CalculateXLimitsFromVirtualExtents()
        {
            //calculate start and end indexes
            StartDayIndex = (Int32)Math.Floor(_virtualDayExtentLeft);
            if (StartDayIndex < 0)
            {
                StartDayIndex = 0;
            }

            // Ceiling takes in a partly visible day at the right. With extents past the data, the
            // clamp keeps the index at DayCount-1.
            EndDayIndex = (Int32)Math.Ceiling(_virtualDayExtentRight);
            if (EndDayIndex >= _dataDocument.DayCount)
            {
                EndDayIndex = _dataDocument.DayCount - 1;
            }

            // OffsetX is zero or negative: the pixels of the first drawn day that fall to the left
            // of the view. For example, a left extent of 4.4 at 30 px per day gives day 4 and an
            // offset of -12. When the start is clamped to 0 while the extent is negative, the
            // offset becomes positive and day 0 begins inside the view.
            OffsetX = (Int32)((StartDayIndex - _virtualDayExtentLeft) * DayWidth);
        }

        #endregion zoom/scroll setup methods
    }
}
