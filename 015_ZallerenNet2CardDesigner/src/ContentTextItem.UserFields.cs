namespace Zalleren.Net2.CardDesigner;

internal partial class ContentTextItem
{
  /// <summary>
  /// A user-defined field is named "field:user" followed by its field id (any case), as
  /// GetLabelText reads it.
  /// </summary>
  private bool UserDefinedList(string liveField)
  {
    return liveField.ToLower().StartsWith("field:user");
  }
}
