/*
 * Helpers on ConcurrentDictionary: one adds a default-constructed value for a missing key, and the
 * other removes every entry that matches a predicate.
 */
using System.Collections.Concurrent;
using JetBrains.Annotations;

namespace NorreVio.Common.ExtensionMethods;

[PublicAPI]
public static class ConcurrentDictionaryExtensions
{
    public static TValue GetOrAdd<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key)
        where TKey : struct
        where TValue : new()
    {
        if (dictionary == null)
        {
            throw new ArgumentNullException(nameof(dictionary), "[NullGuard] dictionary is null.");
        }

        // Under contention the factory may run on several threads, but only one new TValue is
        // stored and returned to every caller.
        return dictionary.GetOrAdd(key, _ => new TValue());
    }

    public static void RemoveAll<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary,
        Func<KeyValuePair<TKey, TValue>, bool> predicate) where TKey : struct
    {
        if (dictionary == null)
        {
            throw new ArgumentNullException(nameof(dictionary), "[NullGuard] dictionary is null.");
        }

        if (predicate == null)
        {
            throw new ArgumentNullException(nameof(predicate), "[NullGuard] predicate is null.");
        }

        // The predicate runs over a point-in-time snapshot, and removal then goes by key alone, so
        // an entry whose value changed after the snapshot is still removed.
        var remove = dictionary.ToArray().Where(predicate).ToArray();

        foreach (var entry in remove) dictionary.TryRemove(entry.Key, out _);
    }
}
