using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Reflection;
using log4net;
using Zalleren.ApplicationShared;
using Zalleren.Net2.CardDesigner.Properties;
using Language = Zalleren.ApplicationShared.Language;

namespace Zalleren.Net2.CardDesigner
{
    public abstract partial class BaseItem : GlobalizedObject, IDisposable
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Fields
        protected const int GRAB_SIZE_PX = 6;

        /// <summary>
        ///  Only used for a new ID to encourage creation of default unique ids
        /// </summary>
        private static int _idCounter = 0;
        protected const int DEFAULT_BORDER_SIZE = 1;
        protected const int DEFAULT_WIDTH_PX = 20;
        protected const int DEFAULT_HEIGHT_PX = 20;
        public const float NO_ZOOM_SCALE = 1.0f;
        /// <summary>
        /// All devices the designer will run on are 96 dpi
        /// </summary>
        public const float DPI = 96f;
        protected const int MINIMUM_DIMENSION_PX = 4;
        protected const int NO_CARD_INDEX = -1;
        public CardReference _cardReference;
        protected Color _foreColour;
        protected Color _backColour;
        protected float _zoomScale;
        protected float _widthPx;
        protected float _heightPx;
        protected float _locationXPx;
        protected float _locationYPx;
        protected float _borderSizePx;
        protected int _fontAscentHeightPx;
        protected float _displayWidthUn;
        protected float _displayHeightUn;
        protected float _displayLocationXUn;
        protected float _displayLocationYUn;
        protected float _displayBorderSizeUn;
        /// <summary>
        /// Location is actually an offset from the top left of the card
        /// </summary>
        protected int _originIndex;

        /// <summary>
        /// Stores those properties that are allowed to be set
        /// </summary>
        protected List<string> _canSetList;

        /// <summary>
        /// Physical rectangular area not including the border size, except for ellipes where the borders line must fall in middle of the real ellipse location
        /// </summary>
        protected Rectangle _visibleRect;

        /// <summary>
        /// Contains a rectangle for each grab location to determine if a mouse click hits it or not
        /// </summary>
        protected Rectangle[] _grabRect;
        protected DashStyle _borderStyle;
        protected Color _borderColour;
        protected int _labelId;
        protected int _transparency;

        /// <summary>
        /// The MFC label property list for a given Item contains a shape offering, and as the CardDesigner internally uses the WinForms Enums for Shapes, they're the same.
        /// </summary>
        protected Shape _shapeType;
        protected bool _printView;
        protected bool _locked;
        protected string _text;
        protected GrabType _grabType;

        /// <summary>
        /// Provide a unique id for each item in a card page.  This is to prevent the selection count from incrementing for items that
        /// overlap
        /// </summary>
        protected int _id;
        
        //Flag to note whether the undoStack may be notified, 
        //this speeds up multiproperty/colour setting that calls SetProperty/SetColour multiple times (when it is handled by the ApplyProperty/Colour method overrides)
        protected bool _enableNotification;
        #endregion

        #region Properties
        [Browsable(false)]
        public CardReference CardRef
        {
            // A null reference yields a fresh CardReference on each read, so changes made through
            // it are not kept.
            get { return _cardReference == null ? new CardReference() : _cardReference; }
            set { _cardReference = value; }
        }

        [Category("Style")]
        public virtual int Transparency
        {
            get { return _transparency; }
            set { SetProperty(PropertyType.Transparency, value.ToString()); }
        }

        [Category("Size")]
        public virtual float DisplayWidth
        {
            get { return _displayWidthUn; }
            set { SetUnitProperty(PropertyType.Width, value.ToString()); }
        }

        [Category("Size")]
        public virtual float DisplayHeight
        {
            get { return _displayHeightUn; }
            set { SetUnitProperty(PropertyType.Height, value.ToString()); }
        }

        [Category("Size")]
        public virtual float DisplayLocationX
        {
            get { return _displayLocationXUn; }
            set { SetUnitProperty(PropertyType.LocationX, value.ToString()); }
        }

        [Category("Size")]
        public virtual float DisplayLocationY
        {
            get { return _displayLocationYUn; }
            set { SetUnitProperty(PropertyType.LocationY, value.ToString()); }
        }

        [Category("Style")]
        public virtual Color BackColour
        {
            get { return _backColour; }
            set { SetProperty(PropertyType.BackColour, value.ToArgb().ToString()); }
        }

        [Category("Style")]
        public virtual Color ForeColour
        {
            get { return _foreColour; }
            set { SetProperty(PropertyType.ForeColour, value.ToArgb().ToString()); }
        }

        [Category("Border")]
        public virtual Color BorderColour
        {
            get { return _borderColour; }
            set { SetProperty(PropertyType.BorderColour, value.ToArgb().ToString()); }
        }

        [Category("Border")]
        public virtual float DisplayBorderSize
        {
            get { return _displayBorderSizeUn; }
            set { SetUnitProperty(PropertyType.BorderSize, value.ToString()); }
        }

        [Category("Border")]
        public virtual DashStyle BorderStyle
        {
            get { return _borderStyle; }
            set { SetProperty(PropertyType.BorderStyle, value.ToString()); }
        }

        [Category("Style")]
        public bool Locked
        {
            get { return _locked; }
            set { SetProperty(PropertyType.Locked,value.ToString()); }
        }

        /// <summary>
        /// This cast to an int should never be done as a return for a property. It is only ever required for the serialisation process.
        /// </summary>
        [Browsable(false)]
        public virtual int Width
        {
            get { return RoundInt(_widthPx); }
            set { SetProperty(PropertyType.Width, value.ToString()); }
        }
        
