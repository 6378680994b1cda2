/*
 * Tests IFriendsAppState against the backend with several signed-in sessions. A request between
 * two users is checked from both sides by signing in again as each party, so every status read
 * comes from the backend. Relations flattens FriendsAndRequest into a name-to-status map, NewUser
 * gives a fresh account with its User record, and SignIn reopens a user with the password every
 * new account gets. Seeded accounts cover listing and search, and fresh accounts keep the changing
 * tests apart.
 */
using Kallax.Shared.Model;
using MudBlazor;
using QuaroZo.Client.AppStates;

namespace QuaroZo.Client.Tests;

/// <summary>
/// Friends, requests and the user search.
/// </summary>
[Collection(nameof(Stack))]
public class FriendsTests
{
    /// <summary>
    /// ToDictionary throws on a repeated name, so each user must appear once in the list.
    /// </summary>
    private static async Task<Dictionary<string, FriendshipStatus>> Relations(Services services) =>
        (await services.Get<IFriendsAppState>().FriendsAndRequest()).ToDictionary(e => e.User.Name, e => e.Status);

    /// <summary>
    /// A new user, signed in with services of their own, as in a browser of their own.
    /// </summary>
    private static async Task<(Services, User)> NewUser()
    {
        var (session, _) = await Services.NewUser();
        // Self gives the signed-in user's record, which AddFriend and the later sign-ins need.
        return (session, (await session.Get<IAccountAppState>().Self())!);
    }

    private static Services SignIn(User user) => Services.SignIn(user.Name, "password-1");

    [Fact]
    public async Task ListsFriendsAndRequests()
    {
        var alice = Services.SignIn("alice", "alice-password");

        Assert.Equal(new Dictionary<string, FriendshipStatus> { ["bob"] = FriendshipStatus.Accepted, ["Carol"] = FriendshipStatus.Pending }, await Relations(alice));
        Assert.Equal(["bob"], (await alice.Get<IAccountAppState>().Friends())!.Select(e => e.Name));
    }

    [Fact]
    public async Task SearchAsksTheBackendOnlyForLongQueries()
    {
        var (me, _) = await NewUser();
        var friends = me.Get<IFriendsAppState>();

        // Short queries are answered only from users the session already knows: "Car" finds
        // nothing at first, but once "Carol" has been fetched from the backend it finds Carol.
        Assert.Empty(await friends.Search("Car"));
        // A user with no relation to the searcher has status Unknown.
        Assert.Equal([("Carol", FriendshipStatus.Unknown)], (await friends.Search("Carol")).Select(e => (e.User.Name, e.Status)));
        Assert.Equal(["Carol"], (await friends.Search("Car")).Select(e => e.User.Name));
    }

    [Fact]
    public async Task RequestIsAcceptedThenRemoved()
    {
        var (_, bUser) = await NewUser();
        var (a, aUser) = await NewUser();

        await a.Get<IFriendsAppState>().AddFriend(new Friend { User = bUser });
        // The sender sees Requested, while the receiver sees the same relation as Pending.
        Assert.Equal(FriendshipStatus.Requested, (await Relations(a))[bUser.Name]);

        var b = SignIn(bUser);
        var request = (await b.Get<IFriendsAppState>().FriendsAndRequest()).Single();
        Assert.Equal(FriendshipStatus.Pending, request.Status);
        await b.Get<IFriendsAppState>().AcceptFriendRequest(request);
        // Accepting changes the status on the passed Friend object itself.
        Assert.Equal(FriendshipStatus.Friends, request.Status);

        await b.Get<IFriendsAppState>().RemoveFriend(request);
        Assert.Empty(await Relations(b));
        // The removal is checked from fresh sessions of both accounts.
        Assert.Empty(await Relations(SignIn(aUser)));
    }

    [Fact]
    public async Task RequestsAreRejectedAndRevoked()
    {
        var (_, bUser) = await NewUser();
        var (_, cUser) = await NewUser();
        var (a, aUser) = await NewUser();
        await a.Get<IFriendsAppState>().AddFriend(new Friend { User = bUser });
        var toC = new Friend { User = cUser };
        await a.Get<IFriendsAppState>().AddFriend(toC);

        var b = SignIn(bUser);
        // Single holds because b's only relation is the request from a.
        await b.Get<IFriendsAppState>().RejectFriendRequest((await b.Get<IFriendsAppState>().FriendsAndRequest()).Single());
        // Revoking acts on the same Friend object that sent the request.
        await a.Get<IFriendsAppState>().RevokeFriendRequest(toC);

        Assert.Empty(await Relations(b));
        Assert.Empty(await Relations(SignIn(aUser)));
        Assert.Empty(await Relations(SignIn(cUser)));
    }

    [Fact]
    public async Task RefusedChangeShowsTheErrorAndKeepsTheStatus()
    {
        var (me, _) = await NewUser();
        // Built locally with no request behind it, so the backend refuses the accept.
        var stranger = new Friend { User = new User { Ref = 2, Name = "bob" }, Status = FriendshipStatus.Unknown };

        await me.Get<IFriendsAppState>().AcceptFriendRequest(stranger);

        // A refused change leaves the object's status as it was, and the snackbar shows the
        // backend's detail after the app state's prefix.
        Assert.Equal(FriendshipStatus.Unknown, stranger.Status);
        Assert.Contains(me.Get<ISnackbar>().ShownSnackbars, e => e.Message == "Cound not accept request: No request from that user");
    }
}
