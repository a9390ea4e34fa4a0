/*
 * Picks a random element after copying the whole sequence into a list.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.QuareLio.Utils;

public static class EnumerableExtensions
{
    public static T PickRandom<T>(this IEnumerable<T> source)
    {
        return source.ToList().RandomItem();
    }
}
