/*
 * Event data that carries a fingerprint bitmap and the id of the client it belongs to. Both values
 * are public, writable fields that the constructor fills in.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Zalleren.Net2.TelbenorReaderInterfaces
{
	public class TelbenorFingerprintImageArgs : EventArgs
	{
		public TelbenorFingerprintImageArgs(Bitmap fingerprintBitmap, Guid clientId)
		{
			this.FingerprintBitmap = fingerprintBitmap;
			this.ClientId = clientId;
		}

		public Bitmap FingerprintBitmap;

		public Guid ClientId;
	}
}
