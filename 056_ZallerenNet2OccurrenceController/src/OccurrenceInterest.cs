/*
 * Generic helpers for filling and testing the value sets that interest criteria use.
 */
using System.Collections.Generic;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using log4net;

namespace Zalleren.Net2.OccurrenceController
{
    public static class OccurrenceInterest
    {
        public static void PopulateSet<T>(HashSet<T> inSet, T[] inAr)
        {
            for (var i = 0; i < inAr.Length; i++)
            {
                if (inSet.Contains(inAr[i]))
                {
                    continue;
                }

                inSet.Add(inAr[i]);
            }
        }

        /// <summary>
        /// A null set places no restriction and passes any value, while an empty set passes none.
        /// </summary>
        public static bool PredicateTest<T>(ICollection<T> inSet, T inVal)
        {
            if (inSet == null)
            {
                return true;
            }

            return inSet.Contains(inVal);
        }
    }
}
