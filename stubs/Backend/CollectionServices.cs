// Stand-in for the site's game, collection and folder services, working on the in-memory store.
using Grpc.Core;
using Kallax.Shared;
using Kallax.Shared.CollectionMutator;
using Kallax.Shared.Model;

namespace StubBackend;

public class GameMetaAccessorService(Store store) : GameMetaAccessor.GameMetaAccessorBase
{
    public override Task<GameMetaAccessor_GetReply> Get(GameMetaAccessor_GetRequest request, ServerCallContext context)
    {
        lock (store)
        {
            return Task.FromResult(new GameMetaAccessor_GetReply { Values = { request.Keys.Where(store.Metas.ContainsKey).Select(k => store.Metas[k].Clone()) } });
        }
    }

    /// <summary>
    /// Every filter of the query that is set applies; tags are matched by Ref.
    /// </summary>
    public override Task<GameMetaAccessor_SearchReply> Search(GameMetaAccessor_SearchRequest request, ServerCallContext context)
    {
        lock (store)
        {
            var q = request.Query;
            HashSet<int> MetasOf(IEnumerable<int> collections) =>
                collections.Where(store.Collections.ContainsKey).SelectMany(c => store.Collections[c].Games).Select(g => g.MetaRef).ToHashSet();
            var included = MetasOf(q.IncludedCollections);
            var excluded = MetasOf(q.ExcludedCollections);

            var games = store.Metas.Values.Where(g =>
                (q.IncludedCollections.Count == 0 || included.Contains(g.Ref)) &&
                !excluded.Contains(g.Ref) &&
                (q.Complexities.Count == 0 || q.Complexities.Contains(g.Complexity)) &&
                q.IncludedMechanics.All(m => g.Mechanics.Any(t => t.Ref == m)) &&
                !g.Mechanics.Any(t => q.ExcludedMechanics.Contains(t.Ref)) &&
                q.IncludedCategories.All(c => g.Categories.Any(t => t.Ref == c)) &&
                !g.Categories.Any(t => q.ExcludedCategories.Contains(t.Ref)) &&
                (!q.HasTitle || g.Title.Contains(q.Title, StringComparison.OrdinalIgnoreCase)) &&
                (!q.HasPlayers || g.Players.InRange(q.Players)) &&
                (!q.HasPlayersBest || g.PlayersRecommended.InRange(q.PlayersBest)) &&
                (!q.HasPlaytime || g.Playtime.InRange(q.Playtime)));

            return Task.FromResult(new GameMetaAccessor_SearchReply { Values = { games.Select(g => g.Clone()) } });
        }
    }
}

public class GameInstanceAccessorService(Store store) : GameInstanceAccessor.GameInstanceAccessorBase
{
    public override Task<GameInstanceAccessor_GetReply> Get(GameInstanceAccessor_GetRequest request, ServerCallContext context)
    {
        lock (store)
        {
            return Task.FromResult(new GameInstanceAccessor_GetReply { Values = { request.Keys.Where(store.Instances.ContainsKey).Select(k => store.Instances[k].Clone()) } });
        }
    }
}

public class CollectionAccessorService(Store store) : CollectionAccessor.CollectionAccessorBase
{
    public override Task<CollectionAccessor_GetReply> Get(CollectionAccessor_GetRequest request, ServerCallContext context)
    {
        lock (store)
        {
            return Task.FromResult(new CollectionAccessor_GetReply { Values = { request.Keys.Where(store.Collections.ContainsKey).Select(k => store.Collections[k].Clone()) } });
        }
    }
}

public class TagAccessorService(Store store) : TagAccessor.TagAccessorBase
{
    public override Task<TagAccessor_GetReply> Get(TagAccessor_GetRequest request, ServerCallContext context)
    {
        lock (store)
        {
            return Task.FromResult(new TagAccessor_GetReply { Values = { request.Keys.Where(store.Tags.ContainsKey).Select(k => store.Tags[k].Clone()) } });
        }
    }
}

/// <summary>
/// Folders belong to the caller's own collection.
/// </summary>
public class GroupAccessorService(Store store) : GroupAccessor.GroupAccessorBase
{
    public override Task<GroupAccessor_GetReply> Get(GroupAccessor_GetRequest request, ServerCallContext context)
    {
        lock (store)
        {
            var me = store.OwnerOf(request.CollectionRef, context);
            return Task.FromResult(new GroupAccessor_GetReply { Values = { me.Groups.Select(g => g.Clone()) } });
        }
    }
}

