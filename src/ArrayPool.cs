/*
 * Shares spare arrays per element type: Get reuses the longest stored array when it reaches
 * minLength, and Release zeroes an array before storing it.
 */
using System;
using System.Collections.Generic;

public static class ArrayPool<T>
{
	private static readonly List<T[]> pool = new List<T[]>();

	public static T[] Get(int minLength)
	{
		if (pool.Count == 0)
		{
			return new T[minLength];
		}
		int longest = 0;
		int index = 0;
		for (int i = 0; i < pool.Count; i++)
		{
			int length = pool[i].Length;
			if (longest < length)
			{
				longest = length;
				index = i;
			}
		}
		if (longest >= minLength)
		{
			// The returned array may be longer than minLength, so callers should size loops by
			// their own counts, not by Length.
			T[] result = pool[index];
			pool.RemoveAt(index);
			return result;
		}
		// The longest stored array is too short, so it is taken out of the pool and a new array is
		// returned instead.
		pool.RemoveAt(index);
		return new T[minLength];
	}

	public static void Release(T[] data)
	{
		Array.Clear(data, 0, data.Length);
		pool.Add(data);
	}
}
