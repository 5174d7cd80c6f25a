/*
 * Exposes a public List<T> and enumerates it; all three GetEnumerator methods return the list's
 * own enumerator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReorderableList<T> : IEnumerable, IEnumerable<T>
{
    public List<T> Items;

    IEnumerator<T> IEnumerable<T>.GetEnumerator() { return Items.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return Items.GetEnumerator(); }
    public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }
}
