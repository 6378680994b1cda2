/*
 * Tests ISearchHandler against the backend: queries that include or exclude collections, filters
 * over the included games, and an open search that asks the backend and fills the game cache.
 * Search returns sorted titles, so result order doesn't matter. NewCollection replaces the
 * services field with a new user's session that holds the given games, and every later helper call
 * uses that session. Tests that don't call it run in a signed-out session.
 */
using Kallax.Shared.Interfaces;
using Kallax.Shared.Model;
using QuaroZo.Client.AppServices.Search;
using QuaroZo.Client.AppStates;
using QuaroZo.Client.DataStores;

namespace QuaroZo.Client.Tests;

/// <summary>
/// Searching games in collections and in the open.
/// </summary>
[Collection(nameof(Stack))]
public class SearchTests
{
    /// <summary>
    /// Not readonly, because NewCollection swaps in a new user's session.
    /// </summary>
    private Services services = new();

    private async Task<string[]> Search(SearchQuery query) =>
        (await services.Get<ISearchHandler>().Search(query)).Select(e => e.Title).Order().ToArray();

    /// <summary>
    /// The user record the store returns serves as the reference to that user's collection.
    /// </summary>
    private async Task<IRef<Collection>> CollectionOf(int userRef) => (await services.Get<IDataStore<User>>().Get(userRef))!;

    private async Task<T[]> Get<T>(params int[] refs) where T : IRef<T> => await services.Get<IDataStore<T>>().Get(refs);

    /// <summary>
    /// A new user's collection of these games, all searchable.
    /// </summary>
    private async Task<IRef<Collection>> NewCollection(params int[] metaRefs)
    {
        (services, _) = await Services.NewUser();
        await services.Get<ICollectionAppState>().CreateInstances(await Get<GameMeta>(metaRefs));
        return (await services.Get<IAccountAppState>().Self())!;
    }

    [Fact]
    public async Task IncludedCollectionGivesItsSearchableGames()
    {
        // Bob's Agricola is hidden from searches.
        Assert.Equal(["Pandemic"], await Search(new SearchQuery() with { IncludedCollections = [await CollectionOf(2)] }));
    }

    [Fact]
    public async Task FiltersApplyToIncludedGames()
    {
        // Catan, Azul, Wingspan, Gloomhaven
        var games = await NewCollection(1, 4, 5, 7);
        // Tags are fetched by ref and keyed by name for the filters below.
        var tags = (await Get<Tag>(1, 4, 21, 22)).ToDictionary(e => e.Name);

        // Of the four games, only Azul passes all of two players, 45 minutes, Set Collection and
        // no Dice Rolling.
        Assert.Equal(["Azul"], await Search(new SearchQuery() with
        {
            IncludedCollections = [games],
            Players = 2,
            Playtime = 45,
            IncludedMechanics = [tags["Set Collection"]],
            ExcludedMechanics = [tags["Dice Rolling"]]
        }));
        Assert.Equal(["Gloomhaven"], await Search(new SearchQuery() with
        {
            IncludedCollections = [games],
            IncludedCategories = [tags["Fantasy"]],
            ExcludedCategories = [tags["Animals"]],
            Complexities = [Complexity.Heavy]
        }));
        // Title matching ignores case: "SPAN" finds Wingspan.
        Assert.Equal(["Wingspan"], await Search(new SearchQuery() with { IncludedCollections = [games], TitleQuery = "SPAN" }));
        Assert.Equal(["Azul"], await Search(new SearchQuery() with { IncludedCollections = [games], PlayersBest = 2 }));
    }

    [Fact]
    public async Task ExclusionsDropTheirGamesAndHiddenOnesStayOut()
    {
        // Catan, Azul (hidden), Pandemic; Bob has Pandemic.
        var games = await NewCollection(1, 4, 6);
        var azul = (await services.Get<ICollectionAppState>().Instances())!.Single(e => e.Meta.Title == "Azul").Instance;
        // The instance is changed locally and then sent to the backend before searching.
        azul.Searchable = false;
        await services.Get<ICollectionAppState>().UpdateInstance(azul);

        // Catan remains: Azul is hidden, and Pandemic is in the excluded collection of user 2.
        Assert.Equal(["Catan"], await Search(new SearchQuery() with { IncludedCollections = [games], ExcludedCollections = [await CollectionOf(2)] }));
    }

    [Fact]
    public async Task OpenSearchTopsUpFromTheBackendAndCachesIt()
    {
        // With no included collection the search asks the backend. Pandemic also contains "an" but
        // is in user 2's collection, so only Catan and Wingspan remain.
        var found = await Search(new SearchQuery() with { TitleQuery = "an", ExcludedCollections = [await CollectionOf(2)] });

        Assert.Equal(["Catan", "Wingspan"], found);
        // Afterwards the local GameMeta cache holds exactly the games found.
        Assert.Equal(found, services.Get<ILocalCache<GameMeta>>().Get().Select(e => e.Title).Order());
    }
}
