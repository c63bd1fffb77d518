/*
 * LINQ-style helpers for sequences and collections. None negates Any, Do attaches a side effect
 * that runs lazily as items are pulled, Done drains a sequence to force such effects, and AddRange
 * appends items one at a time to any ICollection.
 */
using JetBrains.Annotations;

namespace NorreVio.Common.ExtensionMethods;

[PublicAPI]
public static class CollectionExtensions
{
    public static bool None<T>(this IEnumerable<T> items)
    {
        if (items == null)
        {
            throw new ArgumentNullException(nameof(items), "[NullGuard] items is null.");
        }

        return !items.Any();
    }

    public static bool None<T>(this IEnumerable<T> items, Func<T, bool> predicate)
    {
        if (items == null)
        {
            throw new ArgumentNullException(nameof(items), "[NullGuard] items is null.");
        }

        if (predicate == null)
        {
            throw new ArgumentNullException(nameof(predicate), "[NullGuard] predicate is null.");
        }

        return !items.Any(predicate);
    }

    public static IEnumerable<T> Do<T>(this IEnumerable<T> items, Action<T> action)
    {
        if (items == null)
        {
            throw new ArgumentNullException(nameof(items), "[NullGuard] items is null.");
        }

        if (action == null)
        {
            throw new ArgumentNullException(nameof(action), "[NullGuard] action is null.");
        }

        // The iterator lives in a local function, so the null checks run on the call itself rather
        // than waiting for the first MoveNext.
        return DoIterator();

        IEnumerable<T> DoIterator()
        {
            foreach (var item in items)
            {
                // The action runs before the item is handed on, once per enumeration, so
                // enumerating the result twice runs it twice.
                action(item);
                yield return item;
            }
        }
    }

    public static void Done<T>(this IEnumerable<T> items)
    {
        if (items == null)
        {
            throw new ArgumentNullException(nameof(items), "[NullGuard] items is null.");
        }

        // Only MoveNext is called, so items are produced and side effects from Do run without any
        // value being kept; the using disposes the enumerator even if iteration throws.
        using var enumerator = items.GetEnumerator();
        while (enumerator.MoveNext())
        {
        }
    }

    public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
        if (collection == null)
        {
            throw new ArgumentNullException(nameof(collection), "[NullGuard] collection is null.");
        }

        if (items == null)
        {
            throw new ArgumentNullException(nameof(items), "[NullGuard] items is null.");
        }

        foreach (var item in items) collection.Add(item);
    }
}
