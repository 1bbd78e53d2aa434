using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// Event sub types the comms server (036) compares with Net2Event.EventSubType. Their stored
    /// numbers are not in the source; they sit clear of Net2EventSubTypes' own block (from 10000).
    /// AntiPassbackBarredForReaderZoning to OutOfAntiPassbackArea is read as a range, so they stay
    /// in that order.
    /// </summary>
    public static class EventSubTypes
    {
        public const Net2EventSubTypes CommandConfirmed = (Net2EventSubTypes)20000;
        public const Net2EventSubTypes AntiPassbackBarredForReaderZoning = (Net2EventSubTypes)20001;
        public const Net2EventSubTypes OutOfAntiPassbackArea = (Net2EventSubTypes)20002;
    }
}
