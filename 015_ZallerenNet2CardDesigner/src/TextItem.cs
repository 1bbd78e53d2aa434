/*
 * Implements a single-line text item on the card, with font, style, alignment and an optional
 * background fill. Every property change goes through SetProperty, which skips locked or
 * unsettable properties and stores the parsed value. After a font change it recomputes a valid
 * FontStyle and then the item height. Height is never set directly: DetermineHeight derives it
 * from the font's line height, the zoom and the border, and converts it to display units.
 * DrawContent measures the text, picks a horizontal offset from the alignment, then draws under a
 * temporary zoom transform. SetZoomScale recomputes the height because the pixel height scales
 * with zoom.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using log4net;
using Zalleren.ApplicationShared.Utils;

namespace Zalleren.Net2.CardDesigner
{
  class TextItem : BaseItem
  {
    /// <summary>The extra height a "Code 128" barcode font gets over one line of text.</summary>
    private const float ZoomPixelShiftUp = 1.5f;
    /// <summary>
    /// Font settings as chosen by the user; _fontStyle is derived from them and from what the
    /// family supports by DetermineValidFont.
    /// </summary>
    protected String _fontName;
    protected int _fontSize;
    protected bool _fontBold;
    protected bool _fontItalic;
    protected bool _fontUnderline;
    protected FontStyle _fontStyle;
    /// <summary>
    /// Holds one of the Alignment members; DrawContent may override it with Left when the text does
    /// not fit.
    /// </summary>
    protected Alignment _textAlignment;

    public enum Alignment
    {
      Left = 300109,
      Right = 300110,
      Centre = 300111
    }

    /// <summary>
    /// _fontStyle is not assigned here, so it keeps the enum default of Regular until
    /// DetermineValidFont runs.
    /// </summary>
    public TextItem()
    {
      _fontName = TextConstants.EdgeFontName;
      _fontSize = 9;
      _fontBold = false;
      _fontUnderline = false;
      _fontItalic = false;
      _textAlignment = Alignment.Left;
      _fontAscentHeightPx = 0;
    }

    /// <summary>
    /// Hidden from the property grid because the display height is computed from the font, not
    /// entered.
    /// </summary>
    [Browsable(false)]
    public override Single DisplayHeight { get { return base.DisplayHeight; } }

    [Category("Content")]
    public virtual String Text
    {
      get { return _text; }
      set { SetProperty(PropertyType.Text, value.ToString()); }
    }

    [Category("Style")]
    [TypeConverter(typeof(FontNameFieldConverter))]
    public String FontName
    {
      get { return _fontName; }
      set { SetProperty(PropertyType.FontName, value.ToString()); }
    }

    [Category("Content")]
    [TypeConverter(typeof(EnumFieldConverter))]
    public String TextAlignment
    {
      // Shows the stored enum as a display name; the setter maps the chosen name back to an id
      // before validation in SetProperty.
      get { return EnumFieldConverter.ConvertIdToName(PropertyType.TextAlignment, _textAlignment).ToString(); }
      set
      {
        var id = EnumFieldConverter.ConvertNameToId(PropertyType.TextAlignment, value.ToString()).ToString();
        SetProperty(PropertyType.TextAlignment, id);
      }
    }

    [Category("Style")]
    [TypeConverter(typeof(SizeFieldConverter))]
    public Int32 FontSize
    {
      get { return _fontSize; }
      set { SetProperty(PropertyType.FontPointSize, value.ToString()); }
    }

    [Category("Style")]
    public Boolean FontBold
    {
      get { return _fontBold; }
      set { SetProperty(PropertyType.FontBold, value.ToString()); }
    }

    [Category("Style")]
    public Boolean FontItalic
    {
      get { return _fontItalic; }
      set { SetProperty(PropertyType.FontItalic, value.ToString()); }
    }

    [Category("Style")]
    public Boolean FontUnderline
    {
      get { return _fontUnderline; }
      set { SetProperty(PropertyType.FontUnderlined, value.ToString()); }
    }

    [Browsable(false)]
    public override int Height
    {
      // Casting truncates the fractional pixel height, so 25.8 px reports as 25.
      get { return (int)_heightPx; }
    }

    /// <summary>
    /// Fills only the area inside the border, so a 2 px border on a 100×30 item fills 96×26
    /// starting 2 px in; a transparent back colour skips the fill.
    /// </summary>
    private void DrawBackground(Graphics dc)
    {
      if (_backColour != Color.Transparent)
      {
        using (SolidBrush backgroundBrush = new SolidBrush(_backColour))
        {
          dc.FillRectangle(backgroundBrush,
            new Rectangle(RoundInt(_locationXPx + _borderSizePx), RoundInt(_locationYPx + _borderSizePx),
              RoundInt(_widthPx - 2 * _borderSizePx), RoundInt(_heightPx - 2 * _borderSizePx)));
        }
      }
    }

    /// <summary>
    /// Any exception while drawing is logged and swallowed, so one bad font or string does not stop
    /// the card from painting.
    /// </summary>
    protected override void DrawContent(Graphics dc)
    {
      try
      {
        DrawBackground(dc);
        using (Font font = new Font(_fontName, _fontSize, _fontStyle))
        using (SolidBrush textBrush = new SolidBrush(ApplyTransparency(_transparency, _foreColour)))
        {
          // The measurement is taken at the unzoomed font size, so it is multiplied by the zoom
          // before comparing with pixel widths.
          var textSize = dc.MeasureString(_text, font);
          Alignment alignment = _textAlignment;
          var leftOffset = 0;
          float textWidth = textSize.Width * _zoomScale;
          // Text wider than the space inside the border is always left-aligned, so its start stays
          // visible instead of being pushed off the left edge.
          if (textWidth > _widthPx - (2 * _borderSizePx))
            alignment = Alignment.Left;
          switch (alignment)
          {
            case Alignment.Left:
              break;
            case Alignment.Centre:
              // Example: width 200, border 5, text 100 gives an inner gap of 90 and a centre
              // offset of 45; Right uses the full 90.
              leftOffset = (RoundInt(_widthPx - 2 * _borderSizePx - textWidth) / 2);
              break;
            case Alignment.Right:
              leftOffset = (RoundInt(_widthPx - 2 * _borderSizePx - textWidth));
              break;
          }
          // With empty text only the background is drawn and the transform is left untouched.
          if (!_text.Equals(String.Empty))
          {
            // Coordinates below are divided by the zoom so that, after this scale, they land on
            // the unscaled pixel positions while the glyphs grow with the zoom.
            dc.ScaleTransform(_zoomScale, _zoomScale);
            dc.SmoothingMode = SmoothingMode.HighQuality;
            dc.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            {
              RectangleF textRect = new RectangleF((_locationXPx + leftOffset + _borderSizePx) / _zoomScale,
                  (_locationYPx + _borderSizePx) / _zoomScale,
                  (_widthPx - 2 * _borderSizePx) / _zoomScale, (_heightPx - 2 * _borderSizePx) / _zoomScale);

              dc.DrawString(_text, font, textBrush, textRect);
              // Undoes the zoom scale so later drawing on the same Graphics is not scaled twice.
              dc.ScaleTransform((1 / _zoomScale), (1 / _zoomScale));
            }
          }
        }
      }
      catch (Exception ex)
      {
        _logger.Error("Grit in the gearbox", ex);
      }
    }

    /// <summary>
    /// Returns true when the property is consumed here, including when it is ignored; Pixels and
    /// Width fall through to the base class.
    /// </summary>
    public override Boolean SetUnitProperty(PropertyType type, String value)
    {
      switch (type)
      {
        case PropertyType.Pixels:
        case PropertyType.Width:
          break;
        case PropertyType.Height:
          // Height is derived from the font, so requests to set it are accepted and discarded.
          return true;
        case PropertyType.Border:
          {
            // The border arrives in the active display unit; it is scaled by the zoom and
            // converted to pixels before being validated against the item width. Single.Parse
            // throws on non-numeric input.
            Single newValue = Single.Parse(value);
            Single borderSize = Config.ConvertUnits(MainHandler.Config.ActiveUnitType,
              Config.UnitType.pixel, newValue * _zoomScale);
            if (!ValidBorder(_widthPx, borderSize))
            {
              // A border too large for the width is dropped without changing anything.
              return true;
            }
            else
            {
              _borderSizePx = borderSize;
              // The border adds to the height on both sides, so the height is recalculated before
              // the display value is stored.
              DetermineHeight();
              HandleSetProperty(newValue, ref _displayBorderSizeUn, PropertyType.Border);
            }
          }
          return true;
      }

      return base.SetUnitProperty(type, value);
    }

    /// <summary>
    /// Returns true for any change that is handled or deliberately ignored; false only arrives from
    /// the default branch, which hands off to the base class. A locked item ignores every property
    /// except LockItem.
    /// </summary>
    public override Boolean SetProperty(PropertyType type, String value)
    {
      if (_locked && (type != PropertyType.LockItem))
        return true;
      if (!CanSet(type.ToString()))
        return true;
      Boolean booleanValue;
      Int32 integerValue;
      Boolean result = true;
      switch (type)
      {

        case PropertyType.TextAlignment:
          // An undefined alignment is rejected without changing the stored value.
          if (Enum.IsDefined(typeof(Alignment), value) != true)
          {
            return true;
          }
          Alignment enumVal = (Alignment)Enum.Parse(typeof(Alignment), value);
          HandleSetProperty(enumVal, ref _textAlignment, type);
          break;

        case PropertyType.FontBold:
          if (!Boolean.TryParse(value, out booleanValue))
          {
            return true;
          }
          HandleSetProperty(booleanValue, ref _fontBold, type);
          // Style flags can change which FontStyle the family supports, so the valid style is
          // recomputed before the height, which is measured with that style.
          DetermineValidFont();
          DetermineHeight();
          break;

        case PropertyType.FontItalic:
          if (!Boolean.TryParse(value, out booleanValue))
          {
            return true;
          }
          HandleSetProperty(booleanValue, ref _fontItalic, type);
          DetermineValidFont();
          DetermineHeight();
          break;

        case PropertyType.FontUnderlined:
          if (!Boolean.TryParse(value, out booleanValue))
          {
            return true;
          }
          HandleSetProperty(booleanValue, ref _fontUnderline, type);
          DetermineValidFont();
          DetermineHeight();
          break;

        // The name is stored without checks; DetermineValidFont may then replace it with a
        // fallback family.
        case PropertyType.FontName:
          HandleSetProperty(value, ref _fontName, type);
          DetermineValidFont();
          DetermineHeight();
          break;

        case PropertyType.FontPointSize:
          if (!Int32.TryParse(value, out integerValue))
          {
            return true;
          }
          // Point size does not affect which styles are available, so only the height is
          // recomputed.
          HandleSetProperty(integerValue, ref _fontSize, type);
          DetermineHeight();
          break;

        case PropertyType.Text:
          base.SetProperty(type, value);
          DetermineHeight();
          break;

        case PropertyType.Id:
          if (!Int32.TryParse(value, out integerValue))
          {
            return true;
          }
          HandleSetProperty(integerValue, ref _labelId, type);
          break;

        default:
          result = false;      // Not handled here, go to base class.
          break;
      }

      if (!result)
        result = base.SetProperty(type, value);

      return result;
    }

    protected override void InitialiseCanSetList()
    {
      base.InitialiseCanSetList();
      _canSetList.Remove(PropertyType.Text.ToString());
    }

    /// <summary>
    /// Base properties take precedence; the text-specific fields are consulted only when the base
    /// returns an empty string.
    /// </summary>
    public override String GetProperty(PropertyType type)
    {
      var returnStr = base.GetProperty(type);

      if (returnStr.Equals(String.Empty))
      {
        switch (type)
        {
          case PropertyType.FontName:
            returnStr = _fontName.ToString();
            break;

          case PropertyType.FontPointSize:
            returnStr = _fontSize.ToString();
            break;

          case PropertyType.FontBold:
            returnStr = _fontBold.ToString();
            break;

          case PropertyType.FontItalic:
            returnStr = _fontItalic.ToString();
            break;

          case PropertyType.FontUnderlined:
            returnStr = _fontUnderline.ToString();
            break;

          case PropertyType.TextAlignment:
            // The alignment enum's ToString returns the member name, while the TextAlignment
            // property getter converts it to a display name.
            returnStr = _textAlignment.ToString();
            break;

          case PropertyType.Id:
            returnStr = _labelId.ToString();
            break;
        }
      }

      return returnStr;
    }

    // There is no font or decorations, pick the first one that exists
    protected void DetermineValidFont()
    {
      // The FontFamily constructor throws for a family that is not installed, which triggers the
      // fallback chain: current name, then the configured default, then Arial. Each fallback also
      // overwrites _fontName.
      FontFamily font;

      try
      {
        // Try the current font
        font = new FontFamily(_fontName);
      }
      catch
      {
        try
        {
          // Try the default font set by the settings
          _fontName = MainHandler.Config.DefaultFontName;
          font = new FontFamily(_fontName);
        }
        catch
        {
          // Fallback to what is hopefully a valid font
          _fontName = "Arial";
          font = new FontFamily(_fontName);
        }
      }

      // Work out the font style, check the intermediate styles first, then the decoration which is
      // independent of the style.
      if (font.IsStyleAvailable(FontStyle.Regular))
        _fontStyle = FontStyle.Regular;
      else if (font.IsStyleAvailable(FontStyle.Bold))
        _fontStyle = FontStyle.Bold;
      else if (font.IsStyleAvailable(FontStyle.Italic))
        _fontStyle = FontStyle.Italic;
      else if (!font.IsStyleAvailable(FontStyle.Underline))
        _fontStyle = FontStyle.Underline;

      // Requested bold, italic and underline are added on top only when the family supports them,
      // so unsupported requests are dropped silently.
      if (font.IsStyleAvailable(FontStyle.Bold))
      {
        if (_fontBold == true)
          _fontStyle |= FontStyle.Bold;
      }

      if (font.IsStyleAvailable(FontStyle.Italic))
      {
        if (_fontItalic == true)
          _fontStyle |= FontStyle.Italic;
      }

      if (font.IsStyleAvailable(FontStyle.Underline))
      {
        if (_fontUnderline == true)
          _fontStyle |= FontStyle.Underline;
      }
    }

    /// <summary>
    /// Computes the item height as the font line height times the zoom plus the border on both
    /// sides, then stores the same value in display units and the text ascent.
    /// </summary>
    private void DetermineHeight()
    {
    using (Font font = new Font(_fontName, _fontSize, _fontStyle))
    {
          // A redraw is raised both before and after the resize, so the old area and the new area
          // are both repainted.
          RaiseEvent(new CardEventArgs(CardEventType.Redraw, GetVisibleRect()));

          // Example: a 14 px line at zoom 1.5 with a 2 px border gives 21 + 4 = 25 px.
          _heightPx = (font.GetHeight() * _zoomScale) + _borderSizePx * 2.0f;

          String family = _fontName;

          if (family == "Code 128")
          {
            // With the 25 px example this becomes 37.5 px for a Code 128 font.
            _heightPx = (Single)(_heightPx * ZoomPixelShiftUp);
          }

          // The display height is the pixel height converted to the active unit, divided by the
          // zoom and rounded to two decimals, so it does not change with zoom.
          _displayHeightUn = (Single)(Math.Round(Config.ConvertUnits(Config.UnitType.pixel, MainHandler.Config.ActiveUnitType, _heightPx) / _zoomScale, 2));

          UpdateRectDimensions();
          RaiseEvent(new CardEventArgs(CardEventType.Redraw, GetVisibleRect()));

      Single fontHeight = font.GetHeight() * _zoomScale;
      Single cellAsc = font.FontFamily.GetCellAscent(font.Style);
      Single lineSpace = font.FontFamily.GetLineSpacing(font.Style);

          // The ascent is the line height scaled by cell ascent over line spacing, plus the top
          // border, rounded to whole pixels.
          _fontAscentHeightPx = RoundInt(fontHeight * cellAsc / lineSpace + _borderSizePx);
    }
    }

    /// <summary>
    /// The base stores the new zoom first, because DetermineHeight reads _zoomScale.
    /// </summary>
    public override void SetZoomScale(Single scale)
    {
      base.SetZoomScale(scale);
      DetermineHeight();
    }

    // Log4Net logger instance.
    private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  }
}
