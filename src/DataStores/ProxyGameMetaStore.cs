/*
 * Forwards game metadata lookups by integer key to the GameMetaAccessor gRPC service without
 * caching. The single-key Get returns the first value or null. The batch Get copies the reply's
 * values into an array in reply order, sized by the reply rather than by the requested keys.
 */
using Kallax.Shared;
using Kallax.Shared.Model;

namespace QuaroZo.Client.DataStores;

public class ProxyGameMetaStore : IDataStore<GameMeta>
{
    private GameMetaAccessor.GameMetaAccessorClient client;

    public ProxyGameMetaStore(GameMetaAccessor.GameMetaAccessorClient client)
    {
        this.client = client;
    }

    public async Task<GameMeta?> Get(int key)
    {
        var request = new GameMetaAccessor_GetRequest { Keys = { key } };
        var response = (await client.GetAsync(request)).Values;
        return response?.FirstOrDefault();
    }

    public async Task<GameMeta[]> Get(IEnumerable<int> keys)
    {
        var request = new GameMetaAccessor_GetRequest { Keys = { keys } };
        var response = (await client.GetAsync(request)).Values;
        
        // The array length follows the reply, so keys the server returns nothing for make the
        // result shorter.
        var convertedResult = new GameMeta[response.Count];
        var i = 0;
        
        foreach (var item in response)
        {
            convertedResult[i] = item;
            i++;
        }
        
        return convertedResult;
    }
}
