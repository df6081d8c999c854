/*
 * Fixed-capacity ring buffer where Add overwrites the oldest slot once full. Readers either step
 * back from the write index or enumerate from oldest to newest; the array is never resized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RunningArray<T> : IEnumerable, IEnumerable<T>
{
	private T[] array;

	// The next index to fill, or if all indices are filled the first index.
	private int currentStartIndex;

	private int filledElements;

	public RunningArray (int elementCount)
	{
		array = new T[elementCount];
	}

	#region IEnumerable implementation

	IEnumerator IEnumerable.GetEnumerator ()
	{
		return this.GetEnumerator ();
	}

	#endregion

	public void Add (T element)
	{
		array [currentStartIndex] = element;

		// The write index wraps: with capacity 3, the third Add returns it to 0, the oldest slot.
		currentStartIndex = (currentStartIndex + 1) % array.Length;

		filledElements = Math.Min (filledElements + 1, array.Length);
	}

	public T LatestElement {
		get {
			return GetPreviousElement (1);
		}
	}

	public T GetPreviousElement (int minus)
	{
		// Out-of-range offsets are clamped, so 0 acts as 1 and an oversized offset returns the
		// oldest element.
		minus = Mathf.Clamp (minus, 1, filledElements);

		int index = currentStartIndex - minus;

		while (index < 0) {
			index += array.Length;
		}

		return array [index];
	}

	public void Clear ()
	{
		currentStartIndex = 0;

		filledElements = 0;
	}

	#region IEnumerable implementation

	public IEnumerator<T> GetEnumerator ()
	{
		if (filledElements == 0) {
			yield break;
		}

		// Calculate first index
		int index = currentStartIndex - filledElements;

		// The enumeration starts filledElements behind the write index: with capacity 4, write
		// index 1 and three elements filled, -2 wraps to 2.
		if (index < 0) {
			index += array.Length;
		}

		int counter = 0;

		while (counter < filledElements) {
			yield return array [index];

			index++;
			if (index >= array.Length) {
				index -= array.Length;
			}

			counter++;
		}
	}

	#endregion

	public bool Empty ()
	{
		return filledElements == 0;
	}

	public int Length {
		get {
			return filledElements;
		}
	}

}
