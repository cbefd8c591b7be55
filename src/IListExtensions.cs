using System.Collections.Generic;

public static class IListExtensions
{
    /// <summary>
    /// Shuffles the element order of the specified list.
    /// </summary>
    public static void Shuffle<T>(this IList<T> ts) {
        // Fisher–Yates: each slot i takes a random element from i..count-1; int Range excludes its
        // max, so r never reaches count.
        var count = ts.Count;
        var last = count - 1;
        // Lists of 0 or 1 element skip the loop and are left unchanged.
        for (var i = 0; i < last; ++i) {
            var r = UnityEngine.Random.Range(i, count);
            var tmp = ts[i];
            ts[i] = ts[r];
            ts[r] = tmp;
        }
    }
}
