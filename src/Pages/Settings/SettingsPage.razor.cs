/*
 * Blazor settings page, reachable at both routes only for authorized users, for editing the
 * avatar, display name and email, and for changing the password or deleting the account. The
 * `settings` field holds the account data last returned by `AccountState`. The avatar and general
 * sections compare their inputs against it to decide whether submitting is allowed, and their
 * submit handlers replace it with the updated value. The password and delete sections only check
 * their own form fields before passing them to `AccountState`.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

using QuaroZo.Client.AppStates;
using QuaroZo.Client.Fragments;
using QuaroZo.Client.Layouts;
using QuaroZo.Client.Pages.Settings.Components;
using QuaroZo.Client.Utils;


using Kallax.Shared.Model;

using System.ComponentModel.DataAnnotations;


namespace QuaroZo.Client.Pages.Settings;

[Authorize]
[Layout(typeof(MainLayout))]
[Route("/settings")]
[Route("/account")]
public partial class SettingsPage : ComponentBase
{
    public string AvatarSrc { get; set; } = string.Empty;
    public AvatarBuilderComponent? AvatarBuilder;

    private AccountSettings settings = null!;
    /// <summary>
    /// Placeholder form shown until `OnInitializedAsync` replaces it with values from the loaded
    /// settings.
    /// </summary>
    private GeneralForm generalForm = new() { Username = "Loading..." };
    private PasswordForm passwordForm = new();
    private DeleteAccountForm deleteForm = new();

    [Inject]
    public required IScrollUtil ScrollUtil { get; set; }

    [Inject]
    public required IAccountAppState AccountState { get; set; }


    protected override async Task OnInitializedAsync()
    {
        // During server rendering nothing is loaded, so `settings` stays null and the avatar and
        // general submit checks both report disabled.
        if (RenderingUtil.IsServer())
        {
            return;
        }

        settings = await AccountState.Settings();
        // If no settings come back, `AvatarSrc` stays empty and the placeholder form is kept.
        if (settings != null)
        {
            AvatarSrc = settings.ProfileImage;
            generalForm = new()
            {
                Username = settings.Username,
                DisplayName = settings.DisplayName,
                Email = settings.Email
            };
        }
    }

    // Avatar
    // Avatar
    // Avatar
    public bool IsAvatarSubmitDisabled()
    {
        if (settings == null)
        {
            return true;
        }
        // Submit is enabled only when the chosen image differs from the stored one. After a
        // submit, `settings` holds the returned value, so the button disables again if that
        // value's image equals `AvatarSrc`.
        return AvatarSrc == settings.ProfileImage;
    }
    public async Task OnAvatarRandomize()
    {
        // When `AvatarBuilder` is null, a completed task is awaited instead, so the call does
        // nothing.
        await (AvatarBuilder?.Randomize() ?? Task.CompletedTask);
    }
    public async Task OnAvatarSubmit()
    {
        settings = await AccountState.UpdateAvatar(AvatarSrc);
    }

    // General
    // General
    // General
    public bool IsGeneralSubmitDisabled()
    {
        if (settings == null)
        {
            return true;
        }

        // Only email and display name are compared, so changing the username alone never enables
        // submit.
        if (settings.Email != generalForm.Email)
        {
            return false;
        }

        if (settings.DisplayName != generalForm.DisplayName)
        {
            return false;
        }

        return true;
    }
    public async Task OnGeneralSubmit()
    {
        // The form values are written into the current settings object before it is sent. The
        // returned object then becomes the baseline for later comparisons.
        settings.DisplayName = generalForm.DisplayName;
        settings.Email = generalForm.Email;

        settings = await AccountState.UpdateSettings(settings);
    }


    // Password
    // Password
    // Password
    public bool IsPasswordSubmitDisabled()
    {
        // Only emptiness and equality are checked here; the length rules on the form class are not
        // consulted. For example, "a", "b", "b" enables submit.
        if (passwordForm.CurrentPassword.Length == 0)
        {
            return true;
        }

        if (passwordForm.NewPassword.Length == 0)
        {
            return true;
        }

        if (passwordForm.RepeatedNewPassword.Length == 0)
        {
            return true;
        }

        // Ordinal comparison, so the two values must match exactly, including case.
        if (passwordForm.NewPassword != passwordForm.RepeatedNewPassword)
        {
            return true;
        }

        return false;
    }
    public async Task OnPasswordSubmit()
    {
        await AccountState.UpdatePassword(passwordForm.CurrentPassword, passwordForm.NewPassword);
    }

    // Delete
    // Delete
    // Delete
    public bool IsDeleteSubmitDisabled()
    {
        // Any non-empty password enables deletion, even one shorter than the form's
        // eight-character minimum.
        if (deleteForm.CurrentPassword.Length == 0)
        {
            return true;
        }

        return false;
    }
    public async Task OnDeleteSubmit()
    {
        await AccountState.DeleteAccountPermanently(deleteForm.CurrentPassword);
    }


    // Forms
    // Forms
    // Forms
    private class GeneralForm
    {
        /// <summary>
        /// `required` forces every construction to set a username; the form never sends it back.
        /// </summary>
        public required string Username { get; set; }

        [StringLength(64, MinimumLength = 4, ErrorMessage = "Display name must be between 4 and 64 characters long.")]
        public string? DisplayName { get; set; }

        [EmailAddress]
        public string? Email { get; set; }
    }
    private class PasswordForm
    {
        [Required]
        [StringLength(512, MinimumLength = 8, ErrorMessage = "Too short to be your current password.")]
        public string CurrentPassword { get; set; } = string.Empty;

        [Required]
        [StringLength(512, MinimumLength = 8, ErrorMessage = "Password must be at least 8 characters long.")]
        public string NewPassword { get; set; } = string.Empty;

        /// <summary>
        /// `Compare` makes validation fail unless this value equals `NewPassword`.
        /// </summary>
        [Required]
        [Compare(nameof(NewPassword))]
        public string RepeatedNewPassword { get; set; } = string.Empty;
    }
    private class DeleteAccountForm
    {
        [Required]
        [StringLength(512, MinimumLength = 8, ErrorMessage = "Too short to be your current password.")]
        public string CurrentPassword { get; set; } = string.Empty;
    }
}