        [Browsable(false)]
        public virtual int Height
        {
            get { return RoundInt(_heightPx); }
            set { SetProperty(PropertyType.Height, value.ToString());}
        }

        [Browsable(false)]
        public virtual int LocationX
        {
            get { return RoundInt(_locationXPx); }
            set { SetProperty(PropertyType.LocationX, value.ToString()); }
        }

        [Browsable(false)]
        public virtual int LocationY
        {
            get { return RoundInt(_locationYPx); }
            set { SetProperty(PropertyType.LocationY, value.ToString()); }
        }

        [Browsable(false)]
        public int ID
        {
            get { return _id; }
        }

        [Browsable(false)]
        public PointF LocationF
        {
            get { return new PointF(_locationXPx, _locationYPx); }
        }

        #endregion
        #region Properties not useable by external callers or inheritors
        /// <summary>
        /// Border sizes are not resizeable by the user, so there is no point rounding them, they are kept as whole ints
        /// </summary>
        [Browsable(false)]
        protected virtual int BorderSize
        {
            get { return RoundInt(_borderSizePx); }
        }

        [Browsable(false)]
        protected int GrabSize
        {
            get { return GRAB_SIZE_PX; }
        }
        #endregion
        #region Events

        private CardEventHandler _itemEventHandler;
        private event CardEventHandler _itemEvent
        {
            add
            {
                CardEventHandler oldValue, newValue;
                do
                {
                    oldValue = _itemEventHandler;
                    newValue = (CardEventHandler)System.Delegate.Combine(oldValue, value);
                } while (oldValue !=
                    System.Threading.Interlocked.CompareExchange(
                        ref _itemEventHandler, newValue, oldValue));
            }
            remove
            {
                CardEventHandler oldValue, newValue;
                do
                {
                    oldValue = _itemEventHandler;
                    newValue = (CardEventHandler)System.Delegate.Remove(oldValue, value);
                } while (oldValue !=
                         System.Threading.Interlocked.CompareExchange(
                             ref _itemEventHandler, newValue, oldValue));
            }
        }
        #endregion

        public void UpdateUnitType(Config.UnitType oldUnitType, Config.UnitType newUnitType)
        {
            _displayBorderSizeUn = (float)Math.Round(Config.ConvertUnits(oldUnitType, newUnitType, _displayBorderSizeUn), 2);
            _displayLocationXUn = (float)Math.Round(Config.ConvertUnits(oldUnitType, newUnitType, _displayLocationXUn), 2);
            _displayLocationYUn = (float) Math.Round(Config.ConvertUnits(oldUnitType, newUnitType, _displayLocationYUn), 2);
            _displayWidthUn = (float) Math.Round(Config.ConvertUnits(oldUnitType, newUnitType, _displayWidthUn), 2);
            _displayHeightUn = (float)Math.Round(Config.ConvertUnits(oldUnitType, newUnitType, _displayHeightUn), 2);
        }

        public virtual int GetFontHeight()
        {
            return _fontAscentHeightPx;
        }

        public void SetGrabType(GrabType type)
        {
            _grabType = type;
            RaiseEvent(new CardEventArgs(CardEventType.InvalidateRectangle, GetVisibleRect()));
        }

        public Rectangle GetVisibleRect()
        {
            return _visibleRect;
        }

        /// <summary>
        /// Display values are read before the scale changes and written back afterwards, so the
        /// unit values stay fixed and the pixel fields are recomputed for the new zoom. Each write
        /// goes through SetUnitProperty, which parses the float's string form again.
        /// </summary>
        public virtual void SetZoomScale(float scale)
        {
            // The first invalidation clears the area at the old zoom and the last one paints the
            // area at the new zoom; dropping either leaves stale pixels or an undrawn item.
            RaiseEvent(new CardEventArgs(CardEventType.InvalidateRectangle, GetVisibleRect()));
            var locX = DisplayLocationX;
            var locY = DisplayLocationY;
            var height = DisplayHeight;
            var width = DisplayWidth;
            var bs = DisplayBorderSize;
            // Pixel sizes are scaled together first, so a size the new zoom rejects still matches it.
            var ratio = scale / _zoomScale;
            _widthPx *= ratio;
            _heightPx *= ratio;
            _borderSizePx *= ratio;
            _zoomScale = scale;
            DisplayWidth = width;
            DisplayHeight = height;
            DisplayLocationX = locX;
            DisplayLocationY = locY;
            DisplayBorderSize = bs;
            UpdateRectDimensions();
            RaiseEvent(new CardEventArgs(CardEventType.InvalidateRectangle, GetVisibleRect()));
        }

        /// <summary>
        /// Default implemention of PrintDraw just calls the virtual Draw method.
        /// </summary>
        /// <param name="dc">The print graphics to draw upon</param>
        public virtual void PrintDraw(Graphics dc)
        {
            // Pixel location is shifted to be relative to the card origin only for this draw and
            // restored afterwards, so drawing code can stay the same for screen and print. If Draw
            // throws, the shifted location and the print flag are not restored.
            _printView = true;
            //Update the Location of the item to keep it in relative position on the card
            var locY = _locationYPx;
            var locX = _locationXPx;
            
            // _cardReference is used directly here rather than CardRef, so a null card reference
            // throws instead of falling back to a new CardReference.
            _locationXPx = _locationXPx - _cardReference.Location(_originIndex).X;
            _locationYPx = _locationYPx - _cardReference.Location(_originIndex).Y;
            Draw(dc);
            _locationXPx = locX;
            _locationYPx = locY;
            _printView = false;
        }

