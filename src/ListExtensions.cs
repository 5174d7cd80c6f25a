/*
 * Trims a list to a given size, keeping either the first items or the last; lists already that
 * short are left alone.
 */
using System;
using System.Collections.Generic;

public static class ListExtensions
{
    public static void Truncate<T>(this List<T> list, int numItemsToKeep)
    {
        if (list.Count <= numItemsToKeep)
        {
            return;
        }

        int first = numItemsToKeep;
        // With Count 10 and 3 kept, this removes 7 items starting at index 3.
        int num   = (list.Count - numItemsToKeep);
        list.RemoveRange(first, num);
    }

    public static void TruncateFromBeginning<T>(this List<T> list, int numItemsToKeep)
    {
        if (list.Count <= numItemsToKeep)
        {
            return;
        }

        int first = 0;
        int num   = (list.Count - numItemsToKeep);
        list.RemoveRange(first, num);
    }
} //List
