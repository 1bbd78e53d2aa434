/*
 * Declares two COM-visible enums, each with a fixed GUID, naming a key transform's direction and a
 * product key check's outcome.
 */
using System.Runtime.InteropServices;

namespace Zalleren.Net2.ProductKeys
{
	public static class Constants
	{
		[ComVisible(true)]
		[Guid("8D43C512-D093-4E38-B3A8-C9D83028EB59")]
		public enum KeyTransformDirection
		{
			TransformAmbiguous,
			ReverseTransform
		}

		[ComVisible(true)]
		[Guid("86105FAA-37B5-4284-AE6A-E47C856F0B1C")]
		public enum ProductKeyResult
		{
			/// <summary>
			/// KeyValid is 0, so a default or unset ProductKeyResult reads as valid.
			/// </summary>
			KeyValid,
			KeyInvalid,
			KeyBlackListed,
			KeyHacked
		}
	}
}
