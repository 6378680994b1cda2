/*
 * Exercises the folder (collection group) app state end to end. A rendered GroupCreatorComponent
 * creates a folder that ICollectionGroupAppState then lists and deletes. An app state built with a
 * group reader that can't connect still lists nothing, yet writes through the mutator. A
 * signed-out session fails with a snackbar message. Each signed-in test makes its own account
 * through Services.NewUser and re-checks the backend through a fresh SignIn, so results don't rest
 * on one session's local state.
 */
using Bunit;
using Grpc.Net.Client;
using Kallax.Shared;
using Kallax.Shared.Model;
using Microsoft.Extensions.Logging.Abstractions;
using MudBlazor;
using QuaroZo.Client.AppStates;
using QuaroZo.Client.Pages.Collections.Components;

namespace QuaroZo.Client.Tests;

/// <summary>
/// Folders of the own collection.
/// </summary>
[Collection(nameof(Stack))]
public class FolderTests
{
    [Fact]
    public async Task CreatorMakesAFolderThatIsListedAndDeleted()
    {
        var (services, username) = await Services.NewUser();
        var folders = services.Get<ICollectionGroupAppState>();
        Group? created = null;

        // OnGroupCreated is the only way the test sees the group the component made.
        var creator = services.Context.Render<GroupCreatorComponent>(p => p.Add(e => e.OnGroupCreated, g => created = g));
        creator.Find("input").Change("Board nights");
        await creator.Find("button.mud-button-filled").ClickAsync(new());

        // Retried, because the group reaches the callback only after the backend call returns.
        creator.WaitForAssertion(() => Assert.Equal("Board nights", created?.Title));
        // A folder made through the creator is searchable.
        Assert.True(created!.Searchable);
        Assert.Equal([created], await folders.Groups());

        await folders.DeleteGroup(created);
        Assert.Empty(await folders.Groups());
        // A fresh sign-in reads the list from the backend, showing the delete wasn't only local.
        Assert.Empty(await Services.SignIn(username, "password-1").Get<ICollectionGroupAppState>().Groups());
    }

    [Fact]
    public async Task FailedFetchLeavesTheListEmptyAndChangesStillReachTheBackend()
    {
        var (services, username) = await Services.NewUser();
        // Only the folder list can't be had, as when the backend drops that one call.
        var unreachable = new GroupAccessor.GroupAccessorClient(GrpcChannel.ForAddress("https://localhost:7199"));
        // Built by hand to pair the failing reader with the working mutator and account state of
        // the session.
        var folders = new CollectionGroupAppState(NullLogger<CollectionGroupAppState>.Instance, services.Get<ISnackbar>(),
            unreachable, services.Get<GroupMutator.GroupMutatorClient>(), services.Get<IAccountAppState>());

        // A failed fetch gives an empty list, not an exception.
        Assert.Empty(await folders.Groups());
        var created = await folders.CreateGroup("Board nights", "", true);
        Assert.Equal([created], await Services.SignIn(username, "password-1").Get<ICollectionGroupAppState>().Groups());

        await folders.DeleteGroup(created);
        Assert.Empty(await Services.SignIn(username, "password-1").Get<ICollectionGroupAppState>().Groups());
    }

    [Fact]
    public async Task SignedOutFailsWithAMessage()
    {
        var services = new Services();

        // A signed-out create reaches the caller as a NullReferenceException and also shows the
        // snackbar checked below.
        await Assert.ThrowsAsync<NullReferenceException>(() => services.Get<ICollectionGroupAppState>().CreateGroup("x", "", true));

        Assert.Contains(services.Get<ISnackbar>().ShownSnackbars, e => e.Message == "Something went wrong trying to modify collection groups");
    }
}
