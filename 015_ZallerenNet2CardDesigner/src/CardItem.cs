/*
 * Draws the card background as a rounded rectangle that sits behind the other items. On screen it
 * paints an offset shadow first, then fills the whole rounded shape with the border colour,
 * narrows the clip to the rounded inner area and fills that with a colour or a bitmap. The
 * inherited list of settable properties is cut down so size, position, units, aspect, fill mode
 * and deletion cannot be set, and the geometry properties are hidden from the property grid.
 * PrintDraw moves and resizes the card using app-setting offsets, draws it without the shadow,
 * then puts the saved geometry back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;

using log4net;



namespace Zalleren.Net2.CardDesigner
{
    public class CardItem : ImageItem
    {
        /// <summary>
        /// Builds on the base list, which CanSet consults by property name, so each removal here
        /// turns that property off for the card while IgnoreHandling is switched on.
        /// </summary>
        protected override void InitialiseCanSetList()
        {
            base.InitialiseCanSetList();

            _canSetList.Remove(PropertyType.MaintainAspect.ToString());
            _canSetList.Remove(PropertyBehaviour.IgnoreZoom.ToString());
            _canSetList.Remove(PropertyType.Height.ToString());
            _canSetList.Remove(PropertyType.ImageFill.ToString());
            _canSetList.Remove(PropertyType.LocationX.ToString());
            _canSetList.Remove(PropertyType.LocationY.ToString());
            _canSetList.Remove(PropertyType.Width.ToString());
            _canSetList.Add(PropertyBehaviour.IgnoreHandling.ToString());
            _canSetList.Remove(PropertyType.UnitX.ToString());
            _canSetList.Remove(PropertyType.UnitY.ToString());
            // The card stays behind the items on it (CardDocument.AddDisplayItem and ChangeZOrder
            // stop at an item that is not MOVEABLE) and is not cut, copied or deleted.
            _canSetList.Remove(PropertyBehaviour.MOVEABLE.ToString());
            _canSetList.Remove(PropertyBehaviour.Delete.ToString());
        }

        public CardItem()
        {
            _borderStyle = DashStyle.Solid;
            _originIndex = -1;
            _foreColour = Color.White;
        }



        /// <summary>
        /// Unit positions are measured from the centre of the work area, and the pixel result
        /// includes zoom: a work area 800 px wide, a value that converts to 20 px and zoom 0.5 give
        /// (400 + 20) * 0.5 = 210. HandleSetProperty then stores the unit value. Every other
        /// property type goes to the base class.
        /// </summary>
        public override bool SetUnitProperty(PropertyType type, string value)
        {
            switch (type)
            {
                case PropertyType.UnitX:
                    // A value that is not a number makes float.Parse throw, and nothing here
                    // catches it.
                    float fx = float.Parse(value);
                    _locationXPx = (((Size)MainHandler.Config.GetWorkArea()).Width / 2 + Config.ConvertUnits(MainHandler.Config.ActiveUnitType,
                        Config.UnitType.pixel, fx)) * _zoomScale;
                    HandleSetProperty(fx, ref _displayLocationXUn, PropertyType.UnitX);
                    break;

                case PropertyType.UnitY:
                    float fy = float.Parse(value);
                    _locationYPx = (((Size)MainHandler.Config.GetWorkArea()).Height / 2 + Config.ConvertUnits(MainHandler.Config.ActiveUnitType,
                        Config.UnitType.pixel, fy)) * _zoomScale;
                    HandleSetProperty(fy, ref _displayLocationYUn, PropertyType.UnitY);
                    break;

                default:
                    return base.SetUnitProperty(type, value);
            }

            return true;
        }

        
        /// <summary>
        /// Left empty so no base border is drawn, because DrawContent paints the border as a filled
        /// rounded shape.
        /// </summary>
        protected override void DrawBorder(Graphics dc)
        {
        }

        /// <summary>
        /// Leaves only the rounded inner area drawable. The ring between that area and a rectangle
        /// 69 px larger on each side (hence +138 to width and height) is excluded from the current
        /// clip.
        /// </summary>
        protected override void SetupClipRegion(Graphics dc)
        {
            // The corner radius scales with zoom: 14 px at zoom 1.0, 7 px at 0.5.
            int rounding = RoundInt(_zoomScale * (float)14);
            using (Region region = new Region(RoundRect(new Rectangle(RoundInt(_locationXPx + _borderSizePx), RoundInt(_locationYPx + _borderSizePx),
                    RoundInt(_widthPx - 2 * _borderSizePx), RoundInt(_heightPx - 2 * _borderSizePx)), rounding)))
            {
                using (Region origRegion = new Region(new Rectangle(LocationX - 69, LocationY - 69,
                        Width + 138, Height + 138)))
                {
                    origRegion.Exclude(region);
                    dc.ExcludeClip(origRegion);
                }
            }
        }

        /// <summary>
        /// Order matters: shadow, then border, then clip, then inner fill, so the fill covers all
        /// but a band of _borderSizePx along each edge. Exceptions are logged and not rethrown.
        /// </summary>
        protected override void DrawContent(Graphics dc)
        {
            int rounding = RoundInt(_zoomScale * (float)14);
            Bitmap tiledBitmap = null;
            // Saved so the finally block can undo the ExcludeClip done by SetupClipRegion, even
            // when drawing fails.
            Region startRegion = dc.Clip;
            try
            {
                // The shadow is the card shape moved 13 px right and down. It is drawn first so
                // the card covers all of it except the offset strip, and it is left out of prints.
                if (!_printView)
                {
                    GraphicsPath graphicsPath = RoundRect(new Rectangle(RoundInt((float)(_locationXPx) + 13),
                        RoundInt((float)(_locationYPx) + 13), Width, Height), rounding);
                    dc.FillPath(Brushes.SlateGray, graphicsPath);
                    graphicsPath.Dispose();
                }
                // With a zero border this step is skipped, and the inner fill then covers the
                // whole card.
                if (_borderSizePx != 0)
                {
                    using (SolidBrush myBrush = new SolidBrush(_borderColour))
                    {
                        GraphicsPath graphicsPath = RoundRect(new Rectangle(LocationX, LocationY, Width, Height), rounding);
                        dc.FillPath(myBrush, graphicsPath);
                        graphicsPath.Dispose();
                    }
                }

                // Set only after the shadow and border are drawn, because both lie partly outside
                // the clipped area.
                SetupClipRegion(dc);

                if (_sourceBitmap == null)
                {
                    using (Brush colourBrush = GetColourBrush())
                    {
                        // Width and height subtract the border twice, so every edge keeps a
                        // visible border band.
                        dc.FillRectangle(colourBrush, new Rectangle(RoundInt(_locationXPx + _borderSizePx), RoundInt(_locationYPx + _borderSizePx),
                            RoundInt(_widthPx - 2 * _borderSizePx), RoundInt(_heightPx - 2 * _borderSizePx)));
                    }
                }
                else
                {
                    // A fill value with no case here draws no inner fill.
                    switch (_imageFill)
                    {
                        case ImageFillType.Stretch:
                            // Stretch and Tile subtract 2 * BorderSize from the size, like the
                            // colour fill, which subtracts _borderSizePx twice.
                            DrawBitmap(dc, _sourceBitmap, new Rectangle(RoundInt(_locationXPx + _borderSizePx),
                                RoundInt(_locationYPx + _borderSizePx), RoundInt(_widthPx - 2 * (float)BorderSize),
                                RoundInt(_heightPx - 2 * (float)BorderSize)), new Rectangle(0, 0, _sourceBitmap.Width,
                                _sourceBitmap.Height));
                            break;

                        case ImageFillType.Zoom:
                            {
                                float x, y;
                                // x and y are the margins that keep the bitmap's aspect; the
                                // position shifts by them and the size shrinks by two of each.
                                GetZoomOffsets(out x, out y, _sourceBitmap, _borderSizePx);
                                DrawBitmap(dc, _sourceBitmap, new Rectangle(RoundInt(_locationXPx + _borderSizePx + x),
                                     RoundInt(_locationYPx + _borderSizePx + y), RoundInt(_widthPx - 2 * (float)BorderSize - 2 * x),
                                     RoundInt(_heightPx - 2 * (float)BorderSize - 2 * y)), new Rectangle(0, 0, _sourceBitmap.Width,
                                     _sourceBitmap.Height));
                                break;
                            }

                        case ImageFillType.Tile:
                            // The tiled bitmap is built for this draw and disposed straight after
                            // use.
                            tiledBitmap = GetTiledImage();
                            DrawBitmap(dc, tiledBitmap, new Rectangle(RoundInt(_locationXPx + _borderSizePx),
                                RoundInt(_locationYPx + _borderSizePx), RoundInt(_widthPx - 2 * (float)BorderSize),
                                RoundInt(_heightPx - 2 * (float)BorderSize)), new Rectangle(0, 0, tiledBitmap.Width,
                                tiledBitmap.Height));
                            tiledBitmap.Dispose();

                            break;
                    }

                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
            finally
            {
                dc.Clip = startRegion;
            }
        }


        /// <summary>
        /// Arcs of diameter 2r are centred on the corners of the rectangle inset by r, so each arc
        /// meets the outer edges. GraphicsPath joins them with straight sides. For (0,0,100,60)
        /// with r = 14, the inset is (14,14,72,32) and the bottom-right arc's bounds are
        /// (72,32,28,28), which reach x = 100 and y = 60. The caller owns the returned path.
        /// </summary>
        public static GraphicsPath RoundRect(Rectangle rectangle, int roundRadius)
        {
            //generate a box that is an inset from the rectangle by the radius of the corner
            //the arcs are taken from the edges of the respective corners
            Rectangle insetRect = Rectangle.Inflate(rectangle, -roundRadius, -roundRadius);

            GraphicsPath path = new GraphicsPath();
            path.StartFigure();
            path.AddArc(RoundBounds(insetRect.Right, insetRect.Bottom, roundRadius), 0, 90);
            path.AddArc(RoundBounds(insetRect.Left, insetRect.Bottom, roundRadius), 90, 90);
            path.AddArc(RoundBounds(insetRect.Left, insetRect.Top, roundRadius), 180, 90);
            path.AddArc(RoundBounds(insetRect.Right, insetRect.Top, roundRadius), 270, 90);
            path.CloseFigure();

            return path;
        }

        /// <summary>
        /// A square of side 2 * rounding centred on (x, y).
        /// </summary>
        private static Rectangle RoundBounds(int x, int y, int rounding)
        {
            return new Rectangle(x - rounding, y - rounding, 2 * rounding, 2 * rounding);
        }

        /// <summary>
        /// The region sits at the origin rather than the card's position, and the caller owns it.
        /// </summary>
        public override Region GetPrintRegion()
        {
            GraphicsPath path = RoundRect(new Rectangle(0, 0, Width, Height), RoundInt(_zoomScale * 14));
            Region region = new Region(path);
            path.Dispose();
            return region;
        }

        /// <summary>
        /// Temporarily replaces the geometry fields so Draw renders the print layout. Example:
        /// printOffsetX = 5 and widthExpansion = 3 on a 300 px wide card draw it at x = 5 and 303
        /// px wide. Each setting is optional and defaults to 0. All parsing happens before any
        /// field is changed.
        /// </summary>
        public override void PrintDraw(Graphics dc)
        {
            _printView = true;

            float locationXPx = _locationXPx;
            float locationYPx = _locationYPx;
            float heightPx = _heightPx;
            float widthPx = _widthPx;

            Rectangle offset = new Rectangle(0, 0, 0, 0);

            if (ConfigurationManager.AppSettings["printOffsetX"] != null)
                offset.X = int.Parse(ConfigurationManager.AppSettings["printOffsetX"]);
            if (ConfigurationManager.AppSettings["printOffsetY"] != null)
                offset.Y = int.Parse(ConfigurationManager.AppSettings["printOffsetY"]);
            if (ConfigurationManager.AppSettings["widthExpansion"] != null)
                offset.Width = int.Parse(ConfigurationManager.AppSettings["widthExpansion"]);
            if (ConfigurationManager.AppSettings["heightExpansion"] != null)
                offset.Height = int.Parse(ConfigurationManager.AppSettings["heightExpansion"]);

            _widthPx += offset.Width;

            // Location is set, not shifted, so the print starts at the offset wherever the card
            // sits on screen.
            _locationXPx = offset.X;
            _locationYPx = offset.Y;
            _heightPx += offset.Height;

            // _printView is true during this call, so DrawContent skips the shadow.
            Draw(dc);

            _widthPx = widthPx;
            _locationXPx = locationXPx;
            _locationYPx = locationYPx;
            _heightPx = heightPx;

            _printView = false;
        }

        /// <summary>
        /// Hidden from the property grid, but the getter still returns the base value.
        /// </summary>
        [Browsable(false)]
        public override int LocationX { get { return base.LocationX; } }

        [Browsable(false)]
        public override int LocationY { get { return base.LocationY; } }

        [Browsable(false)]
        public override int Height { get { return base.Height; } }

        [Browsable(false)]
        public override int Width { get { return base.Width; } }

        [Browsable(false)]
        public override DashStyle BorderStyle { get { return base.BorderStyle; } }

        [Browsable(false)]
        public override string ShapeType { get { return base.ShapeType; } }

        [Browsable(false)]
        public override float DisplayHeight { get { return base.DisplayHeight; } }

        [Browsable(false)]
        public override int Transparency { get { return base.Transparency; } }

        [Browsable(false)]
        public override float DisplayWidth { get { return base.DisplayWidth; } }

        [Browsable(false)]
        public override float DisplayLocationX { get { return base.DisplayLocationX; } }

        [Browsable(false)]
        public override float DisplayLocationY { get { return base.DisplayLocationY; } }

        /// <summary>
        /// Records exceptions caught in DrawContent.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
