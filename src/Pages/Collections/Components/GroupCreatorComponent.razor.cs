/*
 * Creates a group from the entered name, description and searchable flag through the injected app
 * state, then hands the new group to the parent's callback.
 */
using Kallax.Shared.Model;
using QuaroZo.Client.AppStates;
using Microsoft.AspNetCore.Components;

namespace QuaroZo.Client.Pages.Collections.Components;

public partial class GroupCreatorComponent
{
    [Inject]
    public required ICollectionGroupAppState CollectionGroupAppState { get; set; }

    [Parameter, EditorRequired]
    public Action<Group>? OnGroupCreated { get; set; }

    public bool Searchable { get; set; } = true;
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";

    private bool loading = false;
    private async Task Create()
    {
        loading = true;
        var createdGroup = await CollectionGroupAppState.CreateGroup(Name, Description, Searchable);
        loading = false;

        // Re-render so the cleared loading flag shows before the callback runs; the callback is
        // skipped when no handler is set.
        StateHasChanged();
        OnGroupCreated?.Invoke(createdGroup);
    }
}
