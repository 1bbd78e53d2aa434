using System.Data;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Internal set.
	/// </summary>
	public interface IInternalSet
	{
		/// <summary>
		/// Gets the internal data source.
		/// </summary>
		/// <value>The internal data source.</value>
		DataSet InternalDataSource { get; }
	}
}
