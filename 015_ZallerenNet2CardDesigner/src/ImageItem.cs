/*
 * Shows a card item as a database picture, a cross placeholder, or a colour fill inside its
 * bounds. Setting ImageId through SetProperty runs SetupBitmap, which fills the shared
 * _sourceBitmap, _text and _missingImage fields from the image lookup or from a generated cross
 * bitmap. DrawContent later reads those fields. With no bitmap it paints the brush from
 * GetColourBrush; otherwise it draws the bitmap fitted, stretched or tiled through DrawBitmap,
 * which applies the item's transparency. Elliptical items are produced by narrowing the clip
 * before drawing, and the previous clip is restored afterwards.
 */
using DevComponents.DotNetBar;
using log4net;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;
using Zalleren.ApplicationShared;

namespace Zalleren.Net2.CardDesigner
{
  public class ImageItem : BaseItem
  {
    /// <summary>
    /// Used only by DrawContent to record drawing failures that it swallows.
    /// </summary>
    private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// A single space asks SetupBitmap for the black-cross placeholder instead of a lookup, while
    /// an empty string means no image at all.
    /// </summary>
    public const string DEFAULT_IMAGE_ID = " ";
    public const float IMAGE_CROSS_SIZE = 2f;

    /// <summary>
    /// Raw image id as last set; SetupBitmap branches on it being the placeholder id, empty, or a
    /// lookup key.
    /// </summary>
    protected string _imageId;
    protected GradientFillAngle _gradientFill;
    protected ImageFillType _imageFill;
    protected Image _imageData;
    /// <summary>
    /// Built by SetupBitmap; null makes DrawContent paint a colour fill instead of a bitmap.
    /// </summary>
    protected Bitmap _sourceBitmap;
    /// <summary>
    /// Stays true unless a database row was found, so DrawContent can hide placeholder and error
    /// crosses in print view.
    /// </summary>
    protected bool _missingImage;

    /// <summary>
    /// Properties removed here fail the CanSet check in SetProperty, so the designer cannot change
    /// them on this item type.
    /// </summary>
    protected override void InitialiseCanSetList()
    {
      base.InitialiseCanSetList();
      _canSetList.Remove(PropertyType.Anchor.ToString());
      _canSetList.Remove(PropertyType.BackColour.ToString());
      _canSetList.Remove(PropertyType.BorderColour.ToString());
      _canSetList.Remove(PropertyType.BorderSize.ToString());
      _canSetList.Remove(PropertyType.BorderStyle.ToString());
      _canSetList.Remove(PropertyType.Fit.ToString());
      _canSetList.Remove(PropertyType.Font.ToString());
      _canSetList.Remove(PropertyType.ForeColour.ToString());
      _canSetList.Remove(PropertyType.LastText.ToString());
    }

    ///<summary>
    /// The drawing shape of the Image - this can be elliptical or rectangular
    ///</summary>
    [TypeConverter(typeof(EnumFieldConverter))]
    [Category("Style")]
    public virtual string ShapeType
    {
      // Converts the stored enum value to its display name for the property grid.
      get { return EnumFieldConverter.ConvertIdToName(PropertyType.ShapeType, _shapeType).ToString(); }
      //Could throw an error here if the value cannot be converted to an id
      set
      {
        // Routes through SetProperty so the lock check, the CanSet filter and the enum validation
        // all apply to grid edits.
        string s = EnumFieldConverter.ConvertNameToId(PropertyType.ShapeType,
                                                      value.ToString()).ToString();
        SetProperty(PropertyType.ShapeType, s);
      }
    }

    ///<summary>
    /// The method in which the Image fills the item's area
    ///</summary>
    [TypeConverter(typeof(EnumFieldConverter))]
    [Category("Content")]
    public virtual string ImageFill
    {
      get { return EnumFieldConverter.ConvertIdToName(PropertyType.ImageFill, _imageFill).ToString(); }
      //Could throw an error here if the value cannot be converted to an id
      set
      {
        string s = EnumFieldConverter.ConvertNameToId(PropertyType.ImageFill, value.ToString()).ToString();
        SetProperty(PropertyType.ImageFill, s);
      }
    }