        /// <summary>
        /// Takes the transparency percentage and converts it to an alpha byte value, setting the alpha value for the colour given (applyTo)
        /// </summary>
        /// <param name="transparency"></param>
        /// <param name="colour"></param>
        /// <returns></returns>
        protected Color ApplyTransparency(int transparency, Color colour)
        {
            var argb = colour.ToArgb();
            if (_transparency != 100)
            {
                // Alpha scales from 0 to 188 as transparency goes from 0 to 99. Example: 50 gives
                // 50*188/100 = 94, shifted into the top byte as 0x5E000000.
                var alpha = (_transparency * 188 / 100) << 24;//bitwise shift operation to convert the datatype to an integer representation of the macro colour i.e. 0XAARRGGBB
                argb &= 0x00FFFFFF;//Clear the bytes of the alpha channel of the colour
                argb |= alpha;//OR the colour with the new alpha channel value
            }
            return Color.FromArgb(argb);
        }
        
        /// <summary>
        /// Draws the content of the item, then its border and its grabs
        /// </summary>
        /// <param name="dc"></param>
        public virtual void Draw(Graphics dc)
        {
            //First draw the specifics of each item
            DrawContent(dc);
            DrawBorder(dc);
            DrawGrab(dc);
        }

        protected virtual void DrawBorder(Graphics dc)
        {
            Pen pen = null;
            if (_borderStyle == DashStyle.Custom)
                _borderStyle = DashStyle.Solid;
            if (BorderSize != 0)
            {
                // The pen is one pixel wider than the border size, and any Custom dash style is
                // forced to Solid first because no custom pattern is set on the pen.
                pen = new Pen(_borderColour) {Width = RoundInt(_borderSizePx + DEFAULT_BORDER_SIZE), DashStyle = _borderStyle};
            }
            else if (_printView == false)
            {
                pen = new Pen(Color.LightGray) {DashStyle = DashStyle.Dot, Width = DEFAULT_BORDER_SIZE};
            }

            if (pen != null)
            {
                if (_shapeType == Shape.Rectangle)
                {
                    // The drawn shape is inset by the border size and shrunk by the same amount;
                    // dividing by DEFAULT_BORDER_SIZE (1) leaves the value unchanged.
                    dc.DrawRectangle(pen, new Rectangle(RoundInt(_locationXPx + _borderSizePx / DEFAULT_BORDER_SIZE), RoundInt(_locationYPx + _borderSizePx / DEFAULT_BORDER_SIZE), RoundInt(_widthPx - _borderSizePx), RoundInt(_heightPx - _borderSizePx)));
                }
                else//Ellipse
                {
                    dc.DrawEllipse(pen, new Rectangle(RoundInt(_locationXPx + _borderSizePx / DEFAULT_BORDER_SIZE), RoundInt(_locationYPx + _borderSizePx / DEFAULT_BORDER_SIZE), RoundInt(_widthPx - _borderSizePx), RoundInt(_heightPx - _borderSizePx)));
                }
                pen.Dispose();
            }
        }

        /// <summary>
        /// Determines how to draw the grab based upon the grab enum passed in - draws in the colour and size specified in 
        /// the current devicemacro item.config template.
        /// </summary>
        /// <param name="dc">Graphics object to draw the grab with</param>
        protected virtual void DrawGrab(Graphics dc)
        {
            Brush brush = null;
            switch (_grabType)
            {
                case GrabType.SingleSelect:
                    brush = new SolidBrush(Color.FromArgb(MainHandler.Config.GrabSingleColour));
                    break;
                case GrabType.AddSelect:
                    brush = new SolidBrush(Color.FromArgb(MainHandler.Config.GrabAddColour));
                    break;
                case GrabType.Highlight:
                    brush = new SolidBrush(Color.Red);
                    break;
            } 
            if (brush != null)
            {
                // Grabs are never drawn in print view. In that case the brush is created but not
                // disposed.
                if (_printView == false)
                {
                    DrawGrabNodes(brush, dc);
                    brush.Dispose();
                }
            }
        }

        /// <summary>
        /// Draws the nodes on each Grab, defaults to drawing all nodes so that it is still fully implementable in subclasses
        /// </summary>
        /// <param name="brush">The brush to draw with</param>
        /// <param name="dc">The current graphics to draw to</param>
        protected virtual void DrawGrabNodes(Brush brush, Graphics dc)
        {
            // A locked item shows a lock image at the top-left corner instead of a grab node, so
            // that corner gets no hit rectangle and cannot start a resize.
            if (_locked == false)
            {
                DrawGrabNode(LocationX - GrabSize / 2, LocationY - GrabSize / 2, brush, dc, GrabRect.TopLeft);
            }
            else
            {
                var locked = Resources.Locked6;
                dc.DrawImage(locked, LocationX - GrabSize / 2, LocationY - GrabSize / 2);
            }
            
            // Only five nodes plus the top-left one are drawn; TopCentre and BottomCentre keep
            // whatever rectangle they last had, empty by default.
            DrawGrabNode(LocationX + Width - GrabSize / 2, LocationY - GrabSize / 2, brush, dc, GrabRect.TopRight);
            DrawGrabNode(LocationX + Width - GrabSize / 2, LocationY + Height / 2  - GrabSize /2, brush, dc, GrabRect.RightCentre);
            DrawGrabNode(LocationX - GrabSize / 2, LocationY + Height - GrabSize / 2, brush, dc, GrabRect.BottomLeft);
            DrawGrabNode(LocationX + Width - GrabSize / 2, LocationY + Height - GrabSize / 2, brush, dc, GrabRect.BottomRight);
            DrawGrabNode(LocationX - GrabSize / 2, LocationY + Height / 2 - GrabSize / 2, brush, dc, GrabRect.LeftCentre);
        }

