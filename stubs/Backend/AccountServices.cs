// Stand-in for the site's account, user and friend services, working on the in-memory store.
using System.Security.Cryptography;
using Grpc.Core;
using Kallax.Shared;
using Kallax.Shared.Model;
using Kallax.Shared.Primitives;

namespace StubBackend;

public class UserAccountAccessorService(Store store) : UserAccountAccessor.UserAccountAccessorBase
{
    /// <summary>
    /// Each friend's status is as the caller sees it.
    /// </summary>
    public override Task<UserAccountAccessor_SelfReply> Self(UserAccountAccessor_SelfRequest request, ServerCallContext context)
    {
        lock (store)
        {
            var me = store.Caller(context);
            var reply = new UserAccountAccessor_SelfReply { Self = me.User.Clone(), Settings = me.Settings.Clone() };
            foreach (var f in store.Friendships.Where(f => f.From == me.User.Ref || f.To == me.User.Ref))
            {
                reply.Friends.Add(new Friend
                {
                    User = store.Accounts[f.From == me.User.Ref ? f.To : f.From].User.Clone(),
                    Status = f.Accepted ? FriendshipStatus.Friends : f.From == me.User.Ref ? FriendshipStatus.PendingOutgoing : FriendshipStatus.Pending,
                    Timestamp = TimestampUtc.FromDateTimeUTC(f.Since)
                });
            }
            return Task.FromResult(reply);
        }
    }
}

public class UserAccountMutatorService(Store store) : UserAccountMutator.UserAccountMutatorBase
{
    public override Task<UserAccountMutator_RegisterReply> Register(UserAccountMutator_RegisterRequest request, ServerCallContext context)
    {
        lock (store)
        {
            if (request.Username.Length == 0 || request.Password.Length == 0)
            {
                throw Store.Fail(StatusCode.InvalidArgument, "Username and password are needed");
            }
            if (store.FindAccount(request.Username) != null)
            {
                throw Store.Fail(StatusCode.AlreadyExists, "That username is taken");
            }

            store.AddAccount(store.NextRef(), store.NextRef(), request.Username, request.Password, request.Email.Length == 0 ? null : request.Email);
            return Task.FromResult(new UserAccountMutator_RegisterReply());
        }
    }

    /// <summary>
    /// The recovery code is written to the console in place of an e-mail.
    /// </summary>
    public override Task<UserAccountMutator_RecoverReply> RecoverAccount(UserAccountMutator_RecoverRequest request, ServerCallContext context)
    {
        lock (store)
        {
            var account = (request.Username.Length > 0
                ? store.FindAccount(request.Username)
                : store.Accounts.Values.FirstOrDefault(a => request.Email.Length > 0 && a.Settings.Email == request.Email))
                ?? throw Store.Fail(StatusCode.NotFound, "No account with that username or e-mail");

            account.RecoveryCode = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
            Console.WriteLine($"Recovery code for {account.Settings.Username}: {account.RecoveryCode}");
            return Task.FromResult(new UserAccountMutator_RecoverReply());
        }
    }

    /// <summary>
    /// Authorised by the recovery code when one is given, else by the existing password.
    /// </summary>
    public override Task<UserAccountMutator_ResetPasswordReply> ResetPassword(UserAccountMutator_ResetPasswordRequest request, ServerCallContext context)
    {
        lock (store)
        {
            var account = store.FindAccount(request.Username) ?? throw Store.Fail(StatusCode.NotFound, "No account with that username");
            if (request.RecoveryCode.Length > 0 ? account.RecoveryCode != request.RecoveryCode : account.PasswordHash != request.ExistingPassword)
            {
                throw Store.Fail(StatusCode.PermissionDenied, request.RecoveryCode.Length > 0 ? "Wrong recovery code" : "Wrong password");
            }

            account.RecoveryCode = null;
            account.PasswordHash = request.Password;
            return Task.FromResult(new UserAccountMutator_ResetPasswordReply());
        }
    }

    public override Task<UserAccountMutator_UpdateReply> Update(UserAccountMutator_UpdateRequest request, ServerCallContext context)
    {
        lock (store)
        {
            var me = store.Caller(context);
            var settings = request.Settings;
            me.Settings.DisplayName = settings.DisplayName;
            me.Settings.Email = settings.Email;
            me.Settings.BggUsername = settings.BggUsername;
            me.Settings.ProfileImage = settings.ProfileImage;
            me.User.Name = string.IsNullOrEmpty(settings.DisplayName) ? me.Settings.Username : settings.DisplayName;
            me.User.Image = settings.ProfileImage;
            return Task.FromResult(new UserAccountMutator_UpdateReply());
        }
    }

