/*
 * Drives the about page in the headless browser through the BrowserTest helpers: it checks the
 * feature and tier texts, then fills the join form and waits for the register URL, whose query
 * holds only the fields that were filled in.
 */
namespace QuaroZo.Client.Tests;

/// <summary>
/// The about page, and joining from it.
/// </summary>
public class AboutTests(Stack stack) : BrowserTest(stack)
{
    [Fact]
    public void ShowsFeaturesAndTiersAndJoinsWithBothNames()
    {
        Open("/about");
        WaitForText("Organize your Board Games");
        Assert.Contains("Boardgame Night Planner", Body);
        Assert.Contains("Donate $25/month", Body, StringComparison.OrdinalIgnoreCase);

        // The username is typed with spaces around it, yet the expected URL has u=ann, so the join
        // has to trim it.
        Type(Input("Username"), " ann ");
        Type(Input("BoardGameGeek username (optional)"), "x");
        Click("Join the Community");

        Until(() => Browser.Url == Stack.Client + "/register?u=ann&bgg=x");
    }

    [Fact]
    public void JoiningLeavesBlankFieldsOut()
    {
        // The same join form is reached from /app, and Open starts signed out because it clears
        // local storage first.
        Open("/app");
        Type(Input("BoardGameGeek username (optional)"), "x");
        Click("Join the Community");
        Until(() => Browser.Url == Stack.Client + "/register?bgg=x");

        Open("/app");
        Type(Input("Username"), "ann");
        Click("Join the Community");
        Until(() => Browser.Url == Stack.Client + "/register?u=ann");
    }

    [Fact]
    public void SignedInSeesNoJoinForm()
    {
        Open("/about", "bob", "bob-password");
        WaitForText("Non-commercial");
        // Waiting for text to be absent would pass at once, so the fixed pause gives a late render
        // time to show the form before the check.
        Thread.Sleep(1000);
        Assert.DoesNotContain("Join the Community", Body, StringComparison.OrdinalIgnoreCase);
    }
}
