using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Io board outputs.
	/// </summary>
	public interface IIoBoardOutputs
	{
		/// <summary>
		/// Gets the io board outputs data source.
		/// </summary>
		/// <value>The io board outputs data source.</value>
		IoBoardOutputsSet IoBoardOutputsDataSource { get; }

		/// <summary>
		/// Ios the board outputs dictionary.
		/// </summary>
		/// <returns>The board outputs dictionary.</returns>
		Dictionary<int, string> IoBoardOutputsDictionary();
	}
}
