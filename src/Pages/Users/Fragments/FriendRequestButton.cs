/*
 * Renders a Blazor friend-request control for a target user, either as a full-width text button or
 * as an icon button with a tooltip. On each parameter update in the browser it first finds the
 * signed-in user's friend link to the target and stores it in MatchingFriendLink, then maps that
 * link to a FriendButtonState kept in UiState. BuildRenderTree reads only UiState and
 * ButtonVariant. The click handlers send or accept a request, or navigate, and then recompute
 * UiState. MatchingFriendLink must be set before UpdateState runs, because UpdateState reads it.
 */
using Kallax.Shared.Interfaces;
using Kallax.Shared.Model;
using QuaroZo.Client.AppStates;
using QuaroZo.Client.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace QuaroZo.Client.Pages.Users.Fragments;

/// <summary>
/// The default is the full-width button with text.
/// </summary>
public enum FriendButtonVariant
{
    /// <summary>
    /// First member, so it has value 0, which is the default of ButtonVariant when the parameter is
    /// not supplied.
    /// </summary>
    Button,
    IconButton
}

public class FriendRequestButton : ComponentBase
{
    /// <summary>
    /// SVG inner markup passed as the MudBlazor icon string; each constant is used for the same
    /// state in both variants.
    /// </summary>
    private const string PersonAddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15 12c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 1.79-4 4 1.79 4 4 4zm-9-2V7H4v3H1v2h3v3h2v-3h3v-2H6zm9 4c-2.67 0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4z\"/>";
    private const string PersonIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 12c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 1.79-4 4 1.79 4 4 4zm0 2c-2.67 0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4z\"/>";
    private const string UnreadMailIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M22,8.98V18c0,1.1-0.9,2-2,2H4c-1.1,0-2-0.9-2-2V6c0-1.1,0.9-2,2-2h10.1C14.04,4.32,14,4.66,14,5 c0,1.48,0.65,2.79,1.67,3.71L12,11L4,6v2l8,5l5.3-3.32C17.84,9.88,18.4,10,19,10C20.13,10,21.16,9.61,22,8.98z M16,5 c0,1.66,1.34,3,3,3s3-1.34,3-3s-1.34-3-3-3S16,3.34,16,5z\"/></g>";
    private const string CheckIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>";
    private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";

    /// <summary>
    /// When null, UpdateState returns Loading and no friend lookup is made.
    /// </summary>
    [Parameter]
    public IRef<User>? TargetUser { get; set; }

    [Parameter]
    public FriendButtonVariant ButtonVariant { get; set; }
    [Inject]
    public required NavigationManager Navigation { get; set; }

    [Inject]
    public required IAccountAppState AccountAppState { get; set; }
    [Inject]
    required public IFriendsAppState FriendsState { get; set; }
    [Inject]
    required public ISnackbar Snackbar { get; set; }

    /// <summary>
    /// During server rendering no friend data is queried and the state is set straight to
    /// NotFriends. UpdateState would return Loading on the server, but it is not reached on that
    /// path.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (RenderingUtil.IsServer())
        {
            UiState = FriendButtonState.NotFriends;
            return;
        }