    ///<summary>
    /// The direction in which the colour gradient is to be drawn
    ///</summary>
    [TypeConverter(typeof(EnumFieldConverter))]
    [Category("Content")]
    public virtual string GradientFill
    {
      get { return EnumFieldConverter.ConvertIdToName(PropertyType.GradientFill, _gradientFill).ToString(); }
      //Could throw an error here if the value cannot be converted to an id
      set
      {
        string s = EnumFieldConverter.ConvertNameToId(PropertyType.GradientFill, value.ToString()).ToString();
        SetProperty(PropertyType.GradientFill, s);
      }
    }

    ///<summary>
    /// The id of the Image to display on the item's area
    ///</summary>
    [Editor(typeof(ImageEditor), typeof(UITypeEditor))]
    [Category("Content")]
    public virtual string ImageId
    {
      // Returns _text, which SetupBitmap sets to the looked-up image name, the LastText label, or
      // empty, rather than the raw _imageId.
      get { return _text; }
      set
      {
        // A null value is ignored, but an empty string is passed on and clears the image.
        if (value != null)
        {
          SetProperty(PropertyType.ImageId, value);
        }
      }
    }

    ///<summary>
    /// Constructor
    ///</summary>
    public ImageItem()
    {
      _imageId = string.Empty;
      _text = string.Empty;
      _sourceBitmap = null;
      // With no image yet, drawing falls back to the colour brush, so the fore colour starts as
      // the configured default image colour.
      _foreColour = Color.FromArgb(MainHandler.Config.DefaultImageColour);
      _shapeType = Shape.Rectangle;
      _imageFill = ImageFillType.Tile;
      _gradientFill = GradientFillAngle.Left_Right;
    }

    ///<summary>
    /// Returns a string representation of the specified public instance property
    ///</summary>
    public override string GetProperty(PropertyType type)
    {
      // The base class answers first; only properties it reports as empty are supplied here. Enum
      // values come back as names, e.g. ImageFill gives "Tile", which SetProperty accepts again.
      string value = base.GetProperty(type);
      if (value.Equals(string.Empty))
      {
        switch (type)
        {
          case PropertyType.ImageId:
            {
              value = _imageId;
              break;
            }
          case PropertyType.ShapeType:
            {
              value = _shapeType.ToString();
              break;
            }
          case PropertyType.ImageFill:
            {
              value = _imageFill.ToString();
              break;
            }
          case PropertyType.GradientFill:
            {
              value = _gradientFill.ToString();
              break;
            }
        }
      }
      return value;
    }

    ///<summary>
    /// Returns the text label for this item
    ///</summary>
    public override string GetLabelText()
    {
      // Priority is an explicit label id, then the LastText label when an image id is set, then
      // the shape's own text.
      string s = Language.GetText(PropertyType.ImageId);
      if (_labelId != 0)
      {
        s = Language.GetText(_labelId);
      }
      else if (!_imageId.Equals(string.Empty))
      {
        s = Language.GetText(PropertyType.LastText);
      }
      else
      {
        // The Shape value itself is used as the text id, so an ellipse gets the ellipse text and
        // every other shape the rectangle text.
        s = Language.GetText(_shapeType.Equals(Shape.Ellipse) ? (int)Shape.Ellipse : (int)Shape.Rectangle);
      }
      return s;
    }

    ///<summary>
    /// Draw the grab nodes for this item
    ///</summary>
    protected override void DrawGrabNodes(Brush brush, Graphics dc)
    {
      // Adds top and bottom centre nodes to the base nodes. For example, with _locationXPx 10 and
      // _widthPx 100 both sit at x 60 minus half the grab size.
      base.DrawGrabNodes(brush, dc);

      //Draw the top and bottom centre nodes
      DrawGrabNode(RoundInt(_locationXPx + _widthPx / 2.0f - GrabSize / 2),
                   RoundInt(_locationYPx - GrabSize / 2),
                   brush, dc, GrabRect.Top);
      DrawGrabNode(RoundInt(_locationXPx + _widthPx / 2.0f - GrabSize / 2),
                   RoundInt(_locationYPx + _heightPx - GrabSize / 2),
                   brush, dc, GrabRect.Bottom);
    }

