using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Custom day types.
	/// </summary>
	public interface ICustomDayTypes
	{
		/// <summary>
		/// Gets the custom day types data source.
		/// </summary>
		/// <value>The custom day types data source.</value>
		CustomDayTypesSet CustomDayTypesDataSource { get; }

		/// <summary>
		/// Customs the day types dictionary.
		/// </summary>
		/// <returns>The day types dictionary.</returns>
		Dictionary<int, string> CustomDayTypesDictionary();
	}
}
