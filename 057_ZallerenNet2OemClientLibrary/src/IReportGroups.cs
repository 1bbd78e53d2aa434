using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Report groups.
	/// </summary>
	public interface IReportGroups
	{
		/// <summary>
		/// Gets the report groups data source.
		/// </summary>
		/// <value>The report groups data source.</value>
		ReportGroupsSet ReportGroupsDataSource { get; }

		/// <summary>
		/// Reports the groups dictionary.
		/// </summary>
		/// <returns>The groups dictionary.</returns>
		Dictionary<int, string> ReportGroupsDictionary();
	}
}
