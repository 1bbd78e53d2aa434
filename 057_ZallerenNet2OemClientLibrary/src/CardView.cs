using System;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// Representation of a card in a valid format to the client application
    /// </summary>
    public class CardView : ICardView
    {
        /// <summary>
        /// Id of the user that owns the card
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// The cards number/serial number
        /// </summary>
        public int CardNo { get; set; }
        /// <summary>
        /// Returns if the card is reported as lost or not
        /// </summary>
        public bool LostCard { get; set; }
        /// <summary>
        /// Returns the ACU update time stored for the card
        /// </summary>
        public DateTime UpdateACUOn { get; private set; }
        /// <summary>
        /// The card type used for the card and user
        /// </summary>
        public int CardType { get; set; }
        /// <summary>
        /// Returns the last date the card went through on of the system entry points
        /// </summary>
        public DateTime LastUsedDate { get; private set; }
        /// <summary>
        /// Used to store the terminal Id for a clock and data vehicle enter card
        /// </summary>
        public string ClockAndDataVehicleIndex { get; set; }
        /// <summary>
        /// Used to store the terminal Id for a wiegand vehicle enter card
        /// </summary>
        public string WiegandVehicleIndex { get; set; }

        /// <summary>
        /// Creates an empty cardview
        /// </summary>
        public CardView()
        {
        }

        /// <summary>
        /// Creates a cardview with the important card properties
        /// </summary>
        /// <param name="thisCard">The card row from a card set</param>
        public CardView(CardsSet.CardRow thisCard)
        {
            // Typed row accessors throw when their column is null, so each nullable column is
            // checked first. UserID and LostCard are read directly and are taken to always hold a
            // value.
            UserId = thisCard.UserID;
            // A null card number becomes 0, so 0 here can mean either "no number" or a real zero.
            CardNo = thisCard.IsCardNoNull() ? 0 : thisCard.CardNo;
            LostCard = thisCard.LostCard;
            // DateTime.MinValue means no ACU update time was stored for the card.
            UpdateACUOn = thisCard.IsUpdateACUOnNull() ? DateTime.MinValue : thisCard.UpdateACUOn;
            CardType = thisCard.IsCardTypeNull() ? 0 : thisCard.CardType;
            // LastUsedDate is taken from the row's EventTime, and DateTime.MinValue means the card
            // has no recorded use.
            LastUsedDate = thisCard.IsEventTimeNull() ? DateTime.MinValue : thisCard.EventTime;
            // The vehicle indexes stay null rather than empty when unset, so callers must
            // null-check them.
            ClockAndDataVehicleIndex = thisCard.IsClockAndDataVehicleIndexNull() ? null : thisCard.ClockAndDataVehicleIndex;
            WiegandVehicleIndex = thisCard.IsWiegandVehicleIndexNull() ? null : thisCard.WiegandVehicleIndex;
        }
    }
}
