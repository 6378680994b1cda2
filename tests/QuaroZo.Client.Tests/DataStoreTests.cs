/*
 * Tests the client's data stores against the running backend: each stored type is fetched by key
 * through IDataStore<T> from a fresh Services set. The cache-backed store is checked to answer
 * cached keys locally, fetch only the misses, and cache what it fetched. The Stack collection
 * keeps these tests from running alongside the other tests that share that backend.
 */
using Kallax.Shared.Interfaces;
using Kallax.Shared.Model;
using Microsoft.Extensions.DependencyInjection;
using QuaroZo.Client.DataStores;

namespace QuaroZo.Client.Tests;

/// <summary>
/// The stores of each stored type, and their cache.
/// </summary>
[Collection(nameof(Stack))]
public class DataStoreTests
{
    private readonly Services services = new();

    /// <summary>
    /// Gives null when the store has no item for the key, so a failed Equal shows a missing item
    /// instead of throwing.
    /// </summary>
    private async Task<int?> Fetched<T>(int key) where T : IRef<T> => (await services.Get<IDataStore<T>>().Get(key))?.Identifier;

    [Fact]
    public async Task EveryStoredTypeIsServed()
    {
        Assert.Equal(1, await Fetched<GameMeta>(1));
        Assert.Equal(6, await Fetched<GameInstance>(6));
        Assert.Equal(12, await Fetched<Collection>(12));
        Assert.Equal(4, await Fetched<Tag>(4));
        Assert.Equal(2, await Fetched<User>(2));
        Assert.Equal(3, await Fetched<PublicUserProfile>(3));
    }

    [Fact]
    public async Task CachedValuesAreAnsweredLocallyAndOnlyMissesAsked()
    {
        var cache = services.Get<ILocalCache<Tag>>();
        // Tag 1 is put in the cache under a name of the test's own, so seeing that name in the
        // result shows the cache answered it.
        cache.Add(new Tag { Ref = 1, Name = "kept here" });

        var tags = await services.Get<IDataStore<Tag>>().Get([1, 2, 999]);

        // Key 999 has no tag and is left out of the array instead of appearing as null; keys 1 and
        // 2 come back in the asked order.
        Assert.Equal(["kept here", "Hand Management"], tags.Select(e => e.Name));
        Assert.True(cache.TryGetValue(2, out _));
        Assert.Null(await services.Get<IDataStore<Tag>>().Get(999));
        Assert.False(cache.TryGetValue(999, out _));

        // Built over the keyed "proxy" store with a ServerSideIgnoreLocalCache; the assertion
        // shows both keys still come back.
        var uncached = new CachedDataStore<Tag>(services.Context.Services.GetRequiredKeyedService<IDataStore<Tag>>("proxy"), new ServerSideIgnoreLocalCache<Tag>());
        Assert.Equal([1, 2], (await uncached.Get([1, 2])).Select(e => e.Ref));
    }
}
