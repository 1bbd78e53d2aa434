/*
 * Pairs a field name with its integer id.
 */
using System;

namespace Zalleren.APIData.Net2
{
    public class FieldNameDetail
    {
        public Int32 FieldNameId { get; set; }
        public String FieldName { get; set; }
    }
}