    ///<summary>
    /// Sets the value of the specified property of this item
    /// returns false if the Property does not exist
    ///</summary>
    public override bool SetProperty(PropertyType type, string value)
    {
      // A locked item accepts only a change to Lock itself.
      if (_locked && type != PropertyType.Lock)
      {
        return false;
      }

      // Rejects the properties removed in InitialiseCanSetList.
      if (!CanSet(type.ToString()))
      {
        return false;
      }

      bool checkChanged = true;
      switch (type)
      {
        case PropertyType.ImageId:
          {
            // _imageId must be updated before SetupBitmap, because SetupBitmap reads it to choose
            // the placeholder, lookup or empty case.
            HandleSetProperty(value, ref _imageId, PropertyType.ImageId);
            SetupBitmap();
            break;
          }
        case PropertyType.ShapeType:
          {
            // Enum.IsDefined with a string matches member names only, case-sensitively, so
            // "Ellipse" passes while a numeric string is rejected and nothing changes.
            if (!Enum.IsDefined(typeof(Shape), value))
            {
              return false;
            }
            Shape val = (Shape)Enum.Parse(typeof(Shape), value);
            HandleSetProperty(val, ref _shapeType, PropertyType.ShapeType);
            break;
          }
        case PropertyType.ImageFill:
          {
            if (!Enum.IsDefined(typeof(ImageFillType), value))
            {
              return false;
            }
            ImageFillType val = (ImageFillType)Enum.Parse(typeof(ImageFillType), value);
            HandleSetProperty(val, ref _imageFill, PropertyType.ImageFill);
            break;
          }
        case PropertyType.GradientFill:
          {
            if (!Enum.IsDefined(typeof(GradientFillAngle), value))
            {
              return false;
            }
            GradientFillAngle val = (GradientFillAngle)Enum.Parse(typeof(GradientFillAngle), value);
            HandleSetProperty(val, ref _gradientFill, PropertyType.GradientFill);
            break;
          }
        default:
          {
            // Properties not handled here are passed to the base class, whose result is returned.
            checkChanged = false;
            break;
          }
      }

      if (!checkChanged)
      {
        checkChanged = base.SetProperty(type, value);
      }
      // Handled cases return true even if the value did not change, because the outcome of
      // HandleSetProperty is not checked.
      return checkChanged;
    }

    protected virtual void DrawBitmap(Graphics dc, Bitmap bmp, Rectangle toRect, Rectangle fromRect)
    {
      ColorMatrix matrix;
      ImageAttributes imageAtt;

      try
      {
        // Turns the transparency percentage into an alpha multiplier: 100 draws fully opaque, and
        // 40 draws a pixel of alpha 255 at about 102.
        var val = _transparency / 100f;

        // Identity colour matrix except the alpha diagonal, so only opacity changes and the
        // colours stay as they are.
        matrix = new ColorMatrix(new[] { new float[] { 1, 0, 0, 0, 0 }, new float[] { 0, 1, 0, 0, 0 }, new float[] { 0, 0, 1, 0, 0 }, new float[] { 0, 0, 0, val, 0 }, new float[] { 0, 0, 0, 0, 1 } });
        imageAtt = new ImageAttributes();
        imageAtt.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        // Scales the fromRect part of bmp, in pixels, into toRect on the target.
        dc.DrawImage(bmp, toRect, fromRect.X, fromRect.Y, fromRect.Width, fromRect.Height, GraphicsUnit.Pixel, imageAtt);
      }
      catch (Exception ex)
      {
        // Wrapped and rethrown; DrawContent catches and logs it.
        throw new Exception("ImageItem.DrawBitmap Error", ex);
      }
    }

