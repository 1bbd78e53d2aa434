using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zalleren.Net2.Net2Server.Events
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Extension method to quickly iterate over all the non empty properties of any object
        /// and return them in a list of strings for easy populating things like device characteristics
        /// </summary>
        /// <param name="me"></param>
        /// <returns></returns>
        public static List<KeyValuePair<string, string>> ToNonEmptyStringKeyValuePairs(this Object me)
        {
            var rtn = new List<KeyValuePair<string, string>>();
            // Only public instance properties are read; an indexed property would throw because
            // GetValue is called without index arguments.
            System.Reflection.PropertyInfo[] props = me.GetType().GetProperties();

            for (int i = 0; i < props.Length; i++)
            {
                System.Reflection.PropertyInfo prop = props[i];
                // Null values convert to an empty string and are skipped; each property getter
                // runs twice, once to test and once to store.
                if (!string.IsNullOrEmpty(Convert.ToString(prop.GetValue(me))))
                    rtn.Add(new KeyValuePair<string, string>(prop.Name, Convert.ToString(prop.GetValue(me))));
            }
            // Pairs follow the order returned by GetProperties, and an object with no non-empty
            // properties yields an empty list.
            return rtn;
        }        
    }
}
