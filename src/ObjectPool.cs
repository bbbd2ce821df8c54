/*
 * Reuses objects per type, last in first out. Get calls Initializer only when nothing is stored,
 * and Release runs Finalizer before storing, so both must be set before they are needed.
 */
using System;
using System.Collections.Generic;

public static class ObjectPool<T>
{
	private static readonly List<T> pool = new List<T>();

	public static Func<T> Initializer
	{
		get;
		set;
	}

	public static Action<T> Finalizer
	{
		get;
		set;
	}

	public static T Get()
	{
		if (pool.Count == 0)
		{
			return Initializer();
		}
		T result = pool[pool.Count - 1];
		pool.RemoveAt(pool.Count - 1);
		return result;
	}

	public static void Release(T obj)
	{
		Finalizer(obj);
		pool.Add(obj);
	}
}
