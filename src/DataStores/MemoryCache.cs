/*
 * Keeps values in an in-memory dictionary keyed by each value's Identifier. Batch lookups split
 * the requested keys into found values and missing keys, so a caller such as CachedDataStore can
 * fetch the rest elsewhere.
 */
using Kallax.Shared.Interfaces;
using System.Diagnostics.CodeAnalysis;

namespace QuaroZo.Client.DataStores
{
    public class MemoryCache<TValue> : ILocalCache<TValue> where TValue : IRef<TValue>
    {
        private readonly Dictionary<int, TValue> _cache = [];

        public bool TryGetValue(int key, [NotNullWhen(true)] out TValue? value)
        {
            return _cache.TryGetValue(key, out value);
        }

        /// <summary>
        /// Both lists keep request order, and a repeated key appears once per occurrence in hits or
        /// misses.
        /// </summary>
        public (IEnumerable<TValue>, IEnumerable<int>) Get(IEnumerable<int> keys)
        {
            List<TValue> hits = [];
            List<int> misses = [];

            foreach (var key in keys)
            {
                if (TryGetValue(key, out var item))
                {
                    hits.Add(item);
                }
                else
                {
                    misses.Add(key);
                }
            }

            return (hits, misses);
        }

        public IEnumerable<TValue> Get()
        {
            // Returns the dictionary's live value view, so later adds and removes show through it.
            return _cache.Values;
        }

        public void Add(TValue value)
        {
            // Indexer assignment replaces any entry with the same Identifier instead of throwing.
            _cache[value.Identifier] = value;
        }

        public void Add(IEnumerable<TValue> values)
        {
            foreach (var item in values)
            {
                Add(item);
            }
        }

        public void Remove(TValue value)
        {
            _cache.Remove(value.Identifier);
        }

        public void Remove(IEnumerable<TValue> values)
        {
            foreach (var item in values)
            {
                Remove(item);
            }
        }

        public void Clear()
        {
            _cache.Clear();
        }
    }
}
