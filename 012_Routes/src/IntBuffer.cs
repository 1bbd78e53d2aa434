/*
 * Growable int list: doubles its capacity from 16 when full. Add returns the new item's index;
 * ToArray copies out exactly Count items.
 */
using System;

internal class IntBuffer
{
	private int[] items;

	private int count;

	public int Count => count;

	public int this[int index] => items[index];

	public IntBuffer()
	{
		items = new int[16];
	}

	public int Add(int value)
	{
		if (count == items.Length)
		{
			int[] array = new int[count * 2];
			Array.Copy(items, 0, array, 0, count);
			items = array;
		}
		items[count] = value;
		return count++;
	}

	public int[] ToArray()
	{
		int[] array = new int[count];
		Array.Copy(items, 0, array, 0, count);
		return array;
	}
}
