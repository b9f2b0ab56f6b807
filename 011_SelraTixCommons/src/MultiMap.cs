using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Commons;

/// <summary>
/// A dictionary that keeps several values per key, in the order they were put; an absent key
/// reads as an empty sequence.
/// </summary>
public class MultiMap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, IList<TValue>>>
{
    private readonly Dictionary<TKey, IList<TValue>> _map;

    public MultiMap()
    {
        _map = new Dictionary<TKey, IList<TValue>>();
    }

    public MultiMap(IEqualityComparer<TKey> comparer)
    {
        _map = new Dictionary<TKey, IList<TValue>>(comparer);
    }

    public IEnumerable<TKey> Keys => _map.Keys;

    public IEnumerable<TValue> this[TKey key] =>
        _map.TryGetValue(key, out var values) ? values : Enumerable.Empty<TValue>();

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

    public IEnumerator<KeyValuePair<TKey, IList<TValue>>> GetEnumerator() => _map.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
