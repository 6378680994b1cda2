/*
 * Runs a game search for a SearchQuery. It first turns the included and excluded collections into
 * game references. It then loads candidates from the local cache when no collection is included,
 * or from the data store otherwise, and narrows them with the query's filters in AsFilteredResult.
 * Only a cache-based search with fewer than 20 local matches also asks the server, adds the reply
 * to the cache and appends it after the local results.
 */
using QuaroZo.Client.DataStores;
using QuaroZo.Client.Utils;
using Kallax.Shared;
using Kallax.Shared.Interfaces;
using Kallax.Shared.Model;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using System.Web;

namespace QuaroZo.Client.AppServices.Search;

public interface ISearchHandler
{
    public Task<IEnumerable<GameMeta>> Search(SearchQuery query);
}

public class SearchHandler : ISearchHandler
{
    private ILogger<SearchHandler> Log { get; init; }
    private IDataStore<Collection> CollectionStore { get; init; }
    private IDataStore<GameMeta> Store { get; init; }
    private ILocalCache<GameMeta> Cache { get; init; }

    private GameMetaAccessor.GameMetaAccessorClient Client { get; init; }

    public SearchHandler(ILogger<SearchHandler> Log, IDataStore<Collection> collectionStore, IDataStore<GameMeta> store, ILocalCache<GameMeta> cache, GameMetaAccessor.GameMetaAccessorClient client)
    {
        this.Log = Log;
        this.CollectionStore = collectionStore;
        this.Store = store;
        this.Cache = cache;
        this.Client = client;
    }
    public async Task<IEnumerable<GameMeta>> Search(SearchQuery query)
    {
        // Included and excluded collections are fetched in one call, so the lookups below can use
        // either kind from the same result.
        var collections = await DataStoreUtil.Get(CollectionStore, query.IncludedCollections.Concat(query.ExcludedCollections));

        var excludedGames = new HashSet<int>();
        IEnumerable<GameInstanceRef> includedGames = [];
        // Whenever exclusions exist, both sets are read through a dictionary keyed by collection
        // ref, because the fetched list mixes included and excluded collections.
        if (query.ExcludedCollections.Length > 0)
        {
            var collectionDict = collections.ToDictionarySafe(e => e.Ref);

            excludedGames = query.ExcludedCollections.SelectMany(e => collectionDict[e.Identifier].Games).Select(e => e.MetaRef).ToHashSet();

            // Only searchable games are included, as in the branch below.
            includedGames = query.IncludedCollections.SelectMany(e => collectionDict[e.Identifier].Games).Where(e => e.Searchable).DistinctBy(e => e.MetaRef).Where(e => !excludedGames.Contains(e.MetaRef));
        }
        else if (!query.IsWildcardSearch)
        {
            // With no exclusions, the fetched list holds only included collections and can be used
            // as it is.
            includedGames = collections.SelectMany(e => e.Games).Where(e => e.Searchable).DistinctBy(e => e.MetaRef);
        }

        IEnumerable<GameMeta> games = [];

        // A wildcard search ignores includedGames and starts from every cached game, dropping only
        // those in excluded collections.
        if (query.IsWildcardSearch)
        {
            games = Cache.Get().Where_Conditional(excludedGames.Count > 0, e => !excludedGames.Contains(e.Ref));
        }
        else
        {
            games = await DataStoreUtil.Get(Store, includedGames);
        }

        games = AsFilteredResult(games, query);

        // A collection-scoped search never goes to the server; the store result after filtering is
        // final.
        if(!query.IsWildcardSearch)
        {
            return games;
        }

        // Only the first 20 matches are counted. For example, 25 cache matches return at once,
        // while 12 matches trigger the server request below.
        if (games.Take(20).Count() == 20)
        {
            return games;
        }

        var serverGames = await ServerRequest(query);

        // The server reply is cached before the exclusion and complexity filters run, so excluded
        // games still reach the cache.
        Cache.Add(serverGames);

        // The server got the other filters through AsProto; only exclusion and complexity are
        // applied again here.
        serverGames = serverGames.Where_Conditional(excludedGames.Count > 0, e => !excludedGames.Contains(e.Ref)).Contains_IfNotNull(query.Complexities, g => g.Complexity);

        // DistinctBy keeps the first item for each Ref, so a cached copy wins over the server copy
        // of the same game.
        return games.Concat(serverGames).DistinctBy(e => e.Ref);
    }

    private async Task<IEnumerable<GameMeta>> ServerRequest(SearchQuery query)
    {
        try
        {
            // Any failure is logged and yields an empty list, so the search falls back to the
            // local matches.
            return (await Client.SearchAsync(new GameMetaAccessor_SearchRequest() { Query = query.AsProto() })).Values;
        }
        catch (Exception e)
        {
            Log.LogError(e, "SearchHandler failed with exception");
            return [];
        }
    }

    /// <summary>
    /// Each filter is chained by a helper whose name suggests it is skipped when its query value is
    /// null or empty. The title match ignores case.
    /// </summary>
    private static IEnumerable<GameMeta> AsFilteredResult(IEnumerable<GameMeta> games, SearchQuery query)
    {
        return games.Where_IfNotNull(query.Players, g => g.Players.InRange(query.Players.Value))
                    .Where_IfNotNull(query.PlayersBest, g => g.PlayersRecommended.InRange(query.PlayersBest.Value))
                    .Where_IfNotNull(query.Playtime, g => g.Playtime.InRange(query.Playtime.Value))
                    .Contains_IfNotNull(query.Complexities, g => g.Complexity)
                    .IsSubSet_IfNotEmpty(query.IncludedMechanics, g => g.Mechanics)
                    .IsDisjoint(query.ExcludedMechanics, g => g.Mechanics)
                    .IsSubSet_IfNotEmpty(query.IncludedCategories, g => g.Categories)
                    .IsDisjoint(query.ExcludedCategories, g => g.Categories)
                    .Where_IfNotNull(query.TitleQuery, g => g.Title.Contains(query.TitleQuery, StringComparison.OrdinalIgnoreCase));
    }
}