    protected virtual Brush GetColourBrush()
    {
      PointF p1 = new PointF(0, 0);
      PointF p2 = new PointF(0, 0);
      Brush brush = null;
      // An ARGB of zero, transparent black, counts as an unset colour. Two set colours give a
      // gradient, one gives a solid brush of that colour, and none gives the configured default
      // colour.
      if ((_foreColour.ToArgb() != 0) && (_backColour.ToArgb() != 0))
      {
        // Left_Right runs horizontally and any other value runs vertically. The endpoints lie 2 px
        // outside the item, e.g. x 10 and width 100 give p1 at 8 and p2 at 112.
        if (_gradientFill == GradientFillAngle.Left_Right)
        {
          p1 = new PointF(_locationXPx - 2, _locationYPx);
          p2 = new PointF(_locationXPx + _widthPx + 2, _locationYPx);
        }
        else
        {
          p1 = new PointF(_locationXPx, _locationYPx - 2);
          p2 = new PointF(_locationXPx, _locationYPx + _heightPx + 2);
        }
        // The caller owns the returned brush; DrawContent disposes it through a using block.
        brush = new LinearGradientBrush(p1, p2, ApplyTransparency(_transparency, _foreColour),
                                    ApplyTransparency(_transparency, _backColour));
      }
      else if ((_foreColour.ToArgb() != 0) && (_backColour.ToArgb() == 0))
      {
        brush = new SolidBrush(ApplyTransparency(_transparency, _foreColour));
      }
      else if ((_foreColour.ToArgb() == 0) && (_backColour.ToArgb() != 0))
      {
        brush = new SolidBrush(ApplyTransparency(_transparency, _backColour));
      }
      else
      {
        brush = new SolidBrush(Color.FromArgb(MainHandler.Config.DefaultImageColour));
      }
      return brush;
    }

    protected virtual void SetupBitmap()
    {
      // Starts as missing, so the placeholder and error crosses stay flagged and are hidden in
      // print view.
      _missingImage = true;
      if (_imageId.Equals(DEFAULT_IMAGE_ID))
      {
        _sourceBitmap = GetEmptyBitmap();
        _text = string.Empty;
      }
      else if (!_imageId.Equals(string.Empty))
      {
        DataAccess da = new DataAccess();
        // Only the first returned row is used, for both its Picture and its Name columns.
        DataTable dt = da.GetGeneralImage(_imageId);
        // When no row is found, _sourceBitmap stays null, so the red-cross fallback below appears.
        _sourceBitmap = null;
        if (dt.Rows.Count > 0)
        {
          _sourceBitmap = DataAccess.BitmapFromField(dt.Rows[0]["Picture"]);
          _text = dt.Rows[0]["Name"].ToString();
          _missingImage = false;
        }
        if (_sourceBitmap == null)
        {
          _sourceBitmap = GetErrorBitmap();
          _text = Language.GetText(PropertyType.LastText);
        }
      }
      else
      {
        // An empty id leaves no bitmap, so DrawContent paints the colour fill instead.
        _sourceBitmap = null;
        _text = string.Empty;
      }
    }