        /// <summary>
        /// Draws the grab rect passed, and ensures that the rectangle is kept up to date for the current zoom level
        /// </summary>
        /// <param name="x">The x coordinate to centre the grab at pixels unscaled</param>
        /// <param name="y">The y coordinate to centre the grab at pixels unscaled</param>
        /// <param name="brush">The brush to draw with</param>
        /// <param name="dc">The current graphics to draw to</param>
        /// <param name="rectType">The Rectangle to store the created grab positon</param>
        protected void DrawGrabNode(int x, int y, Brush brush, Graphics dc, GrabRect rectType)
        {
            Rectangle grabRect = new Rectangle(x, y, GrabSize, GrabSize);
            // The hit rectangle is stored while drawing, so IntersectGrabRect only reflects the
            // position from the last Draw.
            _grabRect[(int) rectType] = grabRect;
            dc.FillRectangle(brush, grabRect);
        }

        /// <summary>
        /// Returns which point is inside of this Item's grab rectangle
        /// </summary>
        /// <param name="point">Point to check</param>
        /// <returns>grabrect that the point is in</returns>
        public GrabRect IntersectGrabRect(Point point)
        {
            // Slots are checked in enum order and the first one containing the point wins, so
            // where nodes overlap on a tiny item the lower enum value is chosen.
            var rect = GrabRect.None;
            for (var i = 0; i < _grabRect.GetLength(0); ++i)
            {
                if (_grabRect[i].Contains(point))
                {
                    rect = (GrabRect) i;
                    break;
                }
            }
            return rect;
        }

        public BaseItem()
        {
            InitialiseCanSetList();
            //Width Height auto initialise to 0
            _displayWidthUn = 0;
            _displayHeightUn = 0;

            //Location auto initialises to 0,0
            _displayLocationXUn = 0;
            _displayLocationYUn = 0;
            _locationXPx = 0;
            _locationYPx = 0;

            _foreColour = Color.Empty;
            _backColour = Color.Empty;

            _borderColour = Color.White;
            _borderSizePx = 0;
            _displayBorderSizeUn = 0;
            _borderStyle = DashStyle.Solid;

            _labelId = 0;
            _text= string.Empty;

            _transparency = 100;
            _originIndex = 0;

            _locked = false;

            _shapeType = Shape.Rectangle;
            _printView = false;

            _zoomScale = NO_ZOOM_SCALE;

            _widthPx = DEFAULT_WIDTH_PX;
            _heightPx = DEFAULT_HEIGHT_PX;

            // One slot per GrabRect value, None included; None is never drawn, so its slot stays
            // empty.
            _grabRect = new Rectangle[Enum.GetValues(typeof(GrabRect)).Length];
            _grabType = GrabType.None;
            // Ids increase per constructed item over the process lifetime and are not reused; the
            // counter is not thread safe.
            _id = _idCounter++;
            _enableNotification = true;
        }
        /// <summary>
        /// Initialises the item with the allowed properties that can be set
        /// </summary>
        protected virtual void InitialiseCanSetList()
        {
            _canSetList = new List<string>();
            // Distinct: an alias name gives the same value again, and one Remove must take it out.
            foreach (PropertyType type in Enum.GetValues(typeof (PropertyType)).Cast<PropertyType>().Distinct())
            {
                _canSetList.Add(type.ToString());
            }
            _canSetList.Add(PropertyBehaviour.Fixed.ToString());
            _canSetList.Add(PropertyBehaviour.RightJustified.ToString());
            // The behaviours every item has unless a subclass removes them: cut, copy and delete,
            // the stacking moves, printing, zoom and locked contents.
            _canSetList.Add(PropertyBehaviour.Delete.ToString());
            _canSetList.Add(PropertyBehaviour.MOVEABLE.ToString());
            _canSetList.Add(PropertyBehaviour.MOVEABLESIZEABLE.ToString());
            _canSetList.Add(PropertyBehaviour.ShowinPrint.ToString());
            _canSetList.Add(PropertyBehaviour.IgnoreZoom.ToString());
            _canSetList.Add(PropertyBehaviour.LockedContents.ToString());
        }
        /// <summary>
        /// Returns true if the item allows setting of the targetted property
        /// </summary>
        /// <param name="property">Target Property to check</param>
        /// <returns>Is the targetted property allowed to be set</returns>
        public virtual bool CanSet(string property)
        {
            return _canSetList.Contains(property);
        }

        /// <summary>
        /// Fast method of rounding to an int
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        protected int RoundInt(float val)
        {
            return (int)Math.Round(val);
        }

        /// <summary>
        /// Clones this actual object
        /// </summary>
        /// <returns></returns>
        public BaseItem Clone()
        {
            // Clone needs a public parameterless constructor on the runtime type. It copies every
            // PropertyType through its display-unit form, so locked or unsettable properties on
            // the new item follow SetProperty's rules.
            var item = (BaseItem) Activator.CreateInstance(GetType());
            
            // The card reference is set before the properties because SetUnitProperty measures
            // locations from CardRef's origin.
            item.CardRef = CardRef;

            foreach (PropertyType type in Enum.GetValues(typeof(PropertyType)).Cast<PropertyType>().Distinct())
            {
                var value = GetUnitProperty(type);
                item.SetUnitProperty(type, value);
            }
            return item;
        }
        
        /// <summary>
        /// Copies a property from one item to another, only if it has a non null nor default value.
        /// </summary>
        /// <param name="type">The type or property to copy</param>
        /// <param name="sourceItem">The item to copy the property from</param>
        protected void CopyPropertyIfNotEmpty(PropertyType type, BaseItem sourceItem)
        {
            var value = sourceItem.GetProperty(type);
            // Only an empty string is skipped; zero, default colours and false are copied like any
            // other value.
            if (value.Equals(string.Empty) == false) 
            {
                SetProperty(type, value);
            }
        }

