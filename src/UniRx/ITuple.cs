/*
 * Declares a comparer-based comparison interface and an internal tuple interface that redeclares
 * ToString.
 */
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public interface IStructuralComparable
    {
        int CompareTo(object other, IComparer comparer);
    }

    interface ITuple
    {
        string ToString();
    }
}
