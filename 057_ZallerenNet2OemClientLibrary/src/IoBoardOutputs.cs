/*
 * Wraps a typed IoBoardOutputsSet, exposing it as-is, as a plain DataSet through IInternalSet, and
 * as an output-ID-to-name dictionary read from its IoBoardOutput table.
 */
using System.Data;
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
    internal class IoBoardOutputs : IIoBoardOutputs, IInternalSet
    {
        private IoBoardOutputsSet _ioBoardOutputs;

        /// <summary>
        /// Constructor sets the underlying data set of IoBoard outputs
        /// </summary>
        public IoBoardOutputs(IoBoardOutputsSet newSet)
        {
            _ioBoardOutputs = newSet;
        }

        public IoBoardOutputsSet IoBoardOutputsDataSource
        {
            get { return _ioBoardOutputs; }
        }

        /// <summary>
        /// Builds a new dictionary on each call, so later edits to the set show only in later
        /// calls; duplicate OutputID rows make Add throw.
        /// </summary>
        public Dictionary<int, string> IoBoardOutputsDictionary()
        {
            Dictionary<int, string> newDictionary = new Dictionary<int, string>();

            foreach (IoBoardOutputsSet.IoBoardOutputRow row in _ioBoardOutputs.IoBoardOutput.Rows)
                newDictionary.Add(row.OutputID, row.Name);

            return newDictionary;
        }

        #region IInternalSet Members
        /// <summary>
        /// Returns the same object as IoBoardOutputsDataSource, typed only as DataSet.
        /// </summary>
        public DataSet InternalDataSource
        {
            get { return _ioBoardOutputs; }
        }
        #endregion
    }
}
