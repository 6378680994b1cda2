using Kallax.Shared.Interfaces;

namespace QuaroZo.Client.DataStores
{
    /// <summary>
    /// No-op cache: every lookup misses and every write is discarded, so a CachedDataStore always
    /// goes to its proxy.
    /// </summary>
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
            // Returns no misses at all, so a CachedDataStore.Get over many keys returns an empty
            // array without calling the proxy.
            return ([], []);
        }

        bool ILocalCache<TValue>.TryGetValue(int key, out TValue? value)
        {
            value = default;
            return false;
        }
    }
}
