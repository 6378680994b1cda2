/*
 * Defines the lifecycle hooks shared by client state holders and the handler that drives them from
 * the authentication state provider. Initialize subscribes to auth-state changes and then passes
 * the current signed-in flag to each registered AppState's OnInitialized. Later changes call
 * OnAuthenticated on each state when the user is authenticated, and OnLogout otherwise.
 */
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor;

namespace QuaroZo.Client.AppStates;

public abstract class AppState
{
    /// <summary>
    /// A static property, so one value is shared by all subclasses and instances; only subclasses
    /// can set it, from their lifecycle hooks.
    /// </summary>
    public static bool IsAuthenticated { get; protected set; }
    
    public virtual Task OnInitialized(bool authenticated) => Task.CompletedTask;
    
    public virtual Task OnAuthenticated() => Task.CompletedTask;

    public virtual Task OnLogout() => Task.CompletedTask;
}

internal class AppStateLifecycleHandler
{
    private AuthenticationStateProvider authenticationStateProvider;
    private IEnumerable<AppState> appStates;
    
    public AppStateLifecycleHandler(AuthenticationStateProvider authenticationStateProvider, IEnumerable<AppState> appStates)
    {
        this.authenticationStateProvider = authenticationStateProvider;
        this.appStates = appStates;
    }
    
    /// <summary>
    /// Subscribes before reading the current state, then runs each OnInitialized in turn, awaiting
    /// each before starting the next.
    /// </summary>
    public async Task Initialize()
    {
        authenticationStateProvider.AuthenticationStateChanged += OnAuthenticationStateChanged;

        var authState = await authenticationStateProvider.GetAuthenticationStateAsync();
        // A missing identity counts as not authenticated.
        var isAuthenticated = authState.User.Identity?.IsAuthenticated ?? false;
    
        foreach (var a in appStates)
        {
            await a.OnInitialized(isAuthenticated);
        }
    }
    
    /// <summary>
    /// Declared async void to match the event's delegate; the provider raising the event does not
    /// wait for the hooks to finish.
    /// </summary>
    private async void OnAuthenticationStateChanged(Task<AuthenticationState> task)
    {
        var state = await task;
        // Authenticated states trigger OnAuthenticated on every AppState; any other state triggers
        // OnLogout, in both cases one at a time.
        if (state.User.Identity?.IsAuthenticated ?? false)
        {
            foreach (var item in appStates)
            {
                await item.OnAuthenticated();
            }
        }
        else
        {
            foreach (var item in appStates)
            {
                await item.OnLogout();
            }
        }   
    }
}
