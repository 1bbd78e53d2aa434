using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Individual reader areas
	/// </summary>
	public interface IIndividualReaderAreas
	{
		/// <summary>
		/// Gets the individual reader areas data source.
		/// </summary>
		/// <value>The individual reader areas data source.</value>
		IndividualReaderAreasSet IndividualReaderAreasDataSource { get; }

		/// <summary>
		/// Individuals the reader areas dictionary.
		/// </summary>
		/// <returns>The individual reader areas dictionary.</returns>
		Dictionary<int, IReaderAreaView> IndividualReaderAreasDictionary();

		/// <summary>
		/// Timezoneses the dictionary.
		/// </summary>
		/// <returns>The dictionary.</returns>
		Dictionary<int, string> TimezonesDictionary();
	}
}
