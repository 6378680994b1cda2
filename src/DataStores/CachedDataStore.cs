/*
 * Serves values by integer key from a local cache first, asks the wrapped proxy store only for
 * misses, and writes fetched values back into the cache, for both single and batch lookups.
 */
using Kallax.Shared.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace QuaroZo.Client.DataStores
{
    public class CachedDataStore<TValue> : IDataStore<TValue> where TValue : IRef<TValue>
    {
        private readonly IDataStore<TValue> _proxy;
        private readonly ILocalCache<TValue> _cache;

        /// <summary>
        /// The wrapped store is the one registered under the service key "proxy".
        /// </summary>
        public CachedDataStore([FromKeyedServices("proxy")] IDataStore<TValue> proxy, ILocalCache<TValue> cache)
        {
            _proxy = proxy;
            _cache = cache;
        }

        public async Task<TValue?> Get(int key)
        {
            if (_cache.TryGetValue(key, out var value))
            {
                return value;
            }

            var result = await _proxy.Get(key);
            // A null result is not cached, so a key the proxy lacks reaches the proxy again on
            // every call.
            if (result is not null) _cache.Add(result);

            return result;
        }

        public async Task<TValue[]> Get(IEnumerable<int> keys)
        {
            var (hits, misses) = _cache.Get(keys);

            if (misses.Any())
            {
                var result = await _proxy.Get(misses);
                if (result is not null) _cache.Add(result);

                // Cached hits come first, then the proxy's results, so keys [1,2,3] with only 2
                // cached yield v2 before the values fetched for 1 and 3.
                List<TValue> returnValues = [];
                returnValues.AddRange(hits);
                returnValues.AddRange(result!);

                return returnValues.ToArray();
            }

            List<TValue> onlyCachedValues = [];
            onlyCachedValues.AddRange(hits);

            return onlyCachedValues.ToArray();
        }
    }
}
