/*
 * Wraps a CardsSet and exposes the rows of its Card table as a read-only list of card views.
 */
namespace Zalleren.Net2.OemClientLibrary
{
    public class Cards : ICards
    {
        public Cards(CardsSet newSet)
        {
            CardsDataSource = newSet;
        }

        public CardsSet CardsDataSource { get; private set; }

        /// <summary>
        /// Builds a new array on every call, with one CardView per row in table order, so an empty
        /// table yields an empty collection.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<ICardView> CardsList()
        {
            var cards = new ICardView[CardsDataSource.Card.Rows.Count];
            for (var RowIndex = 0; RowIndex < CardsDataSource.Card.Rows.Count; RowIndex++)
            {
                cards[RowIndex] = new CardView((CardsSet.CardRow)CardsDataSource.Card.Rows[RowIndex]);
            }

            return new System.Collections.ObjectModel.ReadOnlyCollection<ICardView>(cards);
        }
    }
}
