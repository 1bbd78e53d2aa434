using System;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// The card view.
	/// </summary>
	public interface ICardView
	{
		/// <summary>
		/// Gets the user id.
		/// </summary>
		/// <value>The user id.</value>
		int UserId { get; }

		/// <summary>
		/// Gets the card no.
		/// </summary>
		/// <value>The card no.</value>
		int CardNo { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="ICardView"/> is lost card.
		/// </summary>
		/// <value><c>true</c> if lost card; otherwise, <c>false</c>.</value>
		bool LostCard { get; }

		/// <summary>
		/// Gets the update ACU on.
		/// </summary>
		/// <value>The update ACU on.</value>
		DateTime UpdateACUOn { get; }

		/// <summary>
		/// Gets the type of the card.
		/// </summary>
		/// <value>The type of the card.</value>
		int CardType { get; }

		/// <summary>
		/// Gets the last used date.
		/// </summary>
		/// <value>The last used date.</value>
		DateTime LastUsedDate { get; }

		/// <summary>
		/// Gets the clock and data vehicle index.
		/// </summary>
		/// <value>The clock and data vehicle index.</value>
		string ClockAndDataVehicleIndex { get; }

		/// <summary>
		/// Gets the wiegand vehicle index.
		/// </summary>
		/// <value>The wiegand vehicle index.</value>
		string WiegandVehicleIndex { get; }
	}
}