        MatchingFriendLink = await CheckForExistingRequest();
        UiState = await UpdateState();
    }

    /// <summary>
    /// Yields the first friend-or-request entry whose User.Ref equals TargetUser.Identifier. It
    /// yields null when AppState.IsAuthenticated is false, when there is no target, or when no
    /// entry matches.
    /// </summary>
    private async Task<Friend?> CheckForExistingRequest()
    {
        if (!AppState.IsAuthenticated || TargetUser is null)
        {
            return null;
        }

        var friendRequests = await FriendsState.FriendsAndRequest();
        return friendRequests.FirstOrDefault(f => f.User.Ref == TargetUser.Identifier);
    }

    /// <summary>
    /// Outside the server and with a target, state is decided in this order: self, then no link,
    /// then link status. An unauthenticated user gets NotFriends, so the send button shows and its
    /// click redirects to login.
    /// </summary>
    protected async Task<FriendButtonState> UpdateState()
    {
        if (RenderingUtil.IsServer())
        {
            return FriendButtonState.Loading;
        }

        if (TargetUser is null)
        {
            return FriendButtonState.Loading;
        }

        if (AppState.IsAuthenticated)
        {
            // Checked before the link, so viewing your own profile always offers Edit, whatever
            // the friend list holds.
            if (await IsSelf())
            {
                return FriendButtonState.IsSelf;
            }

            if (MatchingFriendLink is null)
            {
                return FriendButtonState.NotFriends;
            }

            // Pending maps to RequestIncoming and Requested to RequestOutgoing. Any other status
            // falls through to NotFriends.
            switch (MatchingFriendLink.Status)
            {
                case FriendshipStatus.Accepted:
                    return FriendButtonState.Friends;
                case FriendshipStatus.Pending:
                    return FriendButtonState.RequestIncoming;
                case FriendshipStatus.Requested:
                    return FriendButtonState.RequestOutgoing;
            }
        }
        return FriendButtonState.NotFriends;
    }

    /// <summary>
    /// Returns false if AccountAppState.Self() yields null.
    /// </summary>
    private async Task<bool> IsSelf()
    {
        var authenticatedUser = await AccountAppState.Self();
        return TargetUser is not null && authenticatedUser is not null && authenticatedUser.Ref == TargetUser.Identifier;
    }

    protected enum FriendButtonState
    {
        /// <summary>
        /// Loading is value 0, so UiState holds Loading until it is first assigned.
        /// </summary>
        Loading,
        NotFriends,
        RequestIncoming,
        Friends,
        RequestOutgoing,
        IsSelf
    }

    private FriendButtonState UiState;
    /// <summary>
    /// The link found for TargetUser, or the request just sent. Null means no link, and accepting
    /// then does nothing.
    /// </summary>
    private Friend? MatchingFriendLink;


    private void OnEditClick()
    {
        Navigation.NavigateTo("settings");
    }

    /// <summary>
    /// State is recomputed from the same link object, so the rendered state follows whatever Status
    /// that object has after the accept call.
    /// </summary>
    private async Task OnAcceptRequestClick()
    {
        if (MatchingFriendLink is null) return;

        await FriendsState.AcceptFriendRequest(MatchingFriendLink);
        Snackbar.Add("Yay - boardgames are better together with friends", Severity.Success);
        UiState = await UpdateState();
    }

    private async Task OnSendFriendRequestClick()
    {
        if (!AppState.IsAuthenticated)
        {
            Snackbar.Add("Just a minute - Let's get you signed in or up first!", Severity.Info);
            // Waits 1000 ms so the snackbar is visible before navigating to the relative "login"
            // route.
            await Task.Delay(1000);
            Navigation.NavigateTo("login");
            return;
        }

        if (TargetUser is null)
        {
            Snackbar.Add("Ow, it appears this user disappeared?", Severity.Error);
            return;
        }

        // Only User.Ref is set, so Status keeps whatever default the Friend type gives it until
        // AddFriend runs.
        var friendRequest = new Friend { User = new() { Ref = TargetUser.Identifier } };
        await FriendsState.AddFriend(friendRequest);

        Snackbar.Add("Friend request is on it's way", Severity.Success);
        // The sent request becomes the link, so the state follows its new status.
        MatchingFriendLink = friendRequest;
        UiState = await UpdateState();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Any value other than Button or IconButton renders nothing.
        if (ButtonVariant == default(FriendButtonVariant))
        {
            BuildFullButton(builder);
        }
        else if (ButtonVariant == FriendButtonVariant.IconButton)
        {
            BuildIconButton(builder);
        }
    }

    private void BuildFullButton(RenderTreeBuilder builder)
    {
        switch (UiState)
        {
            case FriendButtonState.Loading:
                // Each state opens its own region number (0–5 here, 10–15 for icons). A state
                // change therefore swaps the subtree instead of patching a differently shaped one.
                // Sequence numbers restart at 0 inside each region.
                builder.OpenRegion(0);
                builder.OpenComponent<MudButton>(0);
                builder.AddComponentParameter(1, "FullWidth", true);
                builder.AddComponentParameter(2, "Color", Color.Primary);
                builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MudProgressCircular>(0);
                    content.AddComponentParameter(1, "Size", Size.Small);
                    content.AddComponentParameter(2, "Indeterminate", true);
                    content.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseRegion();
                break;
            case FriendButtonState.NotFriends:
                AddTextButton(builder, 1, PersonAddIcon, "Send friend request",
                    EventCallback.Factory.Create<MouseEventArgs>(this, OnSendFriendRequestClick));
                break;
            case FriendButtonState.Friends:
                // A null callback makes AddTextButton render the button disabled.
                AddTextButton(builder, 2, PersonIcon, "Already friends", null);
                break;
            case FriendButtonState.RequestIncoming:
                AddTextButton(builder, 3, UnreadMailIcon, "Accept friend request?",
                    EventCallback.Factory.Create<MouseEventArgs>(this, OnAcceptRequestClick));
                break;
            case FriendButtonState.RequestOutgoing:
                AddTextButton(builder, 4, CheckIcon, "Friend request sent", null);
                break;
            case FriendButtonState.IsSelf:
                AddTextButton(builder, 5, EditIcon, "Edit your profile",
                    EventCallback.Factory.Create<MouseEventArgs>(this, OnEditClick));
                break;
        }
    }

    private void BuildIconButton(RenderTreeBuilder builder)
    {
        switch (UiState)
        {
            case FriendButtonState.Loading:
                builder.OpenRegion(10);
                builder.OpenComponent<MudTooltip>(0);
                builder.AddComponentParameter(1, "Text", "Checking if friends...");
                builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MudProgressCircular>(0);
                    content.AddComponentParameter(1, "Size", Size.Medium);
                    content.AddComponentParameter(2, "Indeterminate", true);
                    content.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseRegion();
                break;
            case FriendButtonState.NotFriends:
                AddIconButton(builder, 11, "Send friend request", PersonAddIcon, Color.Default,
                    EventCallback.Factory.Create<MouseEventArgs>(this, OnSendFriendRequestClick));
                break;
            case FriendButtonState.Friends:
                AddIconButton(builder, 12, "Already friends", PersonIcon, Color.Primary, null);
                break;
            case FriendButtonState.RequestIncoming:
                AddIconButton(builder, 13, "Accept friend request?", UnreadMailIcon, Color.Primary,
                    EventCallback.Factory.Create<MouseEventArgs>(this, OnAcceptRequestClick));
                break;
            case FriendButtonState.RequestOutgoing:
                AddIconButton(builder, 14, "Friend request sent", CheckIcon, Color.Primary, null);
                break;
            case FriendButtonState.IsSelf:
                AddIconButton(builder, 15, "Edit your profile", EditIcon, Color.Primary,
                    EventCallback.Factory.Create<MouseEventArgs>(this, OnEditClick));
                break;
        }
    }

    /// <summary>
    /// Sequence numbers 5 and 6 are mutually exclusive: a button gets either OnClick or Disabled,
    /// never both. The text goes in as ChildContent at sequence 7.
    /// </summary>
    private static void AddTextButton(RenderTreeBuilder builder, int region, string icon, string text, EventCallback<MouseEventArgs>? onClick)
    {
        builder.OpenRegion(region);
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Color", Color.Primary);
        builder.AddComponentParameter(2, "Variant", Variant.Filled);
        builder.AddComponentParameter(3, "FullWidth", true);
        builder.AddComponentParameter(4, "EndIcon", icon);
        if (onClick.HasValue)
        {
            builder.AddComponentParameter(5, "OnClick", onClick.Value);
        }
        else
        {
            builder.AddComponentParameter(6, "Disabled", true);
        }
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The tooltip wraps the icon button. The ChildContent lambda captures icon, color and onClick,
    /// and uses the same OnClick-or-Disabled rule as AddTextButton.
    /// </summary>
    private static void AddIconButton(RenderTreeBuilder builder, int region, string tooltip, string icon, Color color, EventCallback<MouseEventArgs>? onClick)
    {
        builder.OpenRegion(region);
        builder.OpenComponent<MudTooltip>(0);
        builder.AddComponentParameter(1, "Text", tooltip);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudIconButton>(0);
            content.AddComponentParameter(1, "Icon", icon);
            content.AddComponentParameter(2, "Size", Size.Medium);
            content.AddComponentParameter(3, "Color", color);
            if (onClick.HasValue)
            {
                content.AddComponentParameter(4, "OnClick", onClick.Value);
            }
            else
            {
                content.AddComponentParameter(5, "Disabled", true);
            }
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
