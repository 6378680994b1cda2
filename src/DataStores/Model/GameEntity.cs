/*
 * Pairs a game instance with its metadata; the struct's settable properties back the interface's
 * read-only view.
 */
using Kallax.Shared.Model;

namespace QuaroZo.Client.DataStores.Model
{
    public interface IGameEntity
    {
        public GameInstance Instance { get; }
        public GameMeta Meta { get; }
    }

    public struct GameEntity : IGameEntity
    {
        public GameInstance Instance { get; set; }
        public GameMeta Meta { get; set; }
    }
}