    /// <summary>
    /// Removes the account with its collection, friendships and tokens.
    /// </summary>
    public override Task<UserAccountMutator_DeleteReply> Delete(UserAccountMutator_DeleteRequest request, ServerCallContext context)
    {
        lock (store)
        {
            var me = store.Caller(context);
            if (request.Username != me.Settings.Username || request.Password != me.PasswordHash)
            {
                throw Store.Fail(StatusCode.PermissionDenied, "Wrong username or password");
            }

            var userRef = me.User.Ref;
            foreach (var game in store.Collections[me.User.CollectionRef].Games)
            {
                store.Instances.Remove(game.InstanceRef);
            }
            store.Collections.Remove(me.User.CollectionRef);
            store.Accounts.Remove(userRef);
            store.Friendships.RemoveAll(f => f.From == userRef || f.To == userRef);
            foreach (var tokens in new[] { store.RefreshTokens, store.AccessTokens })
            {
                foreach (var token in tokens.Where(e => e.Value == userRef).Select(e => e.Key).ToList())
                {
                    tokens.Remove(token);
                }
            }
            return Task.FromResult(new UserAccountMutator_DeleteReply());
        }
    }
}

public class FriendMutatorService(Store store) : FriendMutator.FriendMutatorBase
{
    public override Task<FriendMutator_Reply> Add(FriendMutator_Request request, ServerCallContext context) => Change(request, context, (me, other) =>
    {
        if (other == me || store.Friendships.Any(f => Between(f, me, other)))
        {
            throw Store.Fail(StatusCode.AlreadyExists, "Already friends or requested");
        }
        store.Friendships.Add(new Friendship { From = me, To = other });
    });

    public override Task<FriendMutator_Reply> Accept(FriendMutator_Request request, ServerCallContext context) => Change(request, context, (me, other) =>
        Find(f => !f.Accepted && f.From == other && f.To == me, "No request from that user").Accepted = true);

    public override Task<FriendMutator_Reply> Reject(FriendMutator_Request request, ServerCallContext context) => Change(request, context, (me, other) =>
        store.Friendships.Remove(Find(f => !f.Accepted && f.From == other && f.To == me, "No request from that user")));

    public override Task<FriendMutator_Reply> Revoke(FriendMutator_Request request, ServerCallContext context) => Change(request, context, (me, other) =>
        store.Friendships.Remove(Find(f => !f.Accepted && f.From == me && f.To == other, "No request to that user")));

    public override Task<FriendMutator_Reply> Remove(FriendMutator_Request request, ServerCallContext context) => Change(request, context, (me, other) =>
        store.Friendships.Remove(Find(f => f.Accepted && Between(f, me, other), "Not friends with that user")));

    private static bool Between(Friendship f, int a, int b) => (f.From == a && f.To == b) || (f.From == b && f.To == a);

    private Friendship Find(Func<Friendship, bool> match, string notFound) =>
        store.Friendships.FirstOrDefault(match) ?? throw Store.Fail(StatusCode.NotFound, notFound);

    private Task<FriendMutator_Reply> Change(FriendMutator_Request request, ServerCallContext context, Action<int, int> change)
    {
        lock (store)
        {
            var me = store.Caller(context);
            if (!store.Accounts.ContainsKey(request.UserRef))
            {
                throw Store.Fail(StatusCode.NotFound, "No such user");
            }
            change(me.User.Ref, request.UserRef);
            return Task.FromResult(new FriendMutator_Reply());
        }
    }
}

public class UserAccessorService(Store store) : UserAccessor.UserAccessorBase
{
    public override Task<UserAccessor_GetReply> Get(UserAccessor_GetRequest request, ServerCallContext context)
    {
        lock (store)
        {
            return Task.FromResult(new UserAccessor_GetReply { Values = { request.Keys.Where(store.Accounts.ContainsKey).Select(k => store.Accounts[k].User.Clone()) } });
        }
    }

    public override Task<UserAccessor_SearchReply> Search(UserAccessor_SearchRequest request, ServerCallContext context)
    {
        lock (store)
        {
            store.Caller(context);
            var users = store.Accounts.Values.Select(a => a.User).Where(u => u.Name.Contains(request.UsernameSearch, StringComparison.OrdinalIgnoreCase));
            return Task.FromResult(new UserAccessor_SearchReply { Values = { users.Select(u => u.Clone()) } });
        }
    }
}

public class PublicUserProfileAccessorService(Store store) : PublicUserProfileAccessor.PublicUserProfileAccessorBase
{
    public override Task<PublicUserProfileAccessor_GetReply> Get(PublicUserProfileAccessor_GetRequest request, ServerCallContext context)
    {
        lock (store)
        {
            return Task.FromResult(new PublicUserProfileAccessor_GetReply { Values = { request.Keys.Where(store.Accounts.ContainsKey).Select(k => new PublicUserProfile { Ref = k }) } });
        }
    }
}
