namespace Zalleren.Net2.Language
{
    /// <summary>Keys of client texts, looked up by name.</summary>
    public enum ClientMessages
    {
        GenericAudit_Add,
        GenericAudit_Delete,
        GenericAudit_Holidays,
    }
}
