/*
 * Wraps an IoBoardInputsSet typed dataset, exposing it as itself, as a plain DataSet, and as an
 * input-ID-to-name dictionary.
 */
using System.Collections.Generic;
using System.Data;

namespace Zalleren.Net2.OemClientLibrary
{
	internal class IoBoardInputs : IIoBoardInputs, IInternalSet
	{
		private IoBoardInputsSet _ioBoardInputs;

		public IoBoardInputs(IoBoardInputsSet newSet)
		{
			_ioBoardInputs = newSet;
		}

		public IoBoardInputsSet IoBoardInputsDataSource => _ioBoardInputs;

		public Dictionary<int, string> IoBoardInputsDictionary()
        {
			// Built anew on each call, so it reflects the dataset's current rows.
			Dictionary<int, string> dictionary = new Dictionary<int, string>();
			foreach (IoBoardInputsSet.IoBoardInputRow item in _ioBoardInputs.IoBoardInput.Rows)
			{
				// Add throws if two rows share an InputID.
				dictionary.Add(item.InputID, item.Name);
			}
			return dictionary;
		}

		public DataSet InternalDataSource => _ioBoardInputs;
	}
}
