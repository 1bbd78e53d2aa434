namespace Zalleren.PII.DataServices
{
    /// <summary>
    /// Column names of the event data set, as Net2Notification writes them.
    /// </summary>
    public static class _Net2EventDataSet
    {
        public const string CARDNUMBER = "CardNumber";
    }
}
