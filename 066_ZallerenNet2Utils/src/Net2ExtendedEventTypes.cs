/*
 * Event codes for door entry panel events, numbered consecutively from 140 to 153.
 */
namespace Zalleren.Net2.Utils
{
    public enum Net2ExtendedEventTypes
    {
        Net2EntryDoorUnlocked = 140,
        Net2EntryDoorNotUnlocked = 141,
        Net2EntryDoorViewed = 142,    
        Net2EntryCallNotAnswered = 143,  
        Net2EntryDoorViewedDoorUnlocked = 144,
        Net2EntryCallMade = 145,
        /// <summary>
        /// The soft buttons map to 145 plus the button number, e.g. button 3 is 148.
        /// </summary>
        Net2EntrySoftButton1 = 146,
        Net2EntrySoftButton2 = 147,
        Net2EntrySoftButton3 = 148,
        Net2EntrySoftButton4 = 149,
        Net2EntrySoftButton5 = 150,
        Net2EntrySoftButton6 = 151,
        Net2EntrySoftButton7 = 152,
        Net2EntrySoftButton8 = 153,
    }
}
