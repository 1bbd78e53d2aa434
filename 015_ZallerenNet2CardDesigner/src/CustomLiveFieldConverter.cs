/*
 * Fills the property grid's drop-down for LiveFormat with the formats LiveData groups with the
 * item's current format, and gives an empty list when no format is set.
 */
using System;
using System.Collections;
using System.ComponentModel;

#nullable disable
namespace Zalleren.Net2.CardDesigner;

internal class CustomLiveFieldConverter : StringConverter
{
  public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
  {
    return true;
  }

  public override TypeConverter.StandardValuesCollection GetStandardValues(
    ITypeDescriptorContext context)
  {
    return new TypeConverter.StandardValuesCollection(CustomLiveFieldConverter.GetFormats(context.Instance as BaseItem));
  }

  public static string[] GetFormats(BaseItem item)
  {
    // GetProperty returns the stored format id, not the display name.
    string format = item.GetProperty(PropertyType.TextFormat);
    string[] siblingFormats = new string[0];
    if (!format.Equals(string.Empty))
      siblingFormats = MainHandler.LiveData.GetSiblingFormats(format);
    return siblingFormats;
  }
}
