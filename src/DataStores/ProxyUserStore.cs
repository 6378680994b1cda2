/*
 * Forwards user lookups by integer key to the UserAccessor gRPC service without caching. The
 * single-key Get yields the first user in the reply or null. The batch Get copies every returned
 * user into an array in reply order.
 */
using Kallax.Shared;
using Kallax.Shared.Model;

namespace QuaroZo.Client.DataStores;

public class ProxyUserStore : IDataStore<User>
{
    private UserAccessor.UserAccessorClient client;

    public ProxyUserStore(UserAccessor.UserAccessorClient client)
    {
        this.client = client;
    }

    public async Task<User?> Get(int key)
    {
        var request = new UserAccessor_GetRequest { Keys = { key } };
        var response = (await client.GetAsync(request)).Values;
        return response?.FirstOrDefault();
    }

    public async Task<User[]> Get(IEnumerable<int> keys)
    {
        var request = new UserAccessor_GetRequest { Keys = { keys } };
        var response = (await client.GetAsync(request)).Values;
        
        // The array holds exactly what the server returned, so it can be shorter than the key
        // list.
        var convertedResult = new User[response.Count];
        var i = 0;
        
        foreach (var item in response)
        {
            convertedResult[i] = item;
            i++;
        }
        
        return convertedResult;
    }
}
