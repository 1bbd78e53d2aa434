/// <summary>
/// Decoding tree node: inner nodes branch Left on bit 0, Right on bit 1.
/// </summary>
internal sealed class HuffmanNode
{
	internal bool IsLeaf;

	internal ushort Symbol;

	internal HuffmanNode Left;

	internal HuffmanNode Right;
}
