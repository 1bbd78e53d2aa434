using System.Collections.ObjectModel;
namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Custom days.
	/// </summary>
	public interface ICustomDays
	{
		/// <summary>
		/// Gets the custom days data source.
		/// </summary>
		/// <value>The custom days data source.</value>
		CustomDaysSet CustomDaysDataSource { get; }

		/// <summary>
		/// Customs the days list.
		/// </summary>
		/// <returns>The days list.</returns>
		ReadOnlyCollection<ICustomDaysView> CustomDaysList();
	}
}
