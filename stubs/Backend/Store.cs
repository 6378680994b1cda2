// Stand-in for the site's backend: its data, held in memory and loaded from seed.json at start.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Grpc.Core;
using Kallax.Shared.Model;

namespace StubBackend;

public class Account
{
    public required User User { get; init; }
    public required AccountSettings Settings { get; init; }
    public required string PasswordHash { get; set; }
    public string? RecoveryCode { get; set; }
    public List<Group> Groups { get; } = [];
}

public class Friendship
{
    public required int From { get; init; }
    public required int To { get; init; }
    public bool Accepted { get; set; }
    public DateTime Since { get; set; } = DateTime.UtcNow;
}

public record SeedBggItem(int Objectid, int Collid, string Name, int Own, int Wishlist, int WishlistPriority);

/// <summary>
/// Every service locks the store for the whole call.
/// </summary>
public class Store
{
    public Dictionary<int, Tag> Tags { get; } = [];
    public Dictionary<int, GameMeta> Metas { get; } = [];
    public Dictionary<int, GameInstance> Instances { get; } = [];
    public Dictionary<int, Collection> Collections { get; } = [];
    public Dictionary<int, Account> Accounts { get; } = [];
    public List<Friendship> Friendships { get; } = [];
    public Dictionary<string, List<SeedBggItem>> BggCollections { get; } = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// BoardGameGeek names whose export was asked for once, and so is ready.
    /// </summary>
    public HashSet<string> PreparedExports { get; } = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, int> RefreshTokens { get; } = [];
    public Dictionary<string, int> AccessTokens { get; } = [];
    public TimeSpan AccessTokenLifetime { get; set; } = TimeSpan.FromMinutes(15);

    private int lastRef = 1000;

    public int NextRef() => ++lastRef;

    /// <summary>
    /// The form the client sends passwords in: upper-case hex SHA-256.
    /// </summary>
    public static string Hash(string password) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));

    public static RpcException Fail(StatusCode code, string detail) => new(new Status(code, detail));

    /// <summary>
    /// The account whose access token came with the call.
    /// </summary>
    public Account Caller(ServerCallContext context)
    {
        var header = context.RequestHeaders.GetValue("authorization");
        if (header is null || !header.StartsWith("Bearer ") || !AccessTokens.TryGetValue(header["Bearer ".Length..], out var userRef))
        {
            throw Fail(StatusCode.Unauthenticated, "A valid access token is needed");
        }

        return Accounts[userRef];
    }

    /// <summary>
    /// The caller, when the collection is theirs.
    /// </summary>
    public Account OwnerOf(int collectionRef, ServerCallContext context)
    {
        var me = Caller(context);
        if (me.User.CollectionRef != collectionRef)
        {
            throw Fail(StatusCode.PermissionDenied, "Not your collection");
        }

        return me;
    }

    public Account? FindAccount(string username) => Accounts.Values.FirstOrDefault(a => a.Settings.Username == username);

    public Account AddAccount(int userRef, int collectionRef, string username, string passwordHash, string? email, string? displayName = null, string? bggUsername = null)
    {
        var account = new Account
        {
            User = new User { Ref = userRef, Name = displayName ?? username, CollectionRef = collectionRef },
            Settings = new AccountSettings { Username = username, DisplayName = displayName, Email = email, BggUsername = bggUsername },
            PasswordHash = passwordHash
        };
        Accounts[userRef] = account;
        Collections[collectionRef] = new Collection { Ref = collectionRef };
        return account;
    }

    public GameInstance AddInstance(Account owner, int metaRef, Source source, int externalRef, string addedDate, bool searchable = true, int? instanceRef = null)
    {
        var instance = new GameInstance
        {
            Ref = instanceRef ?? NextRef(),
            MetaRef = metaRef,
            Source = source,
            ExternalRef = externalRef,
            AddedDate = addedDate,
            Searchable = searchable
        };
        Instances[instance.Ref] = instance;
        Collections[owner.User.CollectionRef].Games.Add(new GameInstanceRef
        {
            Owner = new OwnerRef { UserRef = owner.User.Ref },
            MetaRef = metaRef,
            InstanceRef = instance.Ref,
            Searchable = searchable
        });
        return instance;
    }

    public static Store Load(string path)
    {
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
        var store = new Store();

        foreach (var tag in seed.Tags)
        {
            store.Tags[tag.Ref] = new Tag { Ref = tag.Ref, Name = tag.Name };
        }

        foreach (var game in seed.Games)
        {
            store.Metas[game.Ref] = new GameMeta
            {
                Ref = game.Ref,
                Title = game.Title,
                PrimaryTitle = game.Title,
                ExternalId = game.BggId,
                Players = new IntRange { Minimum = game.Players[0], Maximum = game.Players[1] },
                PlayersRecommended = new IntRange { Minimum = game.PlayersBest[0], Maximum = game.PlayersBest[1] },
                Playtime = new IntRange { Minimum = game.Playtime[0], Maximum = game.Playtime[1] },
                Complexity = Enum.Parse<Complexity>(game.Complexity),
                Mechanics = { game.Mechanics.Select(e => store.Tags[e]) },
                Categories = { game.Categories.Select(e => store.Tags[e]) },
                Image = new GameImages()
            };
        }

        foreach (var user in seed.Users)
        {
            var account = store.AddAccount(user.Ref, user.CollectionRef, user.Username, Hash(user.Password), user.Email, user.DisplayName, user.BggUsername);
            account.Groups.AddRange(user.Groups.Select(g => new Group { Ref = g.Ref, Title = g.Title, Description = g.Description, Searchable = g.Searchable }));
            foreach (var i in user.Instances)
            {
                store.AddInstance(account, i.Game, Enum.Parse<Source>(i.Source), i.ExternalRef, i.Added, i.Searchable, i.Ref);
            }
        }

        store.Friendships.AddRange(seed.Friendships.Select(f => new Friendship { From = f.From, To = f.To, Accepted = f.Accepted }));

        foreach (var (name, items) in seed.Bgg)
        {
            store.BggCollections[name] = items;
        }

        return store;
    }

    private record Seed(List<SeedTag> Tags, List<SeedGame> Games, List<SeedUser> Users, List<SeedFriendship> Friendships, Dictionary<string, List<SeedBggItem>> Bgg);
    private record SeedTag(int Ref, string Name);
    private record SeedGame(int Ref, string Title, int BggId, int[] Players, int[] PlayersBest, int[] Playtime, string Complexity, int[] Mechanics, int[] Categories);
    private record SeedUser(int Ref, string Username, string Password, string Email, string BggUsername, string? DisplayName, int CollectionRef, List<SeedInstance> Instances, List<SeedGroup> Groups);
    private record SeedInstance(int Ref, int Game, string Source, int ExternalRef, string Added, bool Searchable);
    private record SeedGroup(int Ref, string Title, string Description, bool Searchable);
    private record SeedFriendship(int From, int To, bool Accepted);
}
