/*
 * Caches the signed-in user's own profile, settings and friend list, all filled by one SelfAsync
 * read and kept until logout. The getters call FetchData only when their field is null and the
 * shared AppState.IsAuthenticated flag is set. If the fetch fails, the fields stay null and the
 * next getter call tries again. The update methods send a gRPC write and show a snackbar message.
 * Cached fields change only after the write returns. Password change and account deletion then log
 * out through IAuthService, and the resulting auth-state change reaches OnLogout, which empties
 * the cache.
 */
using Grpc.Core;
using Kallax.Shared;
using Kallax.Shared.Model;
using QuaroZo.Client.Auth;
using MudBlazor;

namespace QuaroZo.Client.AppStates;

public interface IAccountAppState
{
    public Task<User?> Self();
    public Task<AccountSettings?> Settings();
    public Task<IEnumerable<User>?> Friends();

    public Task<AccountSettings?> UpdateAvatar(string avatarUrl);
    public Task<AccountSettings?> UpdateSettings(AccountSettings updatedSettings);
    public Task UpdatePassword(string prevPassword, string newPassword);
    public Task DeleteAccountPermanently(string password);
}

public class AccountAppState : AppState, IAccountAppState
{
    private IAuthService auth;
    private ILogger<AccountAppState> log;
    private ISnackbar snackbar;
    /// <summary>
    /// clientRead is used only by FetchData; clientWrite is used by the update, password and delete
    /// methods.
    /// </summary>
    private UserAccountAccessor.UserAccountAccessorClient clientRead;
    private UserAccountMutator.UserAccountMutatorClient clientWrite;

    /// <summary>
    /// A null field means the data has not been loaded, the fetch failed, or the user logged out;
    /// getters treat null as "fetch if authenticated".
    /// </summary>
    internal User? self;
    internal AccountSettings? settings;
    /// <summary>
    /// Holds every entry from the read, both accepted friends and other friendship statuses;
    /// Friends() filters it and FriendsAndRequests() exposes it whole.
    /// </summary>
    internal List<Friend>? friends;

    public AccountAppState(IAuthService auth, ILogger<AccountAppState> Log, ISnackbar snackbar, 
        UserAccountAccessor.UserAccountAccessorClient clientRead, UserAccountMutator.UserAccountMutatorClient clientWrite)
    {
        this.auth = auth;
        log = Log;
        this.snackbar = snackbar;
        this.clientRead = clientRead;
        this.clientWrite = clientWrite;
    }

    /// <summary>
    /// Returns the cached User object itself, so a caller's changes to it are visible to every
    /// later caller.
    /// </summary>
    public async Task<User?> Self()
    {
        if (self == null && IsAuthenticated)
        {
            await FetchData();
        }
        
        return self;
    }
    
    public async Task<AccountSettings?> Settings()
    {
        if (settings == null && IsAuthenticated)
        {
            await FetchData();
        }

        // A clone is handed out so a caller can edit settings in a form without touching the cache
        // until UpdateSettings succeeds.
        return settings?.Clone();
    }
    
    public async Task<IEnumerable<User>?> Friends()
    {
        if (friends == null && IsAuthenticated)
        {
            await FetchData();
        }

        // Keeps only entries whose status is FriendshipStatus.Friends; the query is lazy and reads
        // the live list each time it is enumerated.
        return friends?.Where(e => e.Status == FriendshipStatus.Friends).Select(e => e.User);
    }
    
    internal async Task<List<Friend>> FriendsAndRequests()
    {
        if (friends == null && IsAuthenticated)
        {
            await FetchData();
        }

        // Returns the cached list itself, or a fresh empty list when nothing is loaded, so callers
        // never get null.
        return friends ?? new();
    }

    public async Task<AccountSettings?> UpdateAvatar(string avatarUrl)
    {
        try
        {
            // Expects settings and self to have been loaded; the clone keeps the cache unchanged
            // until the write succeeds.
            var updatedSettings = settings.Clone();
            updatedSettings.ProfileImage = avatarUrl;
            
            var request = new UserAccountMutator_UpdateRequest() { Settings = updatedSettings };
            await clientWrite.UpdateAsync(request);
            UpdatedAvatarNotification();

            // Runs only after UpdateAsync returns, so after an RpcException the cache and the
            // returned clone still hold the old image.
            self.Image = updatedSettings.ProfileImage;
            settings = updatedSettings;
        }
        catch (RpcException e)
        {
            FailureNotification($"Avatar update failed: {e.Status.Detail}");
            log.LogError(e, "Changing the avatar failed");
        }

        return settings.Clone();
    }
    
