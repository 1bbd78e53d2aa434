using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Io boards.
	/// </summary>
	public interface IIoBoards
	{
		/// <summary>
		/// Gets the io boards data source.
		/// </summary>
		/// <value>The io boards data source.</value>
		IoBoardsSet IOBoardsDataSource { get; }

		/// <summary>
		/// Ios the boards list.
		/// </summary>
		/// <returns>The boards list.</returns>
		Dictionary<int, IIoBoardView> IoBoardsList();
	}
}
