/*
 * Builds game entities that pair a game's meta record with its instance record, each fetched from
 * its own data store. Every overload reduces its input to (metaRef, instanceRef) pairs. Single
 * lookups fetch one of each, and batch lookups fetch each distinct ref once and join the results
 * back onto the pairs.
 */
using QuaroZo.Client.DataStores.Model;
using QuaroZo.Client.Utils;
using Kallax.Shared.Model;

namespace QuaroZo.Client.DataStores
{
    public interface IGameEntityStore
    {
        public Task<IEnumerable<GameEntity>> Get(Collection collection);
        public Task<IGameEntity> Get(GameInstance instance);
        public Task<IGameEntity> Get(GameInstanceRef instance);
        public Task<IEnumerable<GameEntity>> Get(IEnumerable<GameInstance> keys);
        public Task<IEnumerable<GameEntity>> Get(IEnumerable<GameInstanceRef> keys);
    }

    public class GameEntityStore(IDataStore<GameMeta> metaStore, IDataStore<GameInstance> instanceStore) : IGameEntityStore
    {
        public Task<IEnumerable<GameEntity>> Get(Collection collection)
        {
            return Get(collection.Games);
        }

        public async Task<IGameEntity> Get(GameInstance instance)
        {
            return await Get(instance.MetaRef, instance.Ref);
        }

        public async Task<IGameEntity> Get(GameInstanceRef instance)
        {
            return await Get(instance.MetaRef, instance.InstanceRef);
        }

        private async Task<IGameEntity> Get(int metaRef, int instanceRef)
        {
            // Both fetches start before either is awaited so they run concurrently; the awaits
            // after WhenAll only read results that are already finished.
            var metaTask = metaStore.Get(metaRef);
            var instanceTask = instanceStore.Get(instanceRef);

            await Task.WhenAll(metaTask, instanceTask);

            return new GameEntity()
            {
                Meta = await metaTask,
                Instance = await instanceTask,
            };
        }

        public async Task<IEnumerable<GameEntity>> Get(IEnumerable<GameInstance> keys)
        {
            return await Get(keys.Select(e => (e.MetaRef, e.Ref)));
        }

        public async Task<IEnumerable<GameEntity>> Get(IEnumerable<GameInstanceRef> keys)
        {
            return await Get(keys.Select(e => (e.MetaRef, e.InstanceRef)));
        }

        private async Task<IEnumerable<GameEntity>> Get(IEnumerable<(int metaRef, int instanceRef)> keys)
        {
            // Distinct trims repeated refs: pairs (5,10) and (5,11) ask the meta store for [5] and
            // the instance store for [10,11], and both entities then share meta 5.
            var metaTask = metaStore.Get(keys.Select(e => e.metaRef).Distinct());
            var instanceTask = instanceStore.Get(keys.Select(e => e.instanceRef).Distinct());

            await Task.WhenAll(metaTask, instanceTask);

            var metaDict = (await metaTask).ToDictionarySafe(e => e.Ref);
            var instanceDict = (await instanceTask).ToDictionarySafe(e => e.Ref);

            // Select is lazy, so the entities are built, and keys enumerated again, each time the
            // returned sequence is enumerated.
            return keys.Select(e => new GameEntity()
            {
                Meta = metaDict[e.metaRef],
                Instance = instanceDict[e.instanceRef],
            });
        }
    }
}
