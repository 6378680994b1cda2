/*
 * Implements the local cache contract with nothing stored: adds, removes and clears do nothing,
 * and every read comes back empty. Placed behind CachedDataStore, it sends every lookup straight
 * to the proxy store.
 */
using Kallax.Shared.Interfaces;

namespace QuaroZo.Client.DataStores
{
    public class ServerSideIgnoreLocalCache<TValue> : ILocalCache<TValue> where TValue : IRef<TValue>
    {
        void ILocalCache<TValue>.Add(IEnumerable<TValue> values)
        {
        }

        void ILocalCache<TValue>.Add(TValue value)
        {
        }

        void ILocalCache<TValue>.Remove(IEnumerable<TValue> values)
        {
        }

        void ILocalCache<TValue>.Remove(TValue value)
        {
        }

        void ILocalCache<TValue>.Clear()
        {
        }

        IEnumerable<TValue> ILocalCache<TValue>.Get()
        {
            return [];
        }

        (IEnumerable<TValue>, IEnumerable<int>) ILocalCache<TValue>.Get(IEnumerable<int> keys)
        {
            // Every key is a miss, so a CachedDataStore.Get over many keys asks the proxy for all.
            return ([], keys);
        }

        /// <summary>
        /// Reports a miss with a default value, so single-key lookups always reach the proxy.
        /// </summary>
        bool ILocalCache<TValue>.TryGetValue(int key, out TValue? value)
        {
            value = default;
            return false;
        }
    }
}
