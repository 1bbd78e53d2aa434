using System;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Custom days view.
	/// </summary>
	public interface ICustomDaysView
	{
		/// <summary>
		/// Gets or sets the holiday ID.
		/// </summary>
		/// <value>The holiday ID.</value>
		int HolidayID { get; set; }

		/// <summary>
		/// Gets or sets the date.
		/// </summary>
		/// <value>The date.</value>
		DateTime Date { get; set; }

		/// <summary>
		/// Gets or sets the reference.
		/// </summary>
		/// <value>The reference.</value>
		string Reference { get; set; }

		/// <summary>
		/// Gets or sets the identifier of the custom day type.
		/// </summary>
		/// <value>The custom day type identifier.</value>
		int CustomDayTypeID { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="ICustomDaysView"/> repeated.
		/// </summary>
		/// <value><c>true</c> if repeated; otherwise, <c>false</c>.</value>
		bool Repeated { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="ICustomDaysView"/> is sent to ACU.
		/// </summary>
		/// <value><c>true</c> if sent to ACU; otherwise, <c>false</c>.</value>
		bool SentToACU { get; set; }

		/// <summary>
		/// Gets or sets the name of the custom day type.
		/// </summary>
		/// <value>The name of the custom day type.</value>
		string CustomDayTypeName { get; set; }
	}
}
