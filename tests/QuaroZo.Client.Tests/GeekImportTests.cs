/*
 * Tests importing a BoardGameGeek collection export, mostly through the sync page in the browser
 * and once through GeekSync directly. The page compares the export with the signed-in collection,
 * groups the differences into expandable panels, and applies all of them or the checked subset.
 * Results are then read back through a fresh sign-in. Sync types a name once the field is enabled
 * and presses the button at its end. Long waits cover the fetch and the apply. A failed call
 * during an apply ends the run at that step with the backend's error.
 */
using Kallax.Shared.Model;
using MudBlazor;
using OpenQA.Selenium;
using QuaroZo.Client.AppStates;
using QuaroZo.Client.DataStores;
using QuaroZo.Client.Pages.Collections.Services;

namespace QuaroZo.Client.Tests;

/// <summary>
/// Importing a BoardGameGeek collection export, through the stand-in proxy.
/// </summary>
public class GeekImportTests(Stack stack) : BrowserTest(stack)
{
    /// <summary>
    /// The field is disabled while the page loads or a sync runs, so typing waits for it.
    /// </summary>
    private void Sync(string bggName)
    {
        var field = Input("BoardGameGeek username");
        Until(() => field.Enabled);
        Type(field, bggName);
        Find(".mud-input-adornment-end button").Click();
    }

    [Fact]
    public void ComparesAndAppliesAllChanges()
    {
        Open("/collection/sync", "alice", "alice-password");
        // The saved BoardGameGeek name fills the field, so this sync starts without typing.
        Until(() => Input("BoardGameGeek username").GetAttribute("value") == "alice_bgg");
        Find(".mud-input-adornment-end button").Click();

        // Azul and Dominion to own, Wingspan wished; 7 Wonders is gone and the legacy Dominion is
        // imported anew; Catan is unchanged.
        WaitForText("click here to apply all 5 changes", 60);
        // The removal panel is expanded so its rows are in the page text.
        FindByText(".mud-expand-panel-header", "Ready to be Removed").Click();
        Until(() => Body.Contains("7 Wonders") && Body.Contains("Dominion"));
        // Games not imported from BoardGameGeek, such as Ticket to Ride, are not offered for
        // removal.
        Assert.DoesNotContain("Ticket to Ride", Body);
        Click("click here to apply all 5 changes");
        WaitForText("That bear'ly took any time!", 60);

        var alice = Services.SignIn("alice", "alice-password");
        // Imported instances are keyed by title and external ref, others by title alone, so the
        // keys show both where each game came from and what was removed.
        var games = alice.Get<ICollectionAppState>().Instances().Result!
            .ToDictionary(e => e.Meta.Title + (e.Instance.Source == Source.BoardGameGeek ? "@" + e.Instance.ExternalRef : ""));
        // 7 Wonders is gone; Dominion now carries an external ref; the non-imported games stay.
        Assert.Equal(["Azul@5003", "Carcassonne", "Catan@5001", "Dominion@5004", "Ticket to Ride", "Wingspan@5005"], games.Keys.Order());
        // A wished game is added hidden from searches with the single tag g|WANT, while an owned
        // one is searchable.
        Assert.False(games["Wingspan@5005"].Instance.Searchable);
        Assert.Equal("g|WANT", Assert.Single(games["Wingspan@5005"].Instance.Tags).Tag);
        Assert.True(games["Azul@5003"].Instance.Searchable);
    }

    [Fact]
    public void AppliesTheSelectionAndSavesTheNewName()
    {
        var (_, username) = Services.NewUser().Result;
        Open("/collection/sync", username, "password-1");
        Sync("bob_bgg");

        WaitForText("click here to apply all 2 changes", 60);
        FindByText(".mud-expand-panel-header", "Ready to be Added").Click();
        var splendor = Until(() => Browser.FindElements(By.CssSelector("tr")).FirstOrDefault(r => r.Text.Contains("Splendor")));
        // Clicking Splendor's checkbox deselects it, leaving 1 of the 2 changes to apply.
        splendor.FindElement(By.CssSelector("input[type=checkbox]")).Click();
        Click("click here to apply 1 out of 2 changes");
        WaitForText("That bear'ly took any time!", 60);

        var again = Services.SignIn(username, "password-1");
        var game = Assert.Single(again.Get<ICollectionAppState>().Instances().Result!);
        Assert.Equal(("Agricola", 6001), (game.Meta.Title, game.Instance.ExternalRef));
        // Applying also stores the typed name in the account settings.
        Assert.Equal("bob_bgg", again.Get<IAccountAppState>().Settings().Result!.BggUsername);
    }

    [Fact]
    public async Task FailedCallEndsTheApplyAtItsStepWithTheError()
    {
        var (services, _) = await Services.NewUser();
        var collection = services.Get<ICollectionAppState>();
        var game = (await collection.CreateInstance((await services.Get<IDataStore<GameMeta>>().Get(1))!))!.Value;
        // Gone before the apply, as when another tab applied first.
        await collection.RemoveInstance(game.Instance);

        // The differences hold only the removal of the already removed game, and both callbacks do
        // nothing. The returned steps change as the apply runs, so the test polls them.
        var steps = services.Get<GeekSync>().TriggerResolve(new GeekSync.Differences { Deleted = [game] }, () => { }, () => { });

        // The error lands on the third step, which is no longer running once it has failed.
        await Services.Until(() => Task.FromResult(steps[2].Severity == Severity.Error));
        Assert.False(steps[2].Running);
        Assert.Contains("That game is not in the collection", steps[2].Message);
    }

    [Fact]
    public void UnknownNameAndEmptyExportEndWithTheirMessage()
    {
        Open("/collection/sync", "carol", "carol-password");

        Sync("nobody_bgg");
        WaitForText("BoardGameGeek could not find 'nobody_bgg'");
        // The field is enabled again after a failure, so a second sync can start on the same page.
        Until(() => Input("BoardGameGeek username").Enabled);

        Sync("carol_bgg");
        WaitForText("The collection of 'carol_bgg' did not contain any items. Nothing to import.", 60);
        Until(() => Input("BoardGameGeek username").Enabled);
    }
}
