// Stand-in for the site's sign-in service: checks the hashed password and hands out tokens.
using Grpc.Core;
using Kallax.Shared.Primitives;
using QuaroZo.Auth;

namespace StubBackend;

public class IdentityService(Store store) : IdentityAuthenticator.IdentityAuthenticatorBase
{
    public override Task<IdentityAuthenticator_AuthWithPasswordReply> AuthWithPassword(IdentityAuthenticator_AuthWithPasswordRequest request, ServerCallContext context) =>
        Task.FromResult(SignIn(store, request.Username, request.Password));

    /// <summary>
    /// Also behind the stand-in sign-in page, GET /signin.
    /// </summary>
    public static IdentityAuthenticator_AuthWithPasswordReply SignIn(Store store, string username, string passwordHash)
    {
        lock (store)
        {
            var account = store.FindAccount(username) ?? throw Store.Fail(StatusCode.NotFound, "No account with that username");
            if (account.PasswordHash != passwordHash)
            {
                throw Store.Fail(StatusCode.Unauthenticated, "Wrong password");
            }

            var refreshToken = Guid.NewGuid().ToString("N");
            store.RefreshTokens[refreshToken] = account.User.Ref;
            return new IdentityAuthenticator_AuthWithPasswordReply
            {
                Identity = Identity(account, refreshToken),
                AccessToken = NewAccessToken(store, account)
            };
        }
    }

    public override Task<IdentityAuthenticator_AuthWithTokenReply> AuthWithToken(IdentityAuthenticator_AuthWithTokenRequest request, ServerCallContext context)
    {
        lock (store)
        {
            if (!store.RefreshTokens.TryGetValue(request.RefreshToken, out var userRef))
            {
                throw Store.Fail(StatusCode.Unauthenticated, "Unknown refresh token");
            }

            var account = store.Accounts[userRef];
            return Task.FromResult(new IdentityAuthenticator_AuthWithTokenReply
            {
                Identity = Identity(account, request.RefreshToken),
                AccessToken = NewAccessToken(store, account)
            });
        }
    }

    private static UserIdentity Identity(Account account, string refreshToken) =>
        new() { Username = account.Settings.Username, Role = "User", Token = refreshToken };

    private static AccessToken NewAccessToken(Store store, Account account)
    {
        var value = Guid.NewGuid().ToString("N");
        store.AccessTokens[value] = account.User.Ref;
        // Refused once its lifetime has passed, when the client must get a new one.
        _ = Task.Delay(store.AccessTokenLifetime).ContinueWith(_ => { lock (store) store.AccessTokens.Remove(value); });
        return new AccessToken { Value = value, Expires = TimestampUtc.FromDateTimeUTC(DateTime.UtcNow + store.AccessTokenLifetime) };
    }
}