public class GroupMutatorService(Store store) : GroupMutator.GroupMutatorBase
{
    public override Task<GroupMutator_CreateReply> Create(GroupMutator_CreateRequest request, ServerCallContext context)
    {
        lock (store)
        {
            var me = store.OwnerOf(request.CollectionRef, context);
            var group = request.Value.Clone();
            group.Ref = store.NextRef();
            me.Groups.Add(group);
            return Task.FromResult(new GroupMutator_CreateReply { Value = group.Clone() });
        }
    }

    public override Task<GroupMutator_DeleteReply> Delete(GroupMutator_DeleteRequest request, ServerCallContext context)
    {
        lock (store)
        {
            var me = store.OwnerOf(request.CollectionRef, context);
            if (me.Groups.RemoveAll(g => g.Ref == request.GroupRef) == 0)
            {
                throw Store.Fail(StatusCode.NotFound, "No such folder");
            }
            return Task.FromResult(new GroupMutator_DeleteReply());
        }
    }
}

/// <summary>
/// Changes the caller's own collection; its refs follow every change of its instances.
/// </summary>
public class CollectionMutatorService(Store store) : CollectionMutator.CollectionMutatorBase
{
    private static string Today => DateTime.UtcNow.ToString("yyyy-MM-dd");

    /// <summary>
    /// Each thing becomes an instance of the meta whose BoardGameGeek id is its GameId; things
    /// of games the store doesn't know are left out.
    /// </summary>
    public override Task<CollectionMutator_ImportReply> Import(CollectionMutator_ImportRequest request, ServerCallContext context)
    {
        lock (store)
        {
            var me = store.OwnerOf(request.CollectionRef, context);
            var reply = new CollectionMutator_ImportReply();
            foreach (var thing in request.Things)
            {
                var meta = store.Metas.Values.FirstOrDefault(m => m.ExternalId == thing.GameId);
                if (meta != null)
                {
                    reply.Instances.Add(store.AddInstance(me, meta.Ref, Source.BoardGameGeek, thing.InstanceId, Today).Clone());
                }
            }
            return Task.FromResult(reply);
        }
    }

    public override Task<CollectionMutator_AddReply> Add(CollectionMutator_AddRequest request, ServerCallContext context)
    {
        lock (store)
        {
            var me = store.OwnerOf(request.CollectionRef, context);
            if (request.GameMetaRefs.Any(r => !store.Metas.ContainsKey(r)))
            {
                throw Store.Fail(StatusCode.NotFound, "No such game");
            }
            return Task.FromResult(new CollectionMutator_AddReply { Instances = { request.GameMetaRefs.Select(r => store.AddInstance(me, r, Source.Kallax, 0, Today).Clone()) } });
        }
    }

    public override Task<CollectionMutator_RemoveReply> Remove(CollectionMutator_RemoveRequest request, ServerCallContext context)
    {
        lock (store)
        {
            var games = GamesOf(request.CollectionRef, request.InstanceRefs, context);
            foreach (var instanceRef in request.InstanceRefs)
            {
                games.Remove(games.First(g => g.InstanceRef == instanceRef));
                store.Instances.Remove(instanceRef);
            }
            return Task.FromResult(new CollectionMutator_RemoveReply());
        }
    }

    public override Task<CollectionMutator_UpdateReply> Update(CollectionMutator_UpdateRequest request, ServerCallContext context)
    {
        lock (store)
        {
            var games = GamesOf(request.CollectionRef, request.Instances.Select(i => i.Ref), context);
            var reply = new CollectionMutator_UpdateReply();
            foreach (var instance in request.Instances)
            {
                var stored = store.Instances[instance.Ref];
                stored.Searchable = instance.Searchable;
                stored.Tags.Clear();
                stored.Tags.Add(instance.Tags);
                games.First(g => g.InstanceRef == instance.Ref).Searchable = instance.Searchable;
                reply.Instances.Add(stored.Clone());
            }
            return Task.FromResult(reply);
        }
    }

    private Google.Protobuf.Collections.RepeatedField<GameInstanceRef> GamesOf(int collectionRef, IEnumerable<int> instanceRefs, ServerCallContext context)
    {
        var me = store.OwnerOf(collectionRef, context);
        var games = store.Collections[me.User.CollectionRef].Games;
        if (instanceRefs.Any(r => !games.Any(g => g.InstanceRef == r)))
        {
            throw Store.Fail(StatusCode.NotFound, "That game is not in the collection");
        }
        return games;
    }
}
