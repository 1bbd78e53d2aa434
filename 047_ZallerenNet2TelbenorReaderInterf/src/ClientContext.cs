/*
 * Carries the client's identifying Guid, an Ethernet reader timeout and a database connection
 * string together as one settable bag of values.
 */
using System;
using System.Runtime.CompilerServices;

namespace Zalleren.Net2.TelbenorReaderInterfaces
{
	public class ClientContext
	{
		public Guid ClientId { get; set; }

		public int EthernetReaderTimeout { get; set; }

		public string DatabaseConnection { get; set; }
	}
}
