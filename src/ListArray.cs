using System;

/// <summary>
/// A growable list that exposes its backing array, so it can be handed to APIs that take arrays
/// (mesh vertices, colours...) without copying. The array is capacity-long: only the first Count
/// items are meaningful.
/// </summary>
public class ListArray<T>
{
	/// <summary>
	/// The backing array, capacity-long. Replaced by a bigger one when the list grows past it.
	/// </summary>
	public T[] array;

	private int count;

	public ListArray(int capacity)
	{
		array = new T[Math.Max(0, capacity)];
		count = 0;
	}

	public int Count
	{
		get { return count; }
	}

	public T[] InternalArray
	{
		get { return array; }
	}

	public T this[int index]
	{
		get { return array[index]; }
		set { array[index] = value; }
	}

	public void Add(T item)
	{
		if (count == array.Length)
		{
			Grow(count + 1);
		}
		array[count] = item;
		++count;
	}

	/// <summary>
	/// Empties the list; the backing array and its contents stay.
	/// </summary>
	public void Clear()
	{
		count = 0;
	}

	/// <summary>
	/// Sets Count to newCount, growing the backing array if needed. New slots hold whatever the
	/// array had there (default values the first time).
	/// </summary>
	public void Resize(int newCount)
	{
		if (newCount > array.Length)
		{
			Grow(newCount);
		}
		count = Math.Max(0, newCount);
	}

	/// <summary>
	/// Returns a copy of the first Count items.
	/// </summary>
	public T[] ToArray()
	{
		T[] result = new T[count];
		Array.Copy(array, result, count);
		return result;
	}

	private void Grow(int minCapacity)
	{
		int newCapacity = Math.Max(minCapacity, Math.Max(4, 2 * array.Length));
		Array.Resize(ref array, newCapacity);
	}
}