        /// <summary>
        /// Handles setting any type of non-float/non-colour property, performing undostack pushing
        /// </summary>
        /// <typeparam name="ItemType">The type of value to check forr undostack purposes</typeparam>
        /// <param name="newValue">The new value for the item to hold</param>
        /// <param name="currentValue">The memory location of the variable that holds the value</param>
        /// <param name="type">The property type as a PropertyType enum</param>
        /// <returns></returns>
        protected bool HandleSetProperty<ItemType>(ItemType newValue, ref ItemType currentValue, PropertyType type)
        {
            // Values equal to the current one change nothing and raise no events. The undo event
            // keeps both new and old values as strings.
            if (newValue.Equals(currentValue) == false)
            {
                var undoEvent = new UndoEvent(type, newValue.ToString(), currentValue.ToString(), this);
                currentValue = newValue;
                DetermineUpdates(undoEvent);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles setting any type of float property, performing undostack pushing and card notification
        /// </summary>
        /// <param name="newValue">The float value to set the current value to be</param>
        /// <param name="currentValue">The variable storing the value to set</param>
        /// <param name="type">The propertytype of the value stored</param>
        /// <returns></returns>
        protected bool HandleSetProperty(float newValue, ref float currentValue, PropertyType type)
        {
            // Floats are compared after rounding to two places, so differences smaller than 0.005
            // raise no undo entry.
            var rounded = (float)Math.Round(newValue, 2);
            if (rounded.Equals(((float) Math.Round(currentValue, 2))) == false)
            {
                var undoEvent = new UndoEvent(type, rounded.ToString(), currentValue.ToString(), this);
                currentValue = rounded;
                DetermineUpdates(undoEvent);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Handles setting any colour property - performs undostack pushing
        /// </summary>
        /// <param name="newValue">The colour value to set the current value to be</param>
        /// <param name="colValue">The variable storing the value to set</param>
        /// <param name="type">The propertytype of the value stored</param>
        /// <returns></returns>
        protected bool HandleSetProperty(Color newValue, ref Color colValue, PropertyType type)
        {
            if (newValue.Equals(colValue) == false)
            {
                var undoEvent = new UndoEvent(type, newValue.ToArgb().ToString(), colValue.ToArgb().ToString(), this);
                colValue = newValue;
                DetermineUpdates(undoEvent);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Order matters: the old visible rect is captured before UpdateRectDimensions recalculates
        /// it, the new area is invalidated, the undo notification follows, and only then is the old
        /// area invalidated when it differs, so a move or resize repaints both where the item was
        /// and where it now is.
        /// </summary>
        protected void DetermineUpdates(UndoEvent undoEvent)
        {
            var visibleRect = _visibleRect;
            UpdateRectDimensions();
            RaiseEvent(new CardEventArgs(CardEventType.InvalidateRectangle, _visibleRect));
            // With notification disabled the item still redraws but pushes nothing to the undo
            // stack, so a multi-property apply can record one entry instead of one per field.
            if (_enableNotification)
            {
                RaiseEvent(new CardEventArgs(CardEventType.PropertiesChanged, undoEvent));
            }
            //if the rectangles are different the previous area is invalidated as well
            //this happens after the SETPROPERTY notification to avoid issues with multi-set properties and their double entry in the undostack
            if (visibleRect.Equals(_visibleRect) == false)
            {
                RaiseEvent(new CardEventArgs(CardEventType.InvalidateRectangle, visibleRect));
            }
        }

        public virtual Region GetPrintRegion()
        {
            Region region = null;
            switch (_shapeType)
            {
                case Shape.Ellipse:
                    var cardLoc = CardRef.Location(_originIndex);
                    var printGraphPath = new GraphicsPath();
                    printGraphPath.StartFigure();
                    // The ellipse X uses the unrounded pixel field while Y uses the rounded
                    // LocationY, so the two axes can round differently by half a pixel.
                    printGraphPath.AddEllipse(new Rectangle(RoundInt(_locationXPx - cardLoc.X - BORDER_PRINT_OFFSET), RoundInt(LocationY - cardLoc.Y - BORDER_PRINT_OFFSET), RoundInt(_widthPx + BORDER_PRINT_MOD), RoundInt(_heightPx + BORDER_PRINT_MOD)));
                    printGraphPath.CloseFigure();
                    region = new Region(printGraphPath);
                    printGraphPath.Dispose();
                    break;
                case Shape.Rectangle:
                default:
                    var cardLoc1 =  CardRef.Location(_originIndex);
                    region = new Region(new Rectangle(RoundInt(LocationX - cardLoc1.X - BORDER_PRINT_OFFSET), RoundInt(LocationY - cardLoc1.Y - BORDER_PRINT_OFFSET), RoundInt(_widthPx + BORDER_PRINT_MOD), RoundInt(_heightPx + BORDER_PRINT_MOD)));
                    break;
            }
            return region;
        }

        //
        // Property get methods
        public virtual string GetProperty(PropertyType type)
        {
            var propString = string.Empty;
            switch (type)
            {
                case PropertyType.OriginIndex:
                    propString = _originIndex.ToString();
                    break;
                case PropertyType.Text:
                    propString = _text.ToString();
                    break;
                case PropertyType.Locked:
                    propString = _locked.ToString();
                    break;
                case PropertyType.ForeColour:
                    propString = _foreColour.ToArgb().ToString();
                    break;
                case PropertyType.BackColour:
                    propString = _backColour.ToArgb().ToString();
                    break;
                case PropertyType.Transparency:
                    propString = _transparency.ToString();
                    break;
                case PropertyType.LabelId:
                    propString = _labelId.ToString();
                    break;
                case PropertyType.BorderColour:
                    propString = _borderColour.ToArgb().ToString();
                    break;
                case PropertyType.BorderSize:
                    propString = RoundInt(_borderSizePx).ToString();
                    break;
                case PropertyType.BorderStyle:
                    propString = _borderStyle.ToString();
                    break;
                case PropertyType.Width:
                    propString = Width.ToString();
                    break;
                case PropertyType.Height:
                    propString = Height.ToString();
                    break;
                case PropertyType.LocationX:
                    propString = LocationX.ToString();
                    break;
                case PropertyType.LocationY:
                    propString = LocationY.ToString();
                    break;
                default:
                    break;
            }
            return propString;
        }

        public virtual string GetUnitProperty(PropertyType type)
        {
            switch (type)
            {
                case PropertyType.LocationX:
                    return _displayLocationXUn.ToString();
                case PropertyType.LocationY:
                    return _displayLocationYUn.ToString();
                case PropertyType.Width:
                    return _displayWidthUn.ToString();
                case PropertyType.Height:
                    return _displayHeightUn.ToString();
                case PropertyType.BorderSize:
                    return _displayBorderSizeUn.ToString();
                default:
                    return GetProperty(type);
            }
        }

        /// <summary>
        /// Sets the value of a property that has been defined in standard (PIXELS) dimensions NOT favoured -- Usage discouraged
        /// </summary>
        /// <param name="type">Property to set</param>
        /// <param name="value">Property value</param>
        /// <returns></returns>
        public virtual bool SetUnitProperty(PropertyType type, string value)
        {
            // The origin is looked up from the current _originIndex before any change, so location
            // values are measured from the origin the item already has.
            var originLocation = CardRef.Location(_originIndex);
            switch (type)
            {
                case PropertyType.LocationX:
                {
                    // float.Parse throws on text that is not a number, unlike the TryParse calls
                    // in SetProperty, so callers must pass numeric strings for the five unit
                    // cases.
                    var val = float.Parse(value);
                    var v = Config.ConvertUnits(MainHandler.Config.ActiveUnitType, Config.UnitType.pixel, val * _zoomScale);
                    // The pixel field is written before HandleSetProperty compares the rounded
                    // unit value, so the pixel position can change even when no undo entry is
                    // raised.
                    _locationXPx = v + originLocation.X;
                    HandleSetProperty(val, ref _displayLocationXUn, PropertyType.LocationX);
                    break;
                }
                case PropertyType.LocationY:
                {
                    var val = float.Parse(value);
                    var v = Config.ConvertUnits(MainHandler.Config.ActiveUnitType, Config.UnitType.pixel, val * _zoomScale);
                    _locationYPx = v + originLocation.Y;
                    HandleSetProperty(val, ref _displayLocationYUn, PropertyType.LocationY);
                    break;
                }
                case PropertyType.Width:
                {
                    var val = float.Parse(value);
                    var v = Config.ConvertUnits(MainHandler.Config.ActiveUnitType, Config.UnitType.pixel, val * _zoomScale);
                    // Width and height must exceed four pixels after zoom and still leave room for
                    // the border; otherwise the value is dropped and the method still returns
                    // true.
                    if (v > MINIMUM_DIMENSION_PX && ValidBorder(v, _borderSizePx))
                    {
                        _widthPx = v;
                        HandleSetProperty(val, ref _displayWidthUn, PropertyType.Width);
                    }
                    break;
                }
                case PropertyType.Height:
                {
                    var val = float.Parse(value);
                    var v = Config.ConvertUnits(MainHandler.Config.ActiveUnitType, Config.UnitType.pixel, val * _zoomScale);
                    if (v > MINIMUM_DIMENSION_PX && ValidBorder(v, _borderSizePx))
                    {
                        _heightPx = v;
                        HandleSetProperty(val, ref _displayHeightUn, PropertyType.Height);
                    }
                    break;
                }
                case PropertyType.BorderSize:
                {
                    var val = float.Parse(value);
                    var v = Config.ConvertUnits(MainHandler.Config.ActiveUnitType, Config.UnitType.pixel, val * _zoomScale);
                    //Still allowing case of Zero border to work (this will ensure that _heightPx, and _widthPX are large enough)
                    if (ValidBorder(_heightPx, v) && ValidBorder(_widthPx, v))
                    {
                        _borderSizePx = v;
                        HandleSetProperty(val, ref _displayBorderSizeUn, PropertyType.BorderSize);    
                    }
                    break;
                }
                default:
                    // Non-dimensional properties are forwarded to SetProperty, so locking and the
                    // can-set list apply only to this path, not to the unit cases above.
                    return SetProperty(type, value);
            }
            return true;
        }

        /// <summary>
        /// This function implements the setting of a property by its enum and a string version of the value, this is used solely for the serialisation and deserialising of the device template
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual bool SetProperty(PropertyType type, string value)
        {
            var index = RoundInt(_originIndex);
            var someInt = 0;
            var someFloat = 0.0F;
            var bRval = false;
            // The return value is false only for a property type this switch does not handle;
            // parse failures and rejected values still return true.
            var handled = true;
            
            if (_locked && type != PropertyType.Locked)
            {
                return true;
            }
            if (CanSet(type.ToString()) == false)
            {
                return true;
            }

            switch (type)
            {
                case PropertyType.OriginIndex:
                    if (int.TryParse(value, out someInt))
                    {
                        HandleSetProperty(someInt, ref _originIndex, type);
                    }
                    break;
                case PropertyType.Text:
                    HandleSetProperty(value,ref _text, type);
                    break;
                case PropertyType.Locked:
                    if (Boolean.TryParse(value, out bRval))
                    {
                        HandleSetProperty(bRval, ref _locked, type);
                    }
                    break;
                case PropertyType.ForeColour:
                    // An empty string leaves the colour unchanged; any other text that is not an
                    // integer makes int.Parse throw.
                    if (value.Equals(string.Empty) == false)
                    {
                        var someColour = Color.FromArgb(int.Parse(value));
                        HandleSetProperty(someColour, ref _foreColour, type);
                    }
                    break;
                case PropertyType.BackColour:
                    if (value.Equals(string.Empty) == false)
                    {
                        var someColour = Color.FromArgb(int.Parse(value));
                        HandleSetProperty(someColour, ref _backColour, type);
                    }
                    break;
                case PropertyType.Transparency:
                    if (int.TryParse(value, out someInt))
                    {
                        // Transparency outside 0 to 100 is ignored without error.
                        if (someInt >= 0 && someInt <= 100)
                        {
                            HandleSetProperty(someInt, ref _transparency, type);
                        }
                    }
                    break;    
                case PropertyType.LabelId:
                    if (int.TryParse(value, out someInt))
                    {
                        HandleSetProperty(someInt, ref _labelId, type);
                    }
                    break;
                case PropertyType.BorderColour:
                    if (value.Equals(string.Empty) == false)
                    {
                        var someColour = Color.FromArgb(int.Parse(value));
                        HandleSetProperty(someColour, ref _borderColour, type);
                    }
                    break;
                case PropertyType.BorderSize:
                    if (float.TryParse(value, out someFloat))
                    {
                        if (ValidBorder(_widthPx, someFloat) && ValidBorder(_heightPx, someFloat))
                        {
                            _borderSizePx = someFloat;
                            // The stored pixel border is converted back to display units by
                            // dividing out the zoom and rounding to two places, keeping the pixel
                            // and unit fields in step.
                            var result = (float) Math.Round((Config.ConvertUnits(Config.UnitType.pixel, MainHandler.Config.ActiveUnitType, someFloat) /_zoomScale), 2);
                            HandleSetProperty(result, ref _displayBorderSizeUn, type);
                        }
                    }
                    break;
                case PropertyType.BorderStyle:
                    // Enum.IsDefined needs the exact member name, so a numeric string or one with
                    // different case is ignored.
                    if (Enum.IsDefined(typeof(DashStyle), value))
                    {
                        var dash = (DashStyle)Enum.Parse(typeof(DashStyle), value);
                        HandleSetProperty(dash, ref _borderStyle, type);
                    }
                    break;
                case PropertyType.Width:
                    if (float.TryParse(value, out someFloat))
                    {
                        // Pixel sizes of four or less are rejected, as are sizes too small for the
                        // current border.
                        if (someFloat > MINIMUM_DIMENSION_PX)
                        {
                            if (ValidBorder(someFloat, _borderSizePx))
                            {
                                _widthPx = someFloat;
                                var fResult = (float) Math.Round((Config.ConvertUnits(Config.UnitType.pixel, MainHandler.Config.ActiveUnitType, someFloat) /_zoomScale), 2);
                                HandleSetProperty(fResult, ref _displayWidthUn, type);
                            }
                        }
                    }
                    break;
                case PropertyType.Height:
                    if (float.TryParse(value, out someFloat))
                    {
                        if (someFloat > MINIMUM_DIMENSION_PX)
                        {
                            if (ValidBorder(someFloat, _borderSizePx))
                            {
                                _heightPx = someFloat;
                                var fResult = (float) Math.Round((Config.ConvertUnits(Config.UnitType.pixel, MainHandler.Config.ActiveUnitType, someFloat) / _zoomScale), 2);
                                HandleSetProperty(fResult, ref _displayHeightUn, type);
                            }
                        }
                    }
                    break;
                case PropertyType.LocationX:
                    if (float.TryParse(value, out someFloat))
                    {
                        // Setting an X location can move the item onto another origin of the card:
                        // the origin index is recalculated from the new pixel position first, and
                        // the display value is then measured from that new origin.
                        _locationXPx = someFloat;
                        //Update index as to support multi-origins
                        index = CardRef.GetOriginIndex(_locationXPx, _locationYPx);
                        // The origin change raises its own undo event before the location event,
                        // so one move can add two entries when it crosses origins.
                        HandleSetProperty(index, ref _originIndex, PropertyType.OriginIndex);
                        //Convert to unit value
                        var fResult = (float) Math.Round(Config.ConvertUnits(Config.UnitType.pixel, MainHandler.Config.ActiveUnitType, ((someFloat - CardRef.Location(_originIndex).X) / _zoomScale)), 2);
                        HandleSetProperty(fResult, ref _displayLocationXUn, PropertyType.LocationX);
                    }
                    break;
                case PropertyType.LocationY:
                    if (float.TryParse(value, out someFloat))
                    {
                        _locationYPx = someFloat;
                        //Update index as to support multi-origins
                        index = CardRef.GetOriginIndex(_locationXPx, _locationYPx);
                        HandleSetProperty(index, ref _originIndex, PropertyType.OriginIndex);
                        //Convert to unit value
                        var fResult = (float) Math.Round(Config.ConvertUnits(Config.UnitType.pixel, MainHandler.Config.ActiveUnitType, ((someFloat - CardRef.Location(_originIndex).Y) / _zoomScale)), 2);
                        HandleSetProperty(fResult, ref _displayLocationYUn, PropertyType.LocationY);
                    }
                    break;
                default:
                    handled = false;
                    break; 
            }
            return handled;
        }
        /// <summary>
        /// Returns the item label text from the language dictionary, used for status text display
        /// </summary>
        /// <returns>The label text, if that exists</returns>
        public virtual string GetLabelText()
        {
            if (_labelId != 0)
            {
                return Language.GetText(_labelId);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// If user sets the border thickness so large the object is say 2 pixels wide or high, the drawn border is reduced and looks wrong
        /// </summary>
        protected bool ValidBorder(float dimension, float border)
        {
            // A border is valid only when BORDER_FACTOR times its width is strictly less than the
            // dimension, which keeps a visible interior; a dimension of zero never passes.
            return (BORDER_FACTOR * border) < dimension;
        }

        /// <summary>
        /// Visible rect is the item bounds grown by half a grab plus one pixel on every side, so
        /// invalidating it also repaints the grab nodes drawn around the corners. Example: location
        /// (10,10), size 20x20, grab 6 gives a rect at (6,6) sized 28x28.
        /// </summary>
        protected void UpdateRectDimensions()
        {
            _visibleRect.Location = new Point(LocationX - GrabSize / 2 - 1, LocationY - GrabSize / 2 - 1);
            _visibleRect.Width = Width + GrabSize + (1 << 1);
            _visibleRect.Height = Height + GrabSize + (1 << 1);
        }
        
        
        /// <summary>
        /// A switch to allow an individual item to override a particular particular copied property if they want to keep their own particular value.
        /// </summary>
        /// <param name="sourceItem"></param>
        public virtual void CopyFormat(BaseItem sourceItem)
        {
            CopyPropertyIfNotEmpty(PropertyType.BorderSize, sourceItem);
            CopyPropertyIfNotEmpty(PropertyType.BorderStyle, sourceItem);
            CopyPropertyIfNotEmpty(PropertyType.BorderColour, sourceItem);
            CopyPropertyIfNotEmpty(PropertyType.ForeColour, sourceItem);
            CopyPropertyIfNotEmpty(PropertyType.BackColour, sourceItem);
            CopyPropertyIfNotEmpty(PropertyType.LabelId, sourceItem);
            CopyPropertyIfNotEmpty(PropertyType.Height, sourceItem);
            CopyPropertyIfNotEmpty(PropertyType.Width, sourceItem);
            CopyPropertyIfNotEmpty(PropertyType.LocationX, sourceItem);
            CopyPropertyIfNotEmpty(PropertyType.LocationY, sourceItem);
            CopyPropertyIfNotEmpty(PropertyType.Transparency, sourceItem);
        }
        
        /// <summary>
        /// Sets whether the draw method will draw the border or not when called
        /// </summary>
        /// <param name="value"></param>
        public void SetPrintView(bool value)
        {
            _printView = value;
        }

        /// <summary>
        /// Subscribe method with built in checking to ensure unique registration of the event, saves any need for unnecessary -= calls before each +=
        /// </summary>
        /// <param name="handler"></param>
        public void SubscribeToCard(CardEventHandler handler)
        {
            var exists = false;
            if (_itemEventHandler != null)
            {
                var subscribedHandlers = _itemEventHandler.GetInvocationList();
                for (var i = 0; i < subscribedHandlers.Length; ++i)
                {
                    if (subscribedHandlers[i].Equals(handler))
                    {
                        exists = true;
                    }
                }
            }
            if (exists == false)
            {
                _itemEvent += handler;    
            }            
        }

        /// <summary>
        /// Unsubscribe method, saves havign to always check a call was required.
        /// </summary>
        /// <param name="handler"></param>
        public void UnsubscribeFromCard(CardEventHandler handler)
        {
            var exists = false;
            if (_itemEventHandler != null)
            {
                var subscribedHandlers = _itemEventHandler.GetInvocationList();
                for (var i = 0; i < subscribedHandlers.Length; ++i)
                {
                    if (subscribedHandlers[i].Equals(handler))
                    {
                        exists = true;
                    }
                }
            }
            if (exists)
            {
                _itemEvent -= handler;
            }
        }

        /// <summary>
        /// Raise an event to any subscriber with the passed in args
        /// </summary>
        /// <param name="args"></param>
        public void RaiseEvent(CardEventArgs args)
        {
            // Handlers run on the calling thread in subscription order; an exception from one
            // stops the rest.
            if (_itemEventHandler != null)
            {
                _itemEventHandler(this, args);
            }
        }

        /// <summary>
        /// Implements IDisposable, clearing all events ready to let the Garbage Collector arrive.
        /// </summary>
        public virtual void Dispose()
        {
            _itemEventHandler = null;
        }
        
        /// <summary>
        /// Draws the content within the borders and grabs, as some items share similar border and grab styles, 
        /// but have different content.
        /// </summary>
        /// <param name="dc">The graphic context upon which to draw</param>
        protected virtual void DrawContent(Graphics dc)
        { }

        /// <summary>
        /// Default no implemntation - if Item has resizable text, or multi-line text e.g. a Label, then resize according to that text
        /// </summary>
        public virtual void GotoLongestField()
        {}

        /// <summary>
        /// Default no implemntation - used to signify a refresh of live data needs to take place.
        /// </summary>
        public virtual void LiveDataChanged()
        {}

        public enum GrabRect
        {
            TopLeft,
            TopCentre,
            TopRight,
            BottomLeft,
            BottomCentre,
            BottomRight,
            LeftCentre,
            RightCentre,
            None,
            Top = TopCentre,
            Bottom = BottomCentre
        };

        public enum GrabType
        {
            None = 0,
            Highlight,
            SingleSelect,
            AddSelect,
            Primary,
            Secondary
        }

        public enum Shape
        {
            /// <summary>
            /// Note, the differece between a rectangle and an ellipse is only relevant for the outline drawn, not the area
            /// </summary>
            Ellipse = 300107,
            Rectangle = 300108
        }
    }
}
