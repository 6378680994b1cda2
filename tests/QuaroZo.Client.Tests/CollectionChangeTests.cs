using Grpc.Core;
using Kallax.Shared;
using Kallax.Shared.Model;
using MudBlazor;
using QuaroZo.Client.AppStates;
using QuaroZo.Client.DataStores;

namespace QuaroZo.Client.Tests;

/// <summary>
/// Changes to the own collection.
/// </summary>
[Collection(nameof(Stack))]
public class CollectionChangeTests
{
    /// <summary>
    /// Not readonly, because the tests assign the new user's services to it.
    /// </summary>
    private Services services = new();

    private ICollectionAppState Collection => services.Get<ICollectionAppState>();

    /// <summary>
    /// Meta 1 is Catan, as the titles asserted below show.
    /// </summary>
    private async Task<GameMeta> Meta(int metaRef) => (await services.Get<IDataStore<GameMeta>>().Get(metaRef))!;

    [Fact]
    public async Task AddsUpdatesAndRemovesGames()
    {
        (services, var username) = await Services.NewUser();
        var catan = await Meta(1);
        Assert.Empty((await Collection.Instances())!);

        var added = (await Collection.CreateInstance(catan))!.Value;
        Assert.Equal(("Catan", Source.Kallax), (added.Meta.Title, added.Instance.Source));
        Assert.True(Collection.Contains(catan));

        added.Instance.Searchable = false;
        await Collection.UpdateInstance(added.Instance);
        // A second, separate sign-in of the same user reads the collection from the backend, which
        // shows that the Searchable change was stored and not only held in this client's state.
        var stored = Services.SignIn(username, "password-1");
        var self = (await stored.Get<IAccountAppState>().Self())!;
        Assert.False(Assert.Single((await stored.Get<IDataStore<Kallax.Shared.Model.Collection>>().Get(self.CollectionRef))!.Games).Searchable);

        await Collection.RemoveInstance(added.Instance);
        Assert.False(Collection.Contains(catan));
        Assert.Empty((await Collection.Instances())!);
    }

    [Fact]
    public async Task ImportsABoardGameGeekThing()
    {
        (services, _) = await Services.NewUser();

        // The BoardGameGeek instance id comes back as the instance's ExternalRef, with
        // BoardGameGeek as the source.
        var imported = (await Collection.ImportInstance(new BGGThing { GameId = 13, InstanceId = 777 }))!.Value;

        Assert.Equal(("Catan", Source.BoardGameGeek, 777), (imported.Meta.Title, imported.Instance.Source, imported.Instance.ExternalRef));
        Assert.True(Collection.Contains(imported.Meta));
    }

    [Fact]
    public async Task OwnedWhileAnotherInstanceOfTheGameIsLeft()
    {
        (services, _) = await Services.NewUser();
        var catan = await Meta(1);
        var both = (await Collection.CreateInstances([catan, catan])).ToArray();

        // Contains stays true while one instance of the game is left, and turns false only when
        // the last one is removed.
        await Collection.RemoveInstance(both[0].Instance);
        Assert.True(Collection.Contains(catan));

        await Collection.RemoveInstance(both[1].Instance);
        Assert.False(Collection.Contains(catan));
    }

    [Fact]
    public async Task RefusedRemovalIsRethrownWithAMessage()
    {
        (services, _) = await Services.NewUser();
        await Collection.CreateInstance(await Meta(1));

        // Ref 999999 is expected to be unknown to the backend, so the removal is refused: the
        // RpcException reaches the caller, a snackbar shows the message, and the one real instance
        // stays.
        await Assert.ThrowsAsync<RpcException>(() => Collection.RemoveInstance(new GameInstance { Ref = 999999 }));

        Assert.Single((await Collection.Instances())!);
        Assert.Contains(services.Get<ISnackbar>().ShownSnackbars, e => e.Message == "Failed to remove game(s) from collection");
    }
}