    ///<summary>
    /// Returns an empty bitmap
    ///</summary>
    protected Bitmap GetEmptyBitmap()
    {
      // A 250 by 250 white square with black diagonals; it is scaled to the item like any other
      // bitmap.
      const int imageWidth = 250;
      const int imageHeight = 250;
      Bitmap bmp = new Bitmap(imageWidth, imageHeight);
      Graphics g = System.Drawing.Graphics.FromImage(bmp);
      Pen p = new Pen(Color.Black, 2.0f);
      g.FillRectangle(Brushes.White, 0, 0, bmp.Width, bmp.Height);
      g.DrawLine(p, new Point(0, 0), new Point(bmp.Width, bmp.Height));
      g.DrawLine(p, new Point(0, bmp.Height), new Point(bmp.Width, 0));
      p.Dispose();
      g.Dispose();
      return bmp;
    }
    ///<summary>
    /// Returns an error bitmap
    ///</summary>
    protected Bitmap GetErrorBitmap()
    {
      // Same layout as GetEmptyBitmap but with red diagonals, which marks a failed lookup.
      const int imageWidth = 250;
      const int imageHeight = 250;
      Bitmap bmp = new Bitmap(imageWidth, imageHeight);
      Graphics g = System.Drawing.Graphics.FromImage(bmp);
      Pen p = new Pen(Color.Red, 2.0f);

      g.FillRectangle(Brushes.White, 0, 0, bmp.Width, bmp.Height);
      g.DrawLine(p, new Point(0, 0), new Point(bmp.Width, bmp.Height));
      g.DrawLine(p, new Point(0, bmp.Height), new Point(bmp.Width, 0));
      p.Dispose();
      g.Dispose();
      return bmp;
    }
    ///<summary>
    /// Setup the clipping region
    ///</summary>
    protected virtual void SetupClipRegion(Graphics dc)
    {
      // Only ellipses change the clip; rectangles draw into whatever clip the caller set.
      Region r = null;
      Region oldClip = dc.Clip;
      if (_shapeType == Shape.Ellipse)
      {
        GraphicsPath grpPath = new GraphicsPath();
        // The ellipse is inset by the border width on each side, so the image does not cover the
        // border.
        grpPath.AddEllipse(new Rectangle(RoundInt(_locationXPx + _borderSizePx), RoundInt(_locationYPx + _borderSizePx),
                                         RoundInt(_widthPx - 2 * _borderSizePx), RoundInt(_heightPx - 2 * _borderSizePx)));
        Region bar = new Region(grpPath);
        // A box 2 px larger than the item on every side, minus the ellipse, is excluded from the
        // clip, which leaves only the ellipse interior drawable.
        r = new Region(new Rectangle(this.LocationX - 2, this.LocationY - 2, this.Width + 4, this.Height + 4));
        r.Exclude(bar);
        dc.ExcludeClip(r);
      }
    }

    protected void GetZoomOffsets(out float offsetX, out float offsetY, Bitmap bmpIn, float borderSize)
    {
      // Offsets stay zero for a null bitmap. The zoom scale is the smaller of the width and height
      // ratios, so the whole bitmap fits and keeps its aspect ratio.
      offsetX = 0;
      offsetY = 0;
      if (bmpIn != null)
      {
        float drawWidth = _widthPx - 2 * borderSize;
        float drawHeight = _heightPx - 2 * borderSize;
        float widthScale = drawWidth / bmpIn.Width;
        float heightScale = drawHeight / bmpIn.Height;
        float zoomScale = Math.Min(widthScale, heightScale);
        // For example, a 200 by 100 item with no border and a 100 by 100 bitmap gives scales 2 and
        // 1, zoom 1, so offsetX is (200 - 100) / 2 = 50 and offsetY is 0.
        offsetX = (float)(Math.Max(_widthPx - zoomScale * bmpIn.Width, 0) / 2);
        offsetY = (float)(Math.Max(_heightPx - zoomScale * bmpIn.Height, 0) / 2);
      }
    }

    /// <summary>
    /// Returns the tiled image with dimensions clipped to within the draw area
    /// </summary>
    protected Bitmap GetTiledImage()
    {
      Brush b = null;
      // The source is scaled by _zoomScale before tiling, e.g. a 50 by 50 image at zoom 2 gives
      // 100 by 100 tiles. _sourceBitmap must be non-null here.
      b = new TextureBrush(new Bitmap(_sourceBitmap, RoundInt(_sourceBitmap.Width * _zoomScale),
                                      RoundInt(_sourceBitmap.Height * _zoomScale)));
      // Sized to the area inside the border, so a 250 by 120 inner area holds 2.5 tiles across and
      // 1.2 down, repeating from the top-left.
      Bitmap tiledImage = new Bitmap(RoundInt(_widthPx - 2 * _borderSizePx), RoundInt(_heightPx - 2 * _borderSizePx),
                                     PixelFormat.Format32bppPArgb);
      Graphics g = Graphics.FromImage(tiledImage);
      g.FillRectangle(b, 0, 0, RoundInt(_widthPx - 2 * _borderSizePx), RoundInt(_heightPx - 2 * _borderSizePx));

      b.Dispose();
      g.Dispose();

      // The caller owns and disposes this bitmap; DrawContent does so right after drawing it.
      return tiledImage;
    }

