namespace Zalleren.Net2.OemClientLibrary.EventViewEnums
{
    /// <summary>
    /// Net2 event types as the client sees them; the numbers are those of Zalleren.Net2.Utils.
    /// </summary>
    public enum Net2EventTypes : short
    {
        TandA = Zalleren.Net2.Utils.Net2EventTypes.TandA,
    }

    /// <summary>
    /// Net2 event sub-types as the client sees them; the numbers are those of Zalleren.Net2.Utils.
    /// </summary>
    public enum Net2EventSubTypes : short
    {
        In = Zalleren.Net2.Utils.Net2EventSubTypes.In,
        Out = Zalleren.Net2.Utils.Net2EventSubTypes.Out,
    }
}
