/*
 * Flattens one data-record row into display strings for AutoMapper member mapping. Both Resolve
 * overloads run the same per-column loop and differ only in the destination type AutoMapper
 * supplies.
 */
using Zalleren.APIData.Net2.Net2Server.MappingProfiles;
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public class ReportRowItemsResolver :
        IValueResolver<IDataRecord, IEnumerable<string>, IEnumerable<string>>,
        IValueResolver<IDataRecord, ReportItems, IEnumerable<string>>
    {
        public IEnumerable<string> Resolve(IDataRecord source, IEnumerable<string> destination, IEnumerable<string> destMember, ResolutionContext context)
        {
            // Each column adds exactly one string, so positions match column ordinals; a record
            // with no fields yields an empty list.
            var rawData = new List<string>();

            for (int i = 0; i < source.FieldCount; ++i)
            {
                // Nulls are checked before the type switch because GetDateTime cannot read a
                // DBNull value.
                if (source.IsDBNull(i))
                {
                    rawData.Add(string.Empty);
                    continue;
                }

                switch (Type.GetTypeCode(source.GetFieldType(i)))
                {
                    case TypeCode.DateTime:
                        // "g" is the short date plus short time pattern of the current thread
                        // culture, so seconds are dropped.
                        rawData.Add(source.GetDateTime(i).ToString("g", CultureInfo.CurrentCulture.DateTimeFormat));
                        break;

                    case TypeCode.Boolean:
                        // Boolean columns keep their slot but contribute no value text.
                        rawData.Add(string.Empty);
                        break;
                    default:
                        rawData.Add(Convert.ToString(source[i]));
                        break;
                }
            }

            return rawData;
        }

        /// <summary>
        /// ReportsMappingProfile uses this overload for ReportItems.RawData. Example: fields
        /// (DBNull, true, int 42) give "", "", "42".
        /// </summary>
        public IEnumerable<string> Resolve(IDataRecord source, ReportItems destination, IEnumerable<string> destMember, ResolutionContext context)
        {
            var rawData = new List<string>();

            for (int i = 0; i < source.FieldCount; ++i)
            {
                if (source.IsDBNull(i))
                {
                    rawData.Add(string.Empty);
                    continue;
                }

                switch (Type.GetTypeCode(source.GetFieldType(i)))
                {
                    case TypeCode.DateTime:
                        rawData.Add(source.GetDateTime(i).ToString("g", CultureInfo.CurrentCulture.DateTimeFormat));
                        break;

                    case TypeCode.Boolean:
                        rawData.Add(string.Empty);
                        break;
                    default:
                        rawData.Add(Convert.ToString(source[i]));
                        break;
                }
            }

            return rawData;
        }
    }
}
