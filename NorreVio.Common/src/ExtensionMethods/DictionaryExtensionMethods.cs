/*
 * Looks up a key without throwing when it is absent.
 */
namespace NorreVio.Common.ExtensionMethods;

public static class DictionaryExtensionMethods
{
    public static TValue TryGet<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
    {
        if (dictionary == null)
        {
            throw new ArgumentNullException(nameof(dictionary), "[NullGuard] dictionary is null.");
        }

        // A missing key yields default(TValue), which cannot be told apart from a stored default.
        dictionary.TryGetValue(key, out var result);
        return result;
    }
}
