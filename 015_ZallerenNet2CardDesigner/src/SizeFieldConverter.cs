using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

#nullable disable
namespace Zalleren.Net2.CardDesigner;

/// <summary>
/// Lists the font sizes in the property grid and turns typed text into an int.
/// </summary>
internal class SizeFieldConverter : StringConverter
{
  /// <summary>
  /// Filled by Initialise, which MainHandler runs at start before the grid, the options or the
  /// properties popup ask for the sizes.
  /// </summary>
  public static int[] FontSizes;

  public static void Initialise()
  {
    // The sizes the font dialogs offer; the defaults (9 for a text item, 10 in the options) are
    // among them.
    FontSizes = new int[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };
  }

  public override bool CanConvertFrom(
    ITypeDescriptorContext context,
    Type sourceType)
  {
    return sourceType.Equals(typeof (string)) || base.CanConvertFrom(context, sourceType);
  }

  public override object ConvertFrom(
    ITypeDescriptorContext context,
    CultureInfo culture,
    object value)
  {
    int result = 0;
    if (!(value is string))
      return base.ConvertFrom(context, culture, value);
    // Throws on text that is not an integer, and the grid shows that as an invalid value.
    result = int.Parse(value.ToString());
    return result;
  }

  public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
  {
    return true;
  }

  public override TypeConverter.StandardValuesCollection GetStandardValues(
    ITypeDescriptorContext context)
  {
    return new TypeConverter.StandardValuesCollection(SizeFieldConverter.FontSizes);
  }
}
