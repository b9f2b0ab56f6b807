using System.Collections.Generic;

namespace SelraTix.Commons;

/// <summary>
/// A dictionary whose indexer returns default(TValue) for an absent key instead of throwing.
/// </summary>
public class SafeKeyAccessDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IDictionary<TKey, TValue>
{
    public SafeKeyAccessDictionary()
    {
    }

    public SafeKeyAccessDictionary(IEqualityComparer<TKey> comparer) : base(comparer)
    {
    }

    public SafeKeyAccessDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
    {
    }

    public new TValue this[TKey key]
    {
        get => TryGetValue(key, out var value) ? value : default;
        set => base[key] = value;
    }
}
