/*
 * Represents one queued unit of reader work: the user, finger, reader and work type it targets,
 * its raw template bytes, its creation time and its client context. Every member is a settable
 * property with no validation.
 */
using System;
using System.Runtime.CompilerServices;

namespace Zalleren.Net2.TelbenorReaderInterfaces
{
	public class TelbenorReaderWorkItem
	{
		public uint UserId { get; set; }

		public ushort TelbenorId { get; set; }

		public byte FingerIdx { get; set; }

		public TelbenorReaderInfo TargetReader { get; set; }

		public TelbenorWorkType WorkType { get; set; }

		public DateTime CreationDate { get; set; }

		public bool UseUSBReaderForFingerScan { get; set; }

		public ClientContext ClientContext { get; set; }

		public byte[] RawTemplateData { get; set; }

		public int Net2ServerQueueId { get; set; }

		public int Wiegand { get; set; }
	}
}
