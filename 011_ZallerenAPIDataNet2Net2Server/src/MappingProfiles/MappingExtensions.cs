/*
 * IDataRecord extensions for checking a string column for null or empty, and for turning a short
 * byte array into an int.
 */
using System;
using System.Data;
using Zalleren.Net2.Language.Resources;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    public static class MappingExtensions
    {
        public static bool IsDbNullOrEmpty(this IDataRecord dataRecord, string column)
        {
            // The DBNull test short-circuits first, because casting DBNull to string would throw.
            return dataRecord[column] == DBNull.Value ||
                string.IsNullOrEmpty((string)dataRecord[column]);
        }

        public static int GetVarBinaryInt(this IDataRecord dataRecord, string column)
        {
            var value = (byte[])dataRecord[column];
            // A single byte is returned unsigned, so 0xFF gives 255.
            if (value.Length == 1)
            {
                return value[0];
            }
            // Bytes are read as big-endian: {0x01, 0x00} is reversed and gives 256.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(value);
            }
            if (value.Length == 4)
            {
                return BitConverter.ToInt32(value, 0);
            }
            if (value.Length == 2)
            {
                return BitConverter.ToInt16(value, 0);
            }

            // Lengths other than 1, 2 or 4 are rejected, naming the column.
            throw new ArgumentException(
                string.Format(
                    Server.Web_DatabaseVarbinaryReadError,
                    column));
        }
    }
}
