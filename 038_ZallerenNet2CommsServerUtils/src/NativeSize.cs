/*
 * Holds a pair of int values, cx and cy, with no behaviour.
 */
namespace Zalleren.Net2.CommsServerUtils
{
	internal struct NativeSize
	{
		public int cx;
		public int cy;
	}
}
