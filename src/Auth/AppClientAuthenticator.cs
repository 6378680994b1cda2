/*
 * Signs the user in with a hashed password over gRPC and keeps the returned identity in memory and
 * in browser local storage. On demand it trades the identity's refresh token for a short-lived
 * access token. It also reports Blazor authentication state built from the stored identity. Login
 * and logout raise a state change, which AppStateLifecycleHandler turns into AppState hooks.
 */
using Blazored.LocalStorage;
using Grpc.Core;
using QuaroZo.Auth;
using QuaroZo.Client.Auth;
using QuaroZo.Client.Utils;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System.Security.Claims;

namespace QuaroZo.Client.Auth;
using static IdentityAuthenticator;    

public interface IAuthService
{
    public Task<Status> LoginAsync(string username, string password);
    public Task LogoutAsync();
}

public interface IAccessTokenProvider
{
    public Task<AccessToken?> GetAccessTokenSilently();
}

/// <summary>
/// Holds sign-in state in memory and persists only the identity with its refresh token under
/// "ixvovel-auth"; access tokens are never stored and are fetched again after a reload.
/// </summary>
public class AppClientAuthenticator : AuthenticationStateProvider, IAuthService, IAccessTokenProvider
{
    private IdentityAuthenticatorClient identityClient;
    private ILocalStorageService localStorage;
    private ICookieUtil cookieUtil;
    /// <summary>
    /// Loaded lazily from local storage by GetAccessTokenSilently and GetAuthenticationStateAsync
    /// when null.
    /// </summary>
    private UserIdentity? userIdentity;
    private AccessToken? accessToken;
    
    public AppClientAuthenticator([FromKeyedServices("anon")] IdentityAuthenticatorClient identityClient, ILocalStorageService localStorage, ICookieUtil cookieUtil)
    {
        this.identityClient = identityClient;
        this.localStorage = localStorage;
        this.cookieUtil = cookieUtil;
    }

    public async Task<Status> LoginAsync(string username, string password)
    {
        // The server receives the HexHash of the password, never the plain text.
        var hashedPassword = HexHash(password);
        var request = new IdentityAuthenticator_AuthWithPasswordRequest()
        {
            Username = username,
            Password = hashedPassword
        };
        
        try
        {
            var reply = await identityClient.AuthWithPasswordAsync(request);
            userIdentity = reply.Identity;
            accessToken = reply.AccessToken;
            
            await localStorage.SetItemAsync("ixvovel-auth", userIdentity);
            // Raising the state change makes the lifecycle handler call OnAuthenticated on each
            // AppState.
            OnStateChange();
            return Status.DefaultSuccess;
        }
        catch (RpcException e)
        {
            // A failed login returns the gRPC status and leaves the stored identity and token
            // untouched.
            return e.Status;
        }
    }
    
    public async Task LogoutAsync()
    {
        // Storage removal and cookie clearing run concurrently; memory is cleared only after both
        // complete.
        await Task.WhenAll(
            localStorage.RemoveItemAsync("ixvovel-auth").AsTask(),
            cookieUtil.ClearCookie("QuaroZoAccess")
        );
        
        userIdentity = null;
        accessToken = null;
        OnStateChange();
    }
    
    public async Task<AccessToken?> GetAccessTokenSilently()
    {
        // If we already have an access token that the backend still accepts
        if (accessToken?.Expires?.Ticks > DateTime.UtcNow.Ticks)
        {
            // Reached only while the token's expiry is in the future; a null token or null expiry
            // makes the lifted comparison false and falls through to a refresh.
            return this.accessToken;
        }

        // Otherwise, check if we have authentication credentials.
        userIdentity ??= await localStorage.GetItemAsync<UserIdentity>("ixvovel-auth");

        // If not, we're anonymous
        if (userIdentity == null)
        {
            // No identity in memory or in storage means an anonymous caller, so no token is
            // fetched.
            return null;
        }

        // Otherwise, fetch an access token from the identity server and return it
        var request = new IdentityAuthenticator_AuthWithTokenRequest()
        {
            RefreshToken = userIdentity.Token
        };
        
        try
        {
            // Both fields are replaced from the reply in memory only; local storage keeps the
            // identity written at login.
            var result = await identityClient.AuthWithTokenAsync(request);
            userIdentity = result.Identity;
            accessToken = result.AccessToken;
            return accessToken;
        }
        catch (RpcException e)
        {
            // These four codes mean the stored credentials were rejected, so the user is logged
            // out. Other codes, such as Unavailable, keep the identity, and a later call can try
            // again.
            switch (e.StatusCode)
            {
                case StatusCode.PermissionDenied:
                case StatusCode.NotFound:
                case StatusCode.Unauthenticated:
                case StatusCode.InvalidArgument:
                    await LogoutAsync();
                    break;
            }

            return null;
        }
    }

    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        // Falls back to local storage so a page reload still reports the user as signed in.
        userIdentity ??= await localStorage.GetItemAsync<UserIdentity>("ixvovel-auth");

        if (userIdentity is not null)
        {
            return AuthenticationState(userIdentity);
        }

        return EmptyAuthenticationState();
    }

    private static AuthenticationState EmptyAuthenticationState()
    {
        return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()));
    }

    /// <summary>
    /// Builds Name and Role claims; passing an authentication type ("ixvovel-app") makes
    /// Identity.IsAuthenticated true, while the empty identity above has none and reports false.
    /// </summary>
    private static AuthenticationState AuthenticationState(UserIdentity identity)
    {
        List<Claim> claims = new()
        {
            new Claim(ClaimTypes.Name, identity.Username),
            new Claim(ClaimTypes.Role, identity.Role.ToString())
        };

        return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(claims, "ixvovel-app")));
    }

    internal void OnStateChange()
    {
        // Passes the pending task along; listeners such as AppStateLifecycleHandler await it
        // themselves.
        this.NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
    }

    /// <summary>
    /// SHA-256 of the UTF-8 bytes rendered by Convert.ToHexString as uppercase hex, so any input
    /// yields 64 characters.
    /// </summary>
    public static string HexHash(string value) =>
        Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(value)));
}
