/*
 * Keeps the signed-in user's game collection in memory and routes every add, import, remove and
 * update through a gRPC mutator client, then mirrors the result into local caches and in-memory
 * lists. LoadData fills three pieces of shared state together: the collection record, the per-user
 * game entities, and a set of owned meta refs that Contains answers from. Each mutating method
 * first loads that state if nothing is loaded and the user is authenticated. It then calls the
 * server and, only after the reply, updates the caches, the entity list and the meta set before
 * showing a snackbar. On gRPC failure it logs, shows an error snackbar and rethrows, and logout
 * clears the state so the next call reloads.
 */
using Kallax.Shared;
using Kallax.Shared.CollectionMutator;
using Kallax.Shared.Interfaces;
using Kallax.Shared.Model;
using QuaroZo.Client.DataStores;
using QuaroZo.Client.DataStores.Model;
using QuaroZo.Client.Utils;
using Microsoft.Extensions.Logging;
using MudBlazor;
using System.Collections.ObjectModel;

namespace QuaroZo.Client.AppStates;


public interface ICollectionAppState
{
    public Task<IReadOnlyCollection<GameEntity>?> Instances();

    public Task<GameEntity?> ImportInstance(BGGThing thing);
    public Task<IEnumerable<GameEntity>> ImportInstances(IReadOnlyCollection<BGGThing> things);


    public Task<GameEntity?> CreateInstance(GameMeta meta);
    public Task<IEnumerable<GameEntity>> CreateInstances(IReadOnlyCollection<GameMeta> metas);

    public Task RemoveInstance(GameInstance instance);
    public Task RemoveInstances(IReadOnlyCollection<GameInstance> instances);

    public Task UpdateInstance(GameInstance instance);

    public Task UpdateInstances(IReadOnlyCollection<GameInstance> instances);

    public bool Contains(IRef<GameMeta> meta);
}

public class CollectionAppState : AppState, ICollectionAppState
{

    private readonly ILogger<CollectionAppState> Log;
    private readonly ISnackbar snackbar;
    private readonly IDataStore<Kallax.Shared.Model.Collection> collectionStore;
    private readonly ILocalCache<Kallax.Shared.Model.Collection> collectionCache;
    private readonly ILocalCache<GameInstance> instanceCache;
    private readonly IGameEntityStore gameEntityStore;
    private readonly IAccountAppState accountState;
    private readonly CollectionMutator.CollectionMutatorClient client;

    /// <summary>
    /// _collection and _games stay null until LoadData succeeds, and OnLogout resets them to null.
    /// </summary>
    private Kallax.Shared.Model.Collection? _collection;
    //Per-user games
    private List<GameEntity>? _games;
    /// <summary>
    /// Int meta refs that have at least one owned instance; Contains checks a meta's Identifier
    /// against this set, so the set must follow every add and remove.
    /// </summary>
    private HashSet<int> _ownedMetas;

    public CollectionAppState(
        ILogger<CollectionAppState> Log,
        ISnackbar snackbar,
        IDataStore<Kallax.Shared.Model.Collection> collectionStore,
        ILocalCache<Kallax.Shared.Model.Collection> collectionCache,
        ILocalCache<GameInstance> instanceCache,
        IGameEntityStore gameEntityStore,
        IAccountAppState accountState,
        CollectionMutator.CollectionMutatorClient client)
    {
        this.Log = Log;
        this.snackbar = snackbar;
        this.collectionStore = collectionStore;
        this.collectionCache = collectionCache;
        this.instanceCache = instanceCache;
        this.gameEntityStore = gameEntityStore;
        this.accountState = accountState;
        this.client = client;

        // Created here rather than left null, because Contains reads it before any load and
        // OnLogout clears it in place.
        this._ownedMetas = new();
    }

    public bool Contains(IRef<GameMeta> meta)
    {
        return this._ownedMetas.Contains(meta.Identifier);
    }

    public async Task<IReadOnlyCollection<GameEntity>?> Instances()
    {
        // Loads lazily on first use. When the user is not authenticated, or LoadData finds no user
        // or collection, _games stays null and this returns null, so a later call tries the load
        // again.
        if (this._games == null && IsAuthenticated)
        {
            await this.LoadData();
        }
        return this._games?.AsReadOnly();
    }

    public async Task<GameEntity?> ImportInstance(BGGThing thing)
    {
        // Wraps the single item in a one-element array and returns the first entity of the batch
        // result; the other single-item methods reuse their batch versions the same way.
        return (await ImportInstances(new[] { thing })).First();
    }

