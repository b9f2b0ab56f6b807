/*
 * Extension helpers for arrays and sequences: emptiness tests that treat null as empty, membership
 * checks, batching, copying to read-only or dictionary forms, and filtering. Most methods are
 * independent; IsNotEmpty builds on IsEmpty, and RemoveLast uses it to skip null or empty
 * collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelraTix.Commons;

public static class CollectionExtensions
{
    public static bool IsEmpty<T>(this T[] source)
    {
        return source == null || !source.Any();
    }

    public static bool IsNotEmpty<T>(this T[] source)
    {
        return !source.IsEmpty();
    }

    public static bool IsEmpty<T>(this IEnumerable<T> source)
    {
        return source == null || !source.Any();
    }

    public static bool IsNotEmpty<T>(this IEnumerable<T> source)
    {
        return !source.IsEmpty();
    }

    /// <summary>
    /// For untyped collections such as IList, which would otherwise bind to the object overload.
    /// </summary>
    public static bool IsEmpty(this IEnumerable source)
    {
        // Only the first MoveNext is tried, so a lazy sequence runs just far enough to yield one
        // item.
        return source == null || !source.GetEnumerator().MoveNext();
    }

    public static bool IsNotEmpty(this IEnumerable source)
    {
        return !source.IsEmpty();
    }

    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        if (source != null)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }

    public static ReadOnlyCollection<T> AsReadOnly<T>(this IEnumerable<T> source)
    {
        // Null gives an empty collection; ToList copies the items, so later changes to source are
        // not seen.
        return (source ?? Enumerable.Empty<T>()).ToList().AsReadOnly();
    }

    public static bool ContainsAtLeastOne<T>(this IEnumerable<T> source, IEnumerable<T> toMatch)
    {
        // Stops at the first item of toMatch found in source; an empty toMatch gives false.
        foreach (var item in toMatch)
        {
            if (source.Contains(item))
            {
                return true;
            }
        }
        return false;
    }

    public static bool ContainsAtLeastOne<T>(this T[] source, IEnumerable<T> toMatch)
    {
        foreach (var item in toMatch)
        {
            if (source.Contains(item))
            {
                return true;
            }
        }
        return false;
    }

    public static bool ContainsAtLeastOne<T>(this IEnumerable<T> source, params T[] toMatch)
    {
        foreach (var item in toMatch)
        {
            if (source.Contains(item))
            {
                return true;
            }
        }
        return false;
    }

    public static void RemoveLast<T>(this ICollection<T> source)
    {
        if (source.IsNotEmpty())
        {
            source.Remove(source.Last());
        }
    }

    public static IEnumerable<T> ExcludeType<T>(this IEnumerable<T> source, Type type)
    {
        // Drops items whose runtime type is type or derives from or implements it.
        return source.Where(x => !type.IsAssignableFrom(x.GetType()));
    }

    public static IEnumerable<T> Except<T>(this IEnumerable<T> source, T item)
    {
        // Enumerable.Except yields distinct items, so [1,2,2,3] without 2 gives [1,3], and [1,1,3]
        // without 2 also gives [1,3].
        return source.Except([item]);
    }

    /// <summary>
    /// Yields consecutive batches of length items with a shorter final batch, e.g. five items with
    /// length 2 give [a,b], [c,d], [e]. As an iterator, the length check runs only when enumeration
    /// starts.
    /// </summary>
    public static IEnumerable<IEnumerable<T>> Split<T>(this IEnumerable<T> source, int length)
    {
        if (length <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(length));
        }

        var current = new List<T>(length);
        foreach (var item in source)
        {
            current.Add(item);
            if (current.Count == length)
            {
                yield return current.AsReadOnly();
                // A new list per batch keeps batches already handed out from changing.
                current = new List<T>(length);
            }
        }
        if (current.Count > 0)
        {
            yield return current.AsReadOnly();
        }
    }

    public static List<T> ToSingletonList<T>(this T obj)
    {
        return obj == null ? [] : [obj];
    }

    public static Dictionary<TKey, TValue> ToDictionarySafe<TSource, TKey, TValue>(
        this IEnumerable<TSource> source,
        Func<TSource, TKey> keySelector,
        Func<TSource, TValue> valueSelector
    )
    {
        var dict = new Dictionary<TKey, TValue>();

        foreach (var item in source)
        {
            // The indexer overwrites, so a repeated key keeps the value from its last item instead
            // of throwing.
            dict[keySelector(item)] = valueSelector(item);
        }

        return dict;
    }
}
