using System.Collections.ObjectModel;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Cards.
	/// </summary>
	public interface ICards
	{
		/// <summary>
		/// Gets the cards data source.
		/// </summary>
		/// <value>The cards data source.</value>
		CardsSet CardsDataSource { get; }

		/// <summary>
		/// Cards the list.
		/// </summary>
		/// <returns>The list.</returns>
		ReadOnlyCollection<ICardView> CardsList();
	}
}
