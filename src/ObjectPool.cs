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
		if (ObjectPool<T>.pool.Count == 0)
		{
			return ObjectPool<T>.Initializer();
		}
		T result = ObjectPool<T>.pool[ObjectPool<T>.pool.Count - 1];
		ObjectPool<T>.pool.RemoveAt(ObjectPool<T>.pool.Count - 1);
		return result;
	}

	public static void Release(T obj)
	{
		ObjectPool<T>.Finalizer(obj);
		ObjectPool<T>.pool.Add(obj);
	}
}
