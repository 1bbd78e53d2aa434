using System;
using System.Collections.Generic;

namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// <para>Collection Class. Defines a data structure with multiple map values for a key</para>
    /// <para>.Net does not currently have a multi-map data structure so to workaround this </para>
    /// <para>we have created our own single inheritence MultiMap data type</para>
    /// </summary>
    /// <typeparam name="T">Type of object whch will be the list key</typeparam>
    /// <typeparam name="U">Type of object which will be the list map</typeparam>
    public class MultiMap<T, U>
    {
        #region private fields

        /// <summary>
        /// Each key owns one list. A key can map to an empty list, which is how a null item is
        /// recorded.
        /// </summary>
        private Dictionary<T, List<U>> map = new Dictionary<T, List<U>>();

        #endregion

        #region Indexers
        
        /// <summary>
        /// Multi-Map Indexer
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<U> this[T key]
        {
            get
            {
                // Throws KeyNotFoundException for an absent key. The list itself is returned, so
                // changes made to it show up in the map.
                return map[key];
            }
            set
            {
                // Replaces the whole list, and a null list can be stored; later calls that use the
                // list will then throw.
                map[key] = value;
            }
        }
        #endregion

        #region Operations
        
        /// <summary>
        /// Adds an object of type T to the dictionary as key and an object of type U to the list of values.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="item"></param>
        public void Add(T key, U item)
        {
            AddSingleMap(key, item);
        }

        /// <summary>
        /// Clears all information from the dictionary and list of values.
        /// </summary>
        public void Clear()
        {
            map.Clear();
        }

        /// <summary>
        /// Returns the count of keys in the dictionary.
        /// </summary>
        /// <returns></returns>
        public int Count
        {
            // Counts keys, not values.
            get { return map.Count; }
        }

        /// <summary>
        /// Returns a boolean value indicating if the key is found to exist in the dictionary
        /// </summary>
        /// <param name="key"></param>
        public bool ContainsKey(T key)
        {
            return map.ContainsKey(key);
        }
        
        /// <summary>
        /// Returns a boolean value indicating if the value is found to exist in the list of values
        /// </summary>
        /// <param name="item"></param>
        public bool ContainsValue(U item)
        {
            // Loop through the Dictionary
            if (item == null)
            {
                // Return true if any sub list is empty
                foreach (var value in map)
                {
                    // A null item is never stored, so a search for null instead reports whether
                    // some key has an empty list.
                    if (value.Value.Count == 0)
                        return true;
                }

                return false;
            }

            // Loop through the Dictionary
            foreach (var value in map)
            {
                if (value.Value.Contains(item))
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// Returns an enumerator of the dictionary
        /// </summary>
        public Dictionary<T, List<U>>.Enumerator GetEnumerator()
        {
            // Returns the struct enumerator so foreach over a MultiMap walks its key/list pairs.
            return map.GetEnumerator();
        }

        /// <summary>
        /// Removes the key and all values from the Dictionary.
        /// </summary>
        /// <param name="key"></param>
        public void Remove(T key)
        {
            RemoveSingleMap(key);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// <para>Adds a new key to the map list. If it already exists, a new</para>
        /// <para>entry onto the list is added. If not, a new entry in the list</para>
        /// <para>is created.</para>
        /// </summary>
        /// <param name="key">Key to the list</param>
        /// <param name="item">Item to add</param>
        protected void AddSingleMap(T key, U item)
        {
            // Does key exist?
            if (map.ContainsKey(key))
            {
                // yes.. add
                if (item == null)
                    throw new ArgumentNullException("item", "error.nullargument");

                map[key].Add(item);
            }
            else
            {
                // No, does the item exists?
                if (item != null) 
                {
                    // Yes, add a new key and a list with a single item
                    List<U> list = new List<U>();
                    list.Add(item);
                    map.Add(key, list);
                }
                else 
                {
                    // No, add a new key and an empty list
                    map.Add(key, new List<U>());
                }
            }
        }

        /// <summary>
        /// Removes all records in the multi-map for the key
        /// </summary>
        /// <param name="key">Key of the lists to remove</param>
        protected void RemoveSingleMap(T key)
        {
            if (ContainsKey(key))
            {
                map.Remove(key);
            }
            else
            {
                // Unlike Dictionary.Remove, an absent key throws instead of returning false.
                throw new ArgumentOutOfRangeException("key", key.ToString(), "error.keynotfound");
            }
        }


        #endregion
    }
}
