using Kallax.Shared.Interfaces;

namespace Kallax.Shared.Model;

// Every stored message is keyed by its Ref.

public partial class Tag : IRef<Tag>
{
    public int Identifier => Ref;
}

public partial class GameMeta : IRef<GameMeta>
{
    public int Identifier => Ref;
}

public partial class GameInstance : IRef<GameInstance>
{
    public int Identifier => Ref;
}

public partial class Collection : IRef<Collection>
{
    public int Identifier => Ref;
}

public partial class PublicUserProfile : IRef<PublicUserProfile>
{
    public int Identifier => Ref;
}

/// <summary>
/// A user also refers to their own collection.
/// </summary>
public partial class User : IRef<User>, IRef<Collection>
{
    public int Identifier => Ref;

    int IRef<Collection>.Identifier => CollectionRef;
}

/// <summary>
/// A game in a collection refers to its game meta.
/// </summary>
public partial class GameInstanceRef : IRef<GameMeta>
{
    public int Identifier => MetaRef;
}
