/*
 * Fetches game instances by key through a remote accessor client, one request per call, for both
 * single and batch lookups.
 */
using Kallax.Shared;
using Kallax.Shared.Model;

namespace QuaroZo.Client.DataStores
{
    public class ProxyGameInstanceStore(GameInstanceAccessor.GameInstanceAccessorClient client) : IDataStore<GameInstance>
    {
        public async Task<GameInstance?> Get(int key)
        {
            // Takes the first returned value, or null when none come back.
            return (await client.GetAsync(new GameInstanceAccessor_GetRequest() { Keys = { key } })).Values?.FirstOrDefault();
        }

        public async Task<GameInstance[]> Get(IEnumerable<int> keys)
        {
            var result = (await client.GetAsync(new GameInstanceAccessor_GetRequest() { Keys = { keys } })).Values;

            var i = 0;
            // The response list is copied element by element into a fresh array.
            var convertedResult = new GameInstance[result.Count];

            foreach (var item in result)
            {
                convertedResult[i] = item;
                i++;
            }

            return convertedResult;
        }
    }
}