    public async Task<AccountSettings?> UpdateSettings(AccountSettings updatedSettings)
    {
        try
        {
            var request = new UserAccountMutator_UpdateRequest() { Settings = updatedSettings };
            await clientWrite.UpdateAsync(request);
            UpdatedSettingsNotification();

            // Update the name in memory
            self!.Name = updatedSettings.DisplayName ?? self!.Name;
            // The caller's object becomes the cached settings; the value returned below is a
            // separate clone. If the call fails, the previous settings are returned unchanged.
            settings = updatedSettings;
        }
        catch (RpcException e)
        {
            FailureNotification($"Account update failed: {e.Status.Detail}");
            log.LogError(e, "UpdateSettings failed");
        }

        return settings.Clone();
    }
    
    public async Task UpdatePassword(string prevPassword, string newPassword)
    {
        try
        {
            // Both passwords go through HexHash, the same hashing LoginAsync uses, and the
            // username comes from the cached settings.
            var request = new UserAccountMutator_ResetPasswordRequest()
            {
                Username = settings!.Username,
                ExistingPassword = AppClientAuthenticator.HexHash(prevPassword),
                Password = AppClientAuthenticator.HexHash(newPassword),
            };

            await clientWrite.ResetPasswordAsync(request);
            UpdatedPasswordNotification();

            // Our password has been updated, we should log out now
            await auth.LogoutAsync();
        }
        catch (RpcException e)
        {
            FailureNotification($"Failed to update password: {e.Status.Detail}");
            log.LogError(e, "UpdatePassword failed");
        }
    }

    public async Task DeleteAccountPermanently(string password)
    {
        try
        {
            // Sends the hashed password with the cached username; on success, logout follows.
            var request = new UserAccountMutator_DeleteRequest()
            {
                Username = settings!.Username,
                Password = AppClientAuthenticator.HexHash(password)
            };

            await clientWrite.DeleteAsync(request);
            AccountDeletedNotification();

            // Our account has been deleted, we should log out now
            await auth.LogoutAsync();
        }
        catch (RpcException e)
        {
            FailureNotification($"Account deletion failed: {e.Status.Detail}");
            log.LogError(e, "DeleteAccountPermanently failed");
        }
    }
    
    private async Task FetchData()
    {
        var request = new UserAccountAccessor_SelfRequest();

        try
        {
            // One call returns self, settings and friends together, so all three fields are
            // refreshed at once.
            var response = await clientRead.SelfAsync(request);
            self = response.Self;
            settings = response.Settings;

            // Copies the response's friends collection into a new List owned by this state.
            friends = new List<Friend>(response.Friends);
        }
        catch (RpcException e)
        {
            // Only logs; fields keep whatever they held before, and no snackbar is shown.
            log.LogError(e, "FetchData failed");
        }
    }
    
    /// <summary>
    /// Only records the flag; nothing is fetched here, so data loads on the first getter call.
    /// </summary>
    public override Task OnInitialized(bool authenticated)
    {
        // IsAuthenticated is static on AppState, so this sets it for every AppState subclass at
        // once.
        AppState.IsAuthenticated = authenticated;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Loads data eagerly on sign-in instead of waiting for the first getter call.
    /// </summary>
    public override async Task OnAuthenticated()
    {
        AppState.IsAuthenticated = true;
        await FetchData();
    }

    public override Task OnLogout()
    {
        // Clearing the flag stops the getters from fetching again after logout.
        AppState.IsAuthenticated = false;
        
        // Clear our state on logout
        self = null;
        settings = null;
        friends = null;
        return Task.CompletedTask;
    }

    private void UpdatedAvatarNotification()
    {
        snackbar.Add("Looking sharp!", Severity.Success);
    }
    
    private void UpdatedSettingsNotification()
    {
        snackbar.Add("Profile settings updated!", Severity.Success);
    }
    
    private void UpdatedPasswordNotification()
    {
        snackbar.Add("Updated password, let's see if you remember it.", Severity.Success);
    }
    
    private void AccountDeletedNotification()
    {
        snackbar.Add("Permanently deleted all our memories together", Severity.Info);
    }

    /// <summary>
    /// Used by every catch block; the RpcException's status detail is appended to the message by
    /// the caller.
    /// </summary>
    private void FailureNotification(string msg)
    {
        snackbar.Add(msg, Severity.Error);
    }
}