    public async Task<IEnumerable<GameEntity>> ImportInstances(IReadOnlyCollection<BGGThing> things)
    {
        if (this._games == null && IsAuthenticated)
        {
            await this.LoadData();
        }

        try
        {
            var request = new CollectionMutator_ImportRequest
            {
                CollectionRef = _collection.Ref,
                Things = { things }
            };

            var reply = await client.ImportAsync(request);

            // Caches the instances exactly as the server returned them, then resolves each into a
            // GameEntity that pairs the instance with its meta.
            instanceCache.Add(reply.Instances);

            var entities = (await gameEntityStore.Get(reply.Instances))
                .ToList();

            this._games.AddRange(entities);
            foreach (var e in entities)
            {
                // Adding a meta ref that is already present from another instance leaves one entry
                // in the set.
                this._ownedMetas.Add(e.Meta.Ref);
            }

            var user = await accountState.Self();

            var owner = new OwnerRef { UserRef = user.Ref };
            // Builds a new Collection whose Games are the old refs followed by one GameInstanceRef
            // per imported entity, all owned by the current user; for example, 3 existing refs and
            // 2 imports give 5. CreateInstances appends to the existing list instead.
            this._collection = new Kallax.Shared.Model.Collection()
            {
                Ref = _collection.Ref,
                Games =
                {
                    this._collection.Games.Concat(entities.Select(e => new GameInstanceRef
                    {
                        Owner = owner,
                        MetaRef = e.Meta.Ref,
                        InstanceRef = e.Instance.Ref,
                        Searchable = e.Instance.Searchable
                    }))
                },
            };

            // Re-caches the collection so the local copy includes the new refs.
            collectionCache.Add(this._collection);


            AddedNotification(entities);

            return entities;
        }
        catch (Grpc.Core.RpcException ex)
        {
            Log.LogError(ex, "Failed to create instances!");
            FailureNotification("Failed to import game(s)");
            // Rethrows after the error snackbar so callers can react; when the mutator call itself
            // fails, no local state has been changed yet.
            throw;
        }
    }


    public async Task<GameEntity?> CreateInstance(GameMeta meta)
    {
        return (await CreateInstances(new[] { meta })).First();
    }

    public async Task<IEnumerable<GameEntity>> CreateInstances(IReadOnlyCollection<GameMeta> metas)
    {
        if (this._games == null && IsAuthenticated)
        {
            await this.LoadData();
        }

        try
        {

            var request = new CollectionMutator_AddRequest
            {
                CollectionRef = _collection.Ref,
                GameMetaRefs = { metas.Select(x => x.Ref) }
            };

            var reply = await client.AddAsync(request);

            instanceCache.Add(reply.Instances);

            //Get entities via single point of entrance
            var entities = (await gameEntityStore.Get(reply.Instances)).ToList();

            this._games.AddRange(entities);

            foreach (var e in entities)
            {
                this._ownedMetas.Add(e.Meta.Ref);
            }

            var user = await accountState.Self();

            var owner = new OwnerRef { UserRef = user.Ref };
            var gameRefs = entities.Select(e => new GameInstanceRef
            {
                Owner = owner,
                MetaRef = e.Meta.Ref,
                InstanceRef = e.Instance.Ref,
                Searchable = e.Instance.Searchable,
            });

            // Appends the new refs to the loaded collection object in place, then re-caches it.
            this._collection.Games.AddRange(gameRefs);

            collectionCache.Add(this._collection);
            AddedNotification(entities);

            return entities;
        }
        catch (Grpc.Core.RpcException ex)
        {
            Log.LogError(ex, "Failed to create instances!");
            FailureNotification("Failed to add game(s) to collection");
            throw;
        }
    }



    public async Task RemoveInstance(GameInstance instance)
    {
        await this.RemoveInstances(new[] { instance });
    }

    public async Task RemoveInstances(IReadOnlyCollection<GameInstance> instances)
    {
        if (this._games == null && IsAuthenticated)
        {
            await this.LoadData();
        }

        try
        {
            var request = new CollectionMutator_RemoveRequest
            {
                CollectionRef = _collection.Ref,
                InstanceRefs = { instances.Select(x => x.Ref) },
            };

            await client.RemoveAsync(request);

            // Local removal runs only after RemoveAsync returns, so a failed call leaves the cache
            // and lists unchanged.
            instanceCache.Remove(instances);


            // A set of removed instance refs keeps each membership test below constant time.
            var removedInstanceRefs = instances.Select(e => e.Ref)
                                                .ToHashSet();

            _games = _games?.Where(e => !removedInstanceRefs.Contains(e.Instance.Ref)).ToList() ?? new List<GameEntity>();

            // Rebuilt from the remaining games rather than removing each meta, because several
            // instances can share one meta: with two copies of meta 7 and one removed, 7 stays
            // owned.
            this._ownedMetas = this._games
                                    .Select(e => e.Meta.Ref)
                                    .ToHashSet();

            //remove instanceref from collection
            foreach (var c in this._collection.Games.Clone())
            {
                // The loop walks a clone of Games, so Remove can change the real list without
                // disturbing the enumeration.
                if (removedInstanceRefs.Contains(c.InstanceRef))
                {
                    this._collection.Games.Remove(c);
                }
            }

            // Re-cached even when no ref matched, so the cached copy mirrors the in-memory one.
            collectionCache.Add(this._collection);

            RemovedNotification(instances);
        }
        catch (Grpc.Core.RpcException ex)
        {
            Log.LogError(ex, "Failed to remove instances!");
            FailureNotification("Failed to remove game(s) from collection");
            throw;
        }
    }


