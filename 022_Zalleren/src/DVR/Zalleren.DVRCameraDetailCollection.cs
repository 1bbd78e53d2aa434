#region Using Statements
using System;
using System.Collections;
using System.Runtime.InteropServices;
#endregion
namespace Zalleren.DVR
{
    /// <summary>
    /// List contains details of cameras detected as part of an upload
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("1C6BCB6D-2E9F-4ed5-9897-CE750040DD62")]
    public class CameraDetailCollection : _CameraDetailCollection, IList, ICollection, IEnumerable
    {
        /// <summary>
        /// Untyped store. Entries added through IList.Add may be any object, not only CameraDetail.
        /// </summary>
        private System.Collections.ArrayList _list = new ArrayList();
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CameraDetailCollection()
        { }

        public int CameraCount
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Get Camera Detail from index
        /// </summary>
        public CameraDetail this[int index]
        {
            // Returns null when the item at the index is not a CameraDetail. An out-of-range index
            // throws from the ArrayList.
            get { return _list[index] as CameraDetail; }
            // The list cannot be changed by index. Items go in only through AddCamera or
            // IList.Add.
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Returns True if the Collection contains the passed in Camera Detail.
        /// </summary>
        public bool Contains(CameraDetail value)
        {
            return _list.Contains(value);
        }

        /// <summary>
        /// Checks If Camera Collection Contains Camera with a certain ID.
        /// Eg "1", "2" etc.
        /// </summary>
        public bool Contains(string ID)
        {
            // This cast throws if a non-CameraDetail was added through IList.Add.
            foreach (CameraDetail cam in _list)
            {
                // Exact, case-sensitive string comparison with the camera number, e.g. "3". An
                // empty list returns false.
                if (cam.Number == ID)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Duplicates and null are accepted; nothing checks for an existing number.
        /// </summary>
        public void AddCamera(CameraDetail obj)
        {
            _list.Add(obj);
        }
        #region IList
        /// <summary>
        /// Reports writable even though Insert, RemoveAt, Clear and the indexer setter throw. Only
        /// Add and Remove change the list.
        /// </summary>
        bool IList.IsReadOnly
        {
            get { return false; }
        }
        object IList.this[int index]
        {
            get { return _list[index]; }
            set { throw new NotSupportedException(); }
        }
        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }
        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }
        void IList.Remove(object value)
        {
            // Unlike the other mutators, removal is allowed; a missing value is ignored.
            _list.Remove(value);
        }
        bool IList.Contains(object value)
        {
            return _list.Contains(value);
        }
        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        public int IndexOf(object value)
        {
            return _list.IndexOf(value);
        }

        int System.Collections.IList.Add(object value)
        {
            return _list.Add(value);
        }
        /// <summary>
        /// Not fixed size, since Add still grows the list.
        /// </summary>
        bool IList.IsFixedSize
        {
            get { return false; }
        }
        #endregion
        #region ICollection
        bool ICollection.IsSynchronized
        {
            get { return _list.IsSynchronized; }
        }

        /// <summary>
        /// Gets number of items in the collection.
        /// </summary>
        public int Count
        {
            // Same value as CameraCount.
            get { return _list.Count; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            _list.CopyTo(array, index);
        }

        object ICollection.SyncRoot
        {
            get { return _list.SyncRoot; }
        }
        #endregion
        #region IEnumerable

        /// <summary>
        /// Returns an enumerator that can iterate through the collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        #endregion
    }
}
