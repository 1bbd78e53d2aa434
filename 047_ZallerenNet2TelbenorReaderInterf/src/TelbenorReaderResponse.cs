/*
 * Pairs a reader status with a slot id, both held as public writable fields.
 */
using System.Runtime.CompilerServices;

namespace Zalleren.Net2.TelbenorReaderInterfaces
{
	public class TelbenorReaderResponse
	{
		public TelbenorReaderStatus Status;

		public int SlotId;
	}
}
