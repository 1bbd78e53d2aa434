using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Io board inputs.
	/// </summary>
	public interface IIoBoardInputs
	{
		/// <summary>
		/// Gets the io board inputs data source.
		/// </summary>
		/// <value>The io board inputs data source.</value>
		IoBoardInputsSet IoBoardInputsDataSource { get; }

		/// <summary>
		/// Ios the board inputs dictionary.
		/// </summary>
		/// <returns>The board inputs dictionary.</returns>
		Dictionary<int, string> IoBoardInputsDictionary();
	}
}
