/*
 * Holds counts for a user's collection and builds the string keys the user page uses to store
 * state.
 */
using Kallax.Shared.Model;
using QuaroZo.Client.AppStates;
using QuaroZo.Client.Utils;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace QuaroZo.Client.Pages.Users;

internal class CollectionStats
{
    public int TotalCount { get; set; }
    public int RareGamesCount { get; set; }
    public int MainstreamGamesCount { get; set; }
    public int NormalGamesCount { get; set; }
}

static class UserPageKeys
{
    internal static string ViewedProfile => GetKey(nameof(ViewedProfile));
    internal static string Games => GetKey(nameof(Games));
    internal static string CollectionStats => GetKey(nameof(CollectionStats));

    /// <summary>
    /// Joins the prefix and the name with an underscore; for example GetKey("Games") gives
    /// "UserPage_Games". The properties pass nameof, so each key follows its property name.
    /// </summary>
    internal static string GetKey(string fieldName)
    {
        const string userPage = "UserPage";

        return $"{userPage}_{fieldName}";
    }
}