    ///<summary>
    /// Draw this item's content
    ///</summary>
    protected override void DrawContent(Graphics dc)
    {
      // The clip is saved before SetupClipRegion changes it, so the finally block can restore it
      // even when drawing throws.
      Region oldClip = dc.Clip;
      try
      {
        SetupClipRegion(dc);

        // No bitmap means a colour fill of the area inside the border, using GetColourBrush.
        if (_sourceBitmap == null)
        {
          using (Brush b = GetColourBrush())
          {
            Rectangle r = new Rectangle(RoundInt(_locationXPx + _borderSizePx), RoundInt(_locationYPx + _borderSizePx),
                                RoundInt(_widthPx - 2 * _borderSizePx), RoundInt(_heightPx - 2 * _borderSizePx));
            dc.FillRectangle(b, r);
          }

        }
        else if (!_printView || !_missingImage)
        {
          // Fit keeps the aspect ratio and centres the bitmap using the zoom offsets, Stretch
          // fills the inner area regardless of ratio, and Tile repeats the zoomed bitmap.
          switch (_imageFill)
          {
            case ImageFillType.Fit:
              {
                float offsetX;
                float offsetY;

                GetZoomOffsets(out offsetX, out offsetY, _sourceBitmap, _borderSizePx);
                DrawBitmap(dc, _sourceBitmap, new Rectangle(RoundInt(_locationXPx + _borderSizePx + offsetX), RoundInt(_locationYPx + _borderSizePx + offsetY), RoundInt(_widthPx - 2 * _borderSizePx - 2 * offsetX), RoundInt(_heightPx - 2 * _borderSizePx - 2 * offsetY)),
                           new Rectangle(0, 0, _sourceBitmap.Width, _sourceBitmap.Height));
                break;
              }
            case ImageFillType.Stretch:
              {
                DrawBitmap(dc, _sourceBitmap, new Rectangle(RoundInt(_locationXPx + _borderSizePx), RoundInt(_locationYPx + _borderSizePx), RoundInt(_widthPx - 2 * _borderSizePx), RoundInt(_heightPx - 2 * _borderSizePx)),
                           new Rectangle(0, 0, _sourceBitmap.Width, _sourceBitmap.Height));
                break;
              }
            case ImageFillType.Tile:
              {
                Bitmap tiledImage = GetTiledImage();
                DrawBitmap(dc, tiledImage, new Rectangle(RoundInt(_locationXPx + _borderSizePx), RoundInt(_locationYPx + _borderSizePx), RoundInt(_widthPx - 2 * _borderSizePx), RoundInt(_heightPx - 2 * _borderSizePx)),
                           new Rectangle(0, 0, tiledImage.Width, tiledImage.Height));
                // Only the temporary tiled bitmap is disposed; _sourceBitmap is kept for later
                // redraws.
                tiledImage.Dispose();

                break;
              }
          }
        }
      }
      catch (Exception e)
      {
        // Errors are logged and not rethrown, so DrawContent itself never lets a drawing failure
        // escape.
        _logger.Error(e);
      }
      finally
      {
        dc.Clip = oldClip;
      }
    }

    /// <summary>
    /// The direction in which a background image is filled
    /// </summary>
    public enum GradientFillAngle
    {
      /// <summary>
      /// GetColourBrush treats Left_Right as horizontal and any other value as vertical.
      /// </summary>
      Left_Right = 300105,
      Top_Bottom = 300106
    }
    /// <summary>
    /// The method in which an image is fit into the card area
    /// </summary>
    public enum ImageFillType
    {
      Fit = 300112,
      Stretch = 300113,
      Tile = 300114,
      /// <summary>
      /// Having no initializer, Zoom takes the next value after Tile, 300115.
      /// </summary>
      Zoom
    }
  }
}
