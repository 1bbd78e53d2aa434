using System.Collections;
using System.Collections.Generic;

namespace Zalleren.APIData.Net2.Net2Server
{
	public class ReportItems2 : IEnumerable<IEnumerable<string>>
	{
		public string SprocName { get; set; }			// Name of the stored procedure that will be executed
		public int DateRange { get; set; }				// The date range that maps to the sproc				

		public IEnumerator<IEnumerable<string>> GetEnumerator()
		{
			// Enumeration always yields no rows, so callers iterating this get an empty sequence.
			yield break;
		}


		/// <summary>
		/// Non-generic enumeration delegates to the generic one, so both views yield the same rows.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
