using Kallax.Shared.Interfaces;

namespace QuaroZo.Client.DataStores
{
    /// <summary>
    /// Base Interface for Data Sources on the Frontend
    /// </summary>
    /// <typeparam name="TValue">Type of data to be stored</typeparam>
    public interface IDataStore<TValue> : IDataProvider<TValue, int> where TValue : IRef<TValue> { }

    /// <summary>
    /// Extension helpers that accept refs and forward their Identifier to the integer-keyed Get
    /// overloads.
    /// </summary>
    public static class DataStoreUtil
    {
        public static async Task<TValue?> Get<TValue>(this IDataStore<TValue> dataStore, IRef<TValue> key) where TValue : IRef<TValue>
        {
            return await dataStore.Get(key.Identifier);
        }

        /// <summary>
        /// The order of the returned values follows the store implementation, not necessarily the
        /// order of the input keys.
        /// </summary>
        public static async Task<TValue[]> Get<TValue>(this IDataStore<TValue> dataStore, IEnumerable<IRef<TValue>> keys) where TValue : IRef<TValue>
        {
            return await dataStore.Get(keys.Select(e => e.Identifier));
        }
    }
}
