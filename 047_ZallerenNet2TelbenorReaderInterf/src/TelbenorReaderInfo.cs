/*
 * Holds one reader's connection settings and builds them from a single text line. The line is
 * split on a separator, and each field is parsed into its typed property; the result goes to the
 * out parameter only after every parse succeeds.
 */
using System;
using System.Net;
using System.Runtime.CompilerServices;

namespace Zalleren.Net2.TelbenorReaderInterfaces
{
	public class TelbenorReaderInfo
	{
		public string ReaderName { get; set; }

		public IPAddress ReaderIpAddress { get; set; }

		public ushort ReaderPort { get; set; }

		public uint ReaderPassword { get; set; }

		public uint DeviceId { get; set; }

		public static bool TryParse(string configLine, out TelbenorReaderInfo reader)
		{
			reader = null;
			// A line without the separator is rejected before any splitting, and reader stays
			// null.
			if (!configLine.Contains(a.v(34947)))
			{
				return d.z(0) != 0;
			}
			string[] fields = configLine.Split(new string[] { a.v(34947) }, (StringSplitOptions)d.z(0));
			// Too few fields are rejected here; the count is checked against the same index later
			// read for the device id.
			if (fields.Length <= d.z(2))
			{
				return d.z(0) != 0;
			}
			IPAddress ipaddress;
			if (!IPAddress.TryParse(fields[d.z(1)], out ipaddress))
			{
				return d.z(0) != 0;
			}
			ushort readerPort;
			if (!ushort.TryParse(fields[d.z(3)], out readerPort))
			{
				return d.z(0) != 0;
			}
			uint readerPassword;
			if (!uint.TryParse(fields[d.z(4)], out readerPassword))
			{
				return d.z(0) != 0;
			}
			uint deviceId;
			if (!uint.TryParse(fields[d.z(2)], out deviceId))
			{
				return d.z(0) != 0;
			}
			// Because construction comes after every parse, a failing line never yields a partly
			// filled object.
			reader = new TelbenorReaderInfo
			{
				DeviceId = deviceId,
				ReaderIpAddress = ipaddress,
				ReaderName = fields[d.z(0)],
				ReaderPassword = readerPassword,
				ReaderPort = readerPort
			};
			return d.z(1) != 0;
		}
	}
}
