using System.Linq;

// In the map's namespace, so the callers (which import SelraTix.Commons) find them.
namespace SelraTix.Commons
{
    /// <summary>
    /// MultiMap members the editor's caches use that the map of SelraTix.Commons does not have.
    /// </summary>
    public static class MultiMapEditorExtensions
    {
        /// <summary>
        /// Records the key with no values (a cached "nothing found"); values already there stay.
        /// </summary>
        public static void PutKeyOnly<TKey, TValue>(this MultiMap<TKey, TValue> map, TKey key)
        {
            if (!map.Keys.Contains(key))
            {
                map.Put(key, default);
                map[key].Clear();
            }
        }

        public static void Clear<TKey, TValue>(this MultiMap<TKey, TValue> map)
        {
            foreach (var key in map.Keys.ToList())
            {
                map.Remove(key);
            }
        }
    }
}
