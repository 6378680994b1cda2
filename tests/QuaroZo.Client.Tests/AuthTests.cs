using Bunit;
using Grpc.Core;
using Kallax.Shared;
using Microsoft.Extensions.Configuration;
using QuaroZo.Client.AppStates;
using QuaroZo.Client.Auth;

namespace QuaroZo.Client.Tests;

/// <summary>
/// Signing in and out through the services, and getting access tokens.
/// </summary>
[Collection(nameof(Stack))]
public class AuthTests
{
    [Fact]
    public async Task LoginStoresTheIdentityAndTellsTheAppStates()
    {
        var services = new Services();

        var status = await services.Get<IAuthService>().LoginAsync("bob", "bob-password");

        Assert.Equal(StatusCode.OK, status.StatusCode);
        // bUnit's JSInterop records the call: the first argument is the storage key and the second
        // is the serialized identity.
        var stored = services.Context.JSInterop.VerifyInvoke("localStorage.setItem");
        Assert.Equal("ixvovel-auth", stored.Arguments[0]);
        Assert.Contains("\"Username\":\"bob\"", (string)stored.Arguments[1]!);
        // The account state may hear of the sign-in only after LoginAsync returns, so the test
        // waits for its Self rather than reading it at once.
        await Services.Until(async () => (await services.Get<IAccountAppState>().Self())?.Name == "bob");
    }

    [Fact]
    public async Task WrongPasswordReturnsTheBackendStatus()
    {
        var services = new Services();

        var status = await services.Get<IAuthService>().LoginAsync("bob", "not-bobs-password");

        Assert.Equal((StatusCode.Unauthenticated, "Wrong password"), (status.StatusCode, status.Detail));
        // A refused sign-in writes nothing to storage.
        services.Context.JSInterop.VerifyNotInvoke("localStorage.setItem");
    }

    [Fact]
    public async Task LogoutClearsStorageAndCookieAndTellsTheAppStates()
    {
        var services = new Services();
        await services.Get<IAuthService>().LoginAsync("bob", "bob-password");
        // The account state's own fetch after sign-in has to end before the logout, or its late
        // reply would fill the settings in again.
        var account = services.Get<AccountAppState>();
        await Services.Until(() => Task.FromResult(account.settings != null));

        await services.Get<IAuthService>().LogoutAsync();

        Assert.Equal("ixvovel-auth", services.Context.JSInterop.VerifyInvoke("localStorage.removeItem").Arguments[0]);
        Assert.Equal("QuaroZoAccess", services.Context.JSInterop.VerifyInvoke("cookieManager.clearCookie").Arguments[0]);
        await Services.Until(() => Task.FromResult(!AppState.IsAuthenticated));
        Assert.Null(await services.Get<IAccessTokenProvider>().GetAccessTokenSilently());
        Assert.Null(await services.Get<IAccountAppState>().Settings());
    }

    /// <summary>
    /// The tests' backend gives access tokens a lifetime of a few seconds.
    /// </summary>
    [Fact]
    public async Task ExpiredAccessTokenIsRenewed()
    {
        var services = Services.SignIn("bob", "bob-password");
        var tokens = services.Get<IAccessTokenProvider>();
        var first = (await tokens.GetAccessTokenSilently())!;

        // Sleeps until the first token's Expires plus 200 ms, so with Expires 3 s ahead it waits
        // about 3.2 s. The accessor call that follows then needs a renewed token, and the last
        // check shows that a new value was handed out.
        await Task.Delay(TimeSpan.FromTicks(first.Expires.Ticks - DateTime.UtcNow.Ticks) + TimeSpan.FromMilliseconds(200));

        Assert.Equal("bob", (await services.Get<UserAccountAccessor.UserAccountAccessorClient>().SelfAsync(new())).Settings.Username);
        Assert.NotEqual(first.Value, (await tokens.GetAccessTokenSilently())!.Value);
    }

    [Fact]
    public async Task UnreachableBackendKeepsTheIdentity()
    {
        // Points the client at an address where no backend is expected, and gives Services a
        // stored identity to start from.
        var settings = Services.Settings().AddInMemoryCollection(new Dictionary<string, string?> { ["BackendAddress"] = "https://localhost:7199" }).Build();
        var services = new Services(settings, "{\"Username\":\"bob\",\"Role\":\"User\",\"Token\":\"some-token\"}");

        // With no backend to answer, no token comes back, and the check below shows that the
        // stored identity is left in place.
        Assert.Null(await services.Get<IAccessTokenProvider>().GetAccessTokenSilently());

        services.Context.JSInterop.VerifyNotInvoke("localStorage.removeItem");
    }
}
