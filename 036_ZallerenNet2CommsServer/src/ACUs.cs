/*
 * Serializable map from uint keys to ACU objects, with a per-channel ACU limit constant and
 * serialization constructor.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.CommsServer
{
	[System.Serializable]
	public class ACUs : Dictionary<uint, ACU>
	{
		public const uint MAXIMUM_NUMBER_ACUS_PER_CHANNEL = 200;

		public ACUs() { }

		protected ACUs(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		: base(info, context)
		{ }
	}
}
