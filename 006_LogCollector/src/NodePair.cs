/// <summary>
/// Holds two tree node references as one pair, with no behavior.
/// </summary>
internal sealed class NodePair
{
	public NodePair()
	{
	}

	internal TreeNode First;

	internal TreeNode Second;
}