    public async Task UpdateInstance(GameInstance instance)
    {
        await this.UpdateInstances(new[] { instance });
    }

    public async Task UpdateInstances(IReadOnlyCollection<GameInstance> instances)
    {
        if (this._games == null && IsAuthenticated)
        {
            await this.LoadData();
        }

        try
        {
            var request = new CollectionMutator_UpdateRequest
            {
                CollectionRef = _collection.Ref,
                Instances = { instances }
            };

            var reply = await client.UpdateAsync(request);

            // The cache takes the server's returned instances, while the Searchable flags below
            // come from the instances the caller sent.
            this.instanceCache.Add(reply.Instances);

            //Update dto to match changes if there's already a search dto alive
            var updateLookup = instances
                .ToDictionarySafe<GameInstance, int, bool>(
                    e => e.Ref,
                    e => e.Searchable);

            // Only the Searchable flag of matching GameInstanceRefs is copied. For example, if
            // instance 42 was sent with Searchable false, the ref for 42 becomes non-searchable
            // and every other ref keeps its value.
            foreach (var reference in this._collection.Games)
            {
                if (updateLookup.TryGetValue(reference.InstanceRef, out var searchable))
                {
                    reference.Searchable = searchable;
                }
            }

            UpdatedNotification(instances);
        }
        catch (Grpc.Core.RpcException ex)
        {
            Log.LogError(ex, "Failed to update instances!");
            FailureNotification("Failed to update game(s) in collection");
            throw;
        }
    }

    /// <summary>
    /// Each early return leaves _games null, so the lazy checks in the public methods retry the
    /// load later. _collection is assigned before its null test, so a missing collection also
    /// leaves it null.
    /// </summary>
    private async Task LoadData()

    {
        Kallax.Shared.Model.User? self = await accountState.Self();
        if (self == null)
        {
            Log.LogWarning("Failed to load data, user was null");
            return;
        }


        _collection = await collectionStore.Get(self);
        if (_collection == null)
        {
            Log.LogWarning("Failed to load data, collection was null");
            return;
        }

        var gameEntities = (await gameEntityStore.Get(_collection))
                                        .ToList();

        this._games = gameEntities;
        // _games and _ownedMetas are built from the same list, so Contains agrees with what
        // Instances returns.
        this._ownedMetas = gameEntities.Select(e => e.Meta.Ref).ToHashSet();
    }

    public override async Task OnInitialized(bool authenticated)
    {
        if (authenticated)
        {
            await LoadData();
        }
    }

    public override Task OnAuthenticated()
    {
        // Reloads on sign-in even if data is already loaded, replacing the earlier state.
        return LoadData();
    }

    public override Task OnLogout()
    {
        this._collection = null;
        this._games = null;
        // The set is cleared in place instead of set to null, because Contains dereferences it
        // unconditionally.
        this._ownedMetas.Clear();
        Log.LogInformation("CollectionAppState - Cleared");
        return Task.CompletedTask;
    }

    private void AddedNotification(List<GameEntity> entities)
    {
        // Each notification helper shows nothing for an empty batch, a single-item message for
        // one, and a count for more.
        if (entities.Count == 0)
        {
            return;
        }

        if (entities.Count == 1)
        {
            snackbar.Add($"{entities[0].Meta.Title} added to collection", Severity.Success);
        }
        else
        {
            snackbar.Add($"Added {entities.Count} games added to collection", Severity.Success);
        }
    }

    private void RemovedNotification(IReadOnlyCollection<GameInstance> instances)
    {
        if (instances.Count == 0)
        {
            return;
        }

        if (instances.Count == 1)
        {
            snackbar.Add("Removed game from your collection", Severity.Success);
        }
        else
        {
            snackbar.Add($"{instances.Count} game(s) removed from collection", Severity.Success);
        }
    }

    private void UpdatedNotification(IReadOnlyCollection<GameInstance> instances)
    {
        if (instances.Count == 0)
        {
            return;
        }

        if (instances.Count == 1)
        {
            snackbar.Add("Game updated", Severity.Success);
        }
        else
        {
            snackbar.Add($"Updated {instances.Count} games", Severity.Success);
        }
    }

    /// <summary>
    /// Shared error snackbar used by every catch block before it rethrows.
    /// </summary>
    private void FailureNotification(string msg)
    {
        snackbar.Add(msg, Severity.Error);
    }
}
