/*
 * HashSet helpers: copy into an exactly sized array, build a set from a sequence (duplicates
 * collapse), and take one element.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class HashSetExtensions
{
	public static T[] ToArray<T>(this HashSet<T> hashSet)
	{
        T[] array = new T[hashSet.Count];
        hashSet.CopyTo( array );
		return array;
	}

    public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
    {
        return new HashSet<T>(source);
    }

	public static T Single<T>(this HashSet<T> hashSet) where T : class
	{
		// Returns the first element enumerated, or null when the set is empty.
		foreach( T item in hashSet )
		{
			return item;
		}
		return null;
	}
}
