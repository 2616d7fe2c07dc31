/*
 * List helpers that trim, append, resize in place and pick a random element. Both resize methods
 * report through ResizeRecord whether the list shrank or grew and which elements were removed or
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using UnityObject = UnityEngine.Object;

public static class UtilitiesCollections
{
	public enum ListResizeResult
	{
		None,
		Shrank,
		Grew
	}

	public struct ResizeRecord<T>
	{
		public ListResizeResult result;
		public IEnumerable<T> elements;
	}

	public static T RandomElement<T>(this IEnumerable<T> inSource)
	{
		// A null or empty source yields default(T); otherwise Random.Range's exclusive upper bound
		// keeps the index within 0 to count minus one.
		if (inSource == null || Enumerable.Count(inSource) == 0)
		{
			return default(T);
		}

		return inSource.ElementAt(UnityEngine.Random.Range(0, Enumerable.Count(inSource)));
	}

	public static IList<T> RemoveRange<T>(this IList<T> inList, int inPivot, int inRemoveCount)
	{
		// Removes at the same index repeatedly and stops early when the list runs out: with 5
		// items, pivot 3 and count 10, it removes 2.
		for (var i = 0; inPivot < inList.Count && i < inRemoveCount; i++)
		{
			inList.RemoveAt(inPivot);
		}
		return inList;
	}

	public static void AddRange<T>(this IList<T> list, IEnumerable<T> inElementsToAdd)
	{
		for (var i = 0; i < Enumerable.Count(inElementsToAdd); i++)
		{
			list.Add(inElementsToAdd.ElementAt(i));
		}
	}

	public static ResizeRecord<T> ResizeWithDefault<T>(this IList<T> list, int newSize)
	{
		// When the sizes already match, the result stays None and elements stays null.
		ResizeRecord<T> record = new ResizeRecord<T>();

		int currSize = Enumerable.Count(list);
		if (newSize < currSize)
		{
			record.result = ListResizeResult.Shrank;
			// ToList copies the tail before removal, so the record keeps the dropped items: 5
			// items resized to 3 records items 3 and 4.
			record.elements = list.Skip(newSize).Take(currSize - newSize).ToList();
			list.RemoveRange(newSize, currSize - newSize);
		}
		else if (newSize > currSize)
		{
			record.result = ListResizeResult.Grew;
			record.elements = Enumerable.Repeat(default(T), (newSize - currSize));
			list.AddRange(record.elements);
		}

		return record;
	}

	public static ResizeRecord<T> ResizeWithNew<T>(this IList<T> list, int newSize)
		where T : new()
	{
		ResizeRecord<T> record = new ResizeRecord<T>();

		int currSize = Enumerable.Count(list);
		if (newSize < currSize)
		{
			record.result = ListResizeResult.Shrank;
			record.elements = list.Skip(newSize).Take(currSize - newSize).ToList();
			list.RemoveRange(newSize, currSize - newSize);
		}
		else if (newSize > currSize)
		{
			int r = newSize - currSize;

			List<T> newElements = new List<T>();
			while (newElements.Count < r)
			{
				// Value types get default(T), while reference types get a separate new T() for
				// each slot.
				newElements.Add(((default(T) != null) ? default(T) : new T()));
			}

			record.result = ListResizeResult.Grew;
			record.elements = newElements;
			list.AddRange(newElements);
		}

		return record;
	}
}
