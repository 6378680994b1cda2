/*
 * Caches the current user's collection groups, which users see as folders, and sends create and
 * delete requests through separate gRPC accessor and mutator clients. The group list is fetched
 * lazily from the accessor using the signed-in user's collection ref. Each mutation first tries
 * that fetch, so a loaded list can be updated after the server replies. A missing user raises an
 * error snackbar and an exception before any request. gRPC failures in mutations are logged,
 * reported and rethrown, while a failed fetch is only logged. Logout drops the list so the next
 * call fetches again.
 */
using Kallax.Shared;
using Kallax.Shared.Interfaces;
using Kallax.Shared.Model;
using Microsoft.Extensions.Logging;
using MudBlazor;

namespace QuaroZo.Client.AppStates;

public interface ICollectionGroupAppState
{
    public Task<IReadOnlyList<Group>> Groups();
    public Task DeleteGroup(Group group);
    public Task<Group> CreateGroup(string title, string description, bool searchable);
}


public class CollectionGroupAppState : AppState, ICollectionGroupAppState
{

    private readonly ILogger<CollectionGroupAppState> Log;
    private readonly ISnackbar snackbar;
    private readonly GroupAccessor.GroupAccessorClient accessClient;
    private readonly GroupMutator.GroupMutatorClient mutatorClient;
    private readonly IAccountAppState accountState;

    /// <summary>
    /// Null means not fetched yet or the last fetch failed; a non-null empty list means the
    /// collection has no groups.
    /// </summary>
    private List<Group>? _groups;

    public CollectionGroupAppState(
        ILogger<CollectionGroupAppState> Log,
        ISnackbar snackbar,
        GroupAccessor.GroupAccessorClient accessClient,
        GroupMutator.GroupMutatorClient mutatorClient,
        IAccountAppState accountState) 
    {
        this.Log = Log;
        this.snackbar = snackbar;
        this.accessClient = accessClient;
        this.mutatorClient = mutatorClient;
        this.accountState = accountState;
    }

    public async Task<IReadOnlyList<Group>> Groups()
    {
        if(this._groups == null)
        {
            await FetchData();
        }
        // Empty while no fetch has succeeded; the next call fetches again.
        return _groups?.AsReadOnly() ?? [];
    }

    public async Task DeleteGroup(Group group)
    {
        if (this._groups == null)
        {
            await FetchData();
        }

        // Resolved outside the try, so the exception for a missing user is not caught by the gRPC
        // handler below and reaches the caller directly.
        var selfCollection = await GetCollectionSelfOrThrow();

        try
        {
            var request = new GroupMutator_DeleteRequest()
            {
                CollectionRef = selfCollection,
                GroupRef = group.Ref
            };

            await mutatorClient.DeleteAsync(request);
            
            // Removed locally only after the server delete returns, when a list is loaded.
            // Matching uses the generated message's value equality.
            this._groups?.Remove(group);

            RemovedNotification(group);
        }
        catch (Grpc.Core.RpcException ex)
        {
            Log.LogError(ex, "Failed to delete folder");
            FailureNotification("Failed to delete folder");
            throw;
        }

    }

    public async Task<Group> CreateGroup(string title, string description, bool searchable)
    {
        if (this._groups == null)
        {
            await FetchData();
        }

        var selfCollection = await GetCollectionSelfOrThrow();

        try
        {
            // A null description is sent as an empty string, since generated protobuf string
            // properties reject null.
            var group = new Group() {Title = title, Description = description ?? "", Searchable = searchable };

            var request = new GroupMutator_CreateRequest()
            {
                CollectionRef = selfCollection,
                Value = group
            };
            
            var result = await mutatorClient.CreateAsync(request);

            // Stores the group from the server reply, not the locally built one, when a list is
            // loaded; else the next Groups call fetches it.
            this._groups?.Add(result.Value);

            CreatedNotification(result.Value);

            return result.Value;
        }
        catch (Grpc.Core.RpcException ex)
        {
            Log.LogError(ex, "Failed to create folder");
            FailureNotification("Failed to create folder");
            throw;
        }
    }

    private async Task FetchData()
    {
        var selfCollection = await GetCollectionSelfOrThrow();

        try
        {
            var request = new Kallax.Shared.GroupAccessor_GetRequest()
            {
                CollectionRef = selfCollection
            };

            
            var result = await accessClient.GetAsync(request);
            // The list is assigned only after the reply arrives and is sized to the reply's count,
            // so a failed call leaves _groups as it was.
            this._groups = new List<Group>(result.Values.Count);
            this._groups.AddRange(result.Values);
        }
        catch (Grpc.Core.RpcException ex)
        {
            // The error is only logged, so callers continue with _groups still null and no error
            // snackbar is shown.
            Log.LogError(ex, "Failed to fetch data");
        }
    }

    private async Task<int> GetCollectionSelfOrThrow()
    {
        var user = await accountState.Self();
        if (user == null)
        {
            FailureNotification("Something went wrong trying to modify collection groups");
            // The snackbar is raised before the throw, so the user sees a message whatever the
            // caller does with the exception.
            throw new NullReferenceException("Could not fetch self");
        }

        // Group requests are addressed by the user's collection ref, not by the user's own ref.
        return user.CollectionRef;
    }

    public override Task OnLogout()
    {
        this._groups = null;
        return Task.CompletedTask;
    }


    private void CreatedNotification(Group g)
    {
        snackbar.Add($"{g.Title} folder created", Severity.Success);
    }

    private void RemovedNotification(Group g)
    {
        snackbar.Add($"{g.Title} folder deleted", Severity.Success);
    }

    private void FailureNotification(string msg)
    {
        snackbar.Add(msg, Severity.Error);
    }
}
