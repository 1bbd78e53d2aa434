using System;
using System.Collections;
using System.Collections.Generic;
using VideoOS.Platform.ConfigurationItems;

namespace Zalleren.MilestoneControl
{
	/// <summary>
	/// Defines a collection of cameras
	/// </summary>
	public class Cameras : IList
	{
		/// <summary>
		/// Keeps insertion order for the numeric indexer and enumeration, while _names gives lookup
		/// by id; both must hold the same Camera instances.
		/// </summary>
		ArrayList _list = new ArrayList();
		/// <summary>
		/// Keyed by camera id with exactly one entry per id, matching exactly one entry in _list.
		/// </summary>
		Hashtable _names = new Hashtable();

        /// <summary>
        /// Constructor
        /// </summary>
        internal Cameras()
		{
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="coll"></param>
        /// <param name="authenticationType"></param>
        internal Cameras(List<VideoOS.Platform.ConfigurationItems.Camera> coll, VideoOS.Platform.SDK.Config.AuthenticationType authenticationType)
		{
            foreach (VideoOS.Platform.ConfigurationItems.Camera milestoneCamera in coll)
			{
				Camera camera = new Camera(milestoneCamera, authenticationType);
				// A duplicate id replaces the earlier camera: it is removed from the list and the
				// new one is appended, so the later item wins and moves to the end. Without this
				// the list would hold both while the id lookup held one.
				if (_names.ContainsKey(camera.Id)) 
					_list.Remove(_names[camera.Id]);
				_list.Add(camera);
				_names[camera.Id] = camera;
			}
		}
		
		/// <summary>
		/// Indexer for indexing numerically
		/// </summary>
		public Camera this[int index]
		{
			get
			{
				// An out-of-range index throws from ArrayList rather than returning null.
				return _list[index] as Camera;
			}
			set
			{
				throw new NotSupportedException();
			}
		}
		
		/// <summary>
		/// Indexer for indexing by the camera id
		/// </summary>
		public Camera this[string id]
		{
			get
			{
				// An unknown id returns null instead of throwing, because Hashtable yields null
				// for a missing key.
				return _names[id] as Camera;
			}
			set
			{
				throw new NotSupportedException();
			}
		}
		
		/// <summary>
		/// Determines if the specified camera exists in the collection
		/// </summary>
		/// <param name="value">Camera to check for</param>
		/// <returns></returns>
		public bool Contains(Camera value)
		{
			// Compares by reference, since Camera does not override Equals, so a different wrapper
			// around the same Milestone camera is not found.
			return _list.Contains(value);
		}

		/// <summary>
		/// Determines if a camera with the specified id exists in the collection
		/// </summary>
		/// <param name="id">camera GUID to check for</param>
		/// <returns></returns>
		public bool Contains(string id)
		{
			return _names.ContainsKey(id);
		}
		
		#region IList implementation
		
		/// <summary>
		/// Reports writable even though every mutating member throws NotSupportedException, so
		/// callers cannot rely on this flag to avoid those exceptions.
		/// </summary>
		bool IList.IsReadOnly
		{
			get {return false;}
		}
		
		object IList.this[int index]
		{
			get
			{
				return _list[index];
			}
			set
			{
				throw new NotSupportedException();
			}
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
        	throw new NotSupportedException();
        }
		
        bool IList.Contains(object value)
        {
	        return _list.Contains(value);
        }
		
        void IList.Clear()
        {
	        throw new NotSupportedException();
        }

        /// <summary>
        /// Get the position of the specified object in the collection
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int IndexOf(object value)
		{
            return _list.IndexOf(value);
		}
		
        int IList.Add(object value)
        {
	        throw new NotSupportedException();
        }
		
        bool IList.IsFixedSize
        {
            get { return false; }
        }

		#endregion
		
		#region ICollection implementation
		
        bool ICollection.IsSynchronized
        {
            get { return _list.IsSynchronized; }
        }
        
        /// <summary>
        /// Get the number of Camera objects in the collection
        /// </summary>
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }
		
		/// <summary>
		/// Copies the cameras into the specified array
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>
		void ICollection.CopyTo(Array array, int index)
        {
	        _list.CopyTo(array,index);
        }
		
		object ICollection.SyncRoot
        {
            get { return _list.SyncRoot; }
        }
		
		#endregion
		
		#region IEnumerable implementation

		/// <summary>
		/// Return an enumerator that can be used to cycle through the collection
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return _list.GetEnumerator();
		}
		#endregion
	}
}
