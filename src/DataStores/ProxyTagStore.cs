/*
 * Forwards tag lookups by integer key to the TagAccessor gRPC service without caching. Get with
 * one key returns the first returned tag or null. Get with many keys returns an array holding the
 * reply's tags in the order received.
 */
using Kallax.Shared;
using Kallax.Shared.Model;

namespace QuaroZo.Client.DataStores;

public class ProxyTagStore : IDataStore<Tag>
{
    private TagAccessor.TagAccessorClient client;

    public ProxyTagStore(TagAccessor.TagAccessorClient client)
    {
        this.client = client;
    }

    public async Task<Tag?> Get(int key)
    {
        var request = new TagAccessor_GetRequest() { Keys = { key } };
        var response = (await client.GetAsync(request)).Values;
        return response?.FirstOrDefault();
    }

    public async Task<Tag[]> Get(IEnumerable<int> keys)
    {
        var request = new TagAccessor_GetRequest() { Keys = { keys } };
        var response = (await client.GetAsync(request)).Values;
        
        // The length comes from the reply, not from the requested keys, so missing tags shorten
        // the result.
        var convertedResult = new Tag[response.Count];
        var i = 0;
        
        foreach (var item in response)
        {
            convertedResult[i] = item;
            i++;
        }
        
        return convertedResult;
    }
}
