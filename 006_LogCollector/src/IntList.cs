/*
 * A growable list of ints. Add writes into a backing array whose initial size comes from stored
 * key 42, and when the array is full its length is multiplied by the value at key 14. The indexer
 * reads the backing array directly, so indices between Count and capacity return unused slots
 * without error.
 */
using System;
using System.Runtime.CompilerServices;

internal class IntList
{
	public IntList()
	{
		this.itemIndices = new int[DataAccess.GetInt(42)];
	}

	public int Count
	{
		get
		{
			return this.itemCount;
		}
	}

	[IndexerName("Item")]
	public int this[int index]
	{
		get
		{
			return this.itemIndices[index];
		}
	}

	public int Add(int id)
	{
		if (this.itemCount == this.itemIndices.Length)
		{
			int[] destinationArray = new int[this.itemCount * DataAccess.GetInt(14)];
			Array.Copy(this.itemIndices, DataAccess.GetInt(0), destinationArray, DataAccess.GetInt(0), this.itemCount);
			this.itemIndices = destinationArray;
		}
		this.itemIndices[this.itemCount] = id;
		this.itemCount += DataAccess.GetInt(9);
		// Returns the count as it was before this Add.
		return this.itemCount - DataAccess.GetInt(9);
	}

	public int[] ToArray()
	{
		int[] array = new int[this.itemCount];
		Array.Copy(this.itemIndices, DataAccess.GetInt(0), array, DataAccess.GetInt(0), this.itemCount);
		return array;
	}

	private int[] itemIndices;

	private int itemCount;
}
