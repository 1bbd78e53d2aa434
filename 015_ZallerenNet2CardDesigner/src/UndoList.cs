using System;
using System.Collections;
using System.Windows.Forms;

namespace Zalleren.Net2.CardDesigner
{
	/// <summary>
	/// a class for handling a list of undoable / redoable actions
	/// </summary>
	public class UndoList
	{
		#region Instance Variables
		int _listSize;
		ArrayList _undoList;
		/// <summary>
		/// Entries below this index can be undone, and entries at or above it can be redone. For
		/// example, with [A,B,C] and the pointer at 3, Undo returns C and the pointer becomes 2.
		/// AddToList(D) then drops C, giving [A,B,D] with the pointer at 3.
		/// </summary>
		int _readPointer;

		bool _allowUpdates;

		#endregion

		#region Constructor
		public UndoList()
		{
			_undoList = new ArrayList();
			_listSize = 0;
			_readPointer = 0;

            _allowUpdates = true;
		}
		#endregion

		#region Properties
		public bool AllowUpdates
		{
			get { return _allowUpdates; }
			set { _allowUpdates = value; }
		}
		#endregion

		#region Methods

		public bool CanRedo()
		{
			return (_readPointer < _undoList.Count);
		}

		public bool CanUndo()
		{
			return (_readPointer > 0);
		}

		/// <summary>
		/// AllowUpdates is left as it was.
		/// </summary>
		public void Clear()
		{
			_undoList = new ArrayList();
			_readPointer = 0;
		}

		public void AddToList(object actions)
		{
			// remove all items in the list that follow the current item (if any)
			if (_allowUpdates == true)
			{
				for (int i = _undoList.Count - 1; i >= _readPointer; i--)
				{
					_undoList.RemoveAt(i);
				}
				// remove items from the list if its size
				// is greater than the value in _listSize
				// first see if we are using the list
				if (_listSize > 0)
				{
					// now see if we have reached the maximum allowed (if so remove 1 from the lower end of the list
					if (_undoList.Count >= _listSize)
					{
						// remove oldest item
						_undoList.RemoveAt(0);
					}
				}
				// lastly add item provided and move readpointer to end of list
				_undoList.Add(actions);
				_readPointer = _undoList.Count;
			}
		}

		/// <summary>
		/// Redo reads then increments, and Undo decrements then reads, so Undo followed by Redo
		/// returns the same entry. Both return null when there is nothing to return.
		/// </summary>
		public System.Object Redo()
		{
			object entry = null;
			if (this.CanRedo() == true)
			{
				// set object to current item in list
				entry = _undoList[_readPointer];
				// increment read pointer
				_readPointer++;
			}
			return entry;
		}

		public System.Object Undo()
		{
			object entry = null;
			if (this.CanUndo() == true)
			{
				// decrement readpointer
				_readPointer--;
				// set object to current item in list
				entry = _undoList[_readPointer];
			}
			return entry;
		}
		#endregion
	}
}
