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
  /// Must be filled before the grid asks for standard values, since Initialise does not populate
  /// it.
  /// </summary>
  public static int[] FontSizes;

  public static void Initialise()
  {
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
    return (object) result;
  }

  public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
  {
    return true;
  }

  public override TypeConverter.StandardValuesCollection GetStandardValues(
    ITypeDescriptorContext context)
  {
    return new TypeConverter.StandardValuesCollection((ICollection) SizeFieldConverter.FontSizes);
  }
}
