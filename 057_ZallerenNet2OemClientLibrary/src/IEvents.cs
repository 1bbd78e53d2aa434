using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Events.
	/// </summary>
	public interface IEvents 
	{
		/// <summary>
		/// Gets the events data source.
		/// </summary>
		/// <value>The events data source.</value>
		EventsSet EventsDataSource { get; }

		/// <summary>
		/// Events the list.
		/// </summary>
		/// <returns>The list.</returns>
		Dictionary<int, IEventView> EventsList();
    }
}
