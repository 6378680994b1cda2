/*
 * Forwards public profile lookups by integer key to the PublicUserProfileAccessor gRPC service
 * without caching. The single-key Get goes through the batch Get and takes its first element, or
 * null when the reply is empty. Results keep the reply's order and count.
 */
using Kallax.Shared;
using Kallax.Shared.Model;

namespace QuaroZo.Client.DataStores;

public class ProxyPublicProfileStore : IDataStore<PublicUserProfile>
{
    private PublicUserProfileAccessor.PublicUserProfileAccessorClient client;

    public ProxyPublicProfileStore(PublicUserProfileAccessor.PublicUserProfileAccessorClient client)
    {
        this.client = client;
    }

    public async Task<PublicUserProfile?> Get(int key)
    {
        var set = await Get(new[] { key });
        return set.FirstOrDefault();
    }

    public async Task<PublicUserProfile[]> Get(IEnumerable<int> keys)
    {
        var request = new PublicUserProfileAccessor_GetRequest() { Keys = { keys } };
        var response = (await client.GetAsync(request)).Values;
        
        // Sized by the reply's count, so an unknown key shortens the array instead of leaving a
        // null slot.
        var convertedResult = new PublicUserProfile[response.Count];
        var i = 0;
        
        foreach (var item in response)
        {
            convertedResult[i] = item;
            i++;
        }
        
        return convertedResult;
    }
}
