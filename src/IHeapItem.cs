/*
 * Requires comparable items to also expose a read-write integer heapIndex.
 */
using System;

public interface IHeapItem<T> : IComparable<T>
{
    int heapIndex { get; set; }
}
