using System.Collections;
using System.Collections.Generic;

namespace SelraTix.Commons;

/// <summary>
/// A dictionary that keeps several values per key, in the order they were put; an absent key
/// reads as an empty collection.
/// </summary>
public class MultiMap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, ICollection<TValue>>>
{
    private readonly Dictionary<TKey, ICollection<TValue>> _map;

    public MultiMap()
    {
        _map = new Dictionary<TKey, ICollection<TValue>>();
    }

    public MultiMap(IEqualityComparer<TKey> comparer)
    {
        _map = new Dictionary<TKey, ICollection<TValue>>(comparer);
    }

    public ICollection<TKey> Keys => _map.Keys;

    public ICollection<TValue> this[TKey key] =>
        _map.TryGetValue(key, out var values) ? values : new List<TValue>();

    public void Put(TKey key, TValue value)
    {
        if (!_map.TryGetValue(key, out var values))
        {
            values = new List<TValue>();
            _map.Add(key, values);
        }
        values.Add(value);
    }

    public bool Remove(TKey key)
    {
        return _map.Remove(key);
    }

    public IEnumerator<KeyValuePair<TKey, ICollection<TValue>>> GetEnumerator() => _map.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
