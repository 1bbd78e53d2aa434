/*
 * Wraps an IoBoardsSet, exposes it unchanged, and builds IoBoardView objects from the rows of its
 * IoBoard table.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	class IoBoards : IIoBoards
	{
		private IoBoardsSet _ioBoardDataSet;

		public IoBoards(IoBoardsSet newset)
		{
			_ioBoardDataSet = newset;
		}

		public IoBoardsSet IOBoardsDataSource
		{
			get
			{
				return _ioBoardDataSet;
			}
		}

		/// <summary>
		/// A new dictionary is built on every call, keyed by each row's IOBoardID.
		/// </summary>
		public Dictionary<int, IIoBoardView> IoBoardsList()
		{
			Dictionary<int, IIoBoardView> retVal = new Dictionary<int, IIoBoardView>();
			IoBoardView newUseage = null;

			foreach (IoBoardsSet.IoBoardRow result in _ioBoardDataSet.IoBoard.Rows)
			{
				newUseage = new IoBoardView(result);
				// Add throws ArgumentException if two rows share an IOBoardID.
				retVal.Add(result.IOBoardID, newUseage);
			}

			return (retVal);
		}
	}
}
