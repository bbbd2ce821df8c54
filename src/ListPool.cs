/*
 * Shares spare lists per element type: Get hands out the stored list with the greatest capacity,
 * and Release empties a list before storing it.
 */
using System.Collections.Generic;

public static class ListPool<T>
{
	private static readonly List<List<T>> pool = new List<List<T>>();

	/// <summary>
	/// minLength only sizes a new list when the pool is empty; a reused list may hold less capacity
	/// than asked.
	/// </summary>
	public static List<T> Get(int minLength)
	{
		if (pool.Count == 0)
		{
			return new List<T>(minLength);
		}
		int largest = 0;
		int index = 0;
		for (int i = 0; i < pool.Count; i++)
		{
			int capacity = pool[i].Capacity;
			if (largest < capacity)
			{
				largest = capacity;
				index = i;
			}
		}
		List<T> result = pool[index];
		pool.RemoveAt(index);
		return result;
	}

	public static void Release(List<T> list)
	{
		list.Clear();
		pool.Add(list);
	}
}
