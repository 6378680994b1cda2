/*
 * Browser tests of starting with a stored identity. A valid one lets the settings page load the
 * account, while one whose token the backend refuses sends the browser to login and clears the
 * stored entry.
 */
namespace QuaroZo.Client.Tests;

/// <summary>
/// Starting in the browser with an identity stored under "ixvovel-auth".
/// </summary>
public class SessionTests(Stack stack) : BrowserTest(stack)
{
    [Fact]
    public void StoredIdentityGetsAnAccessTokenForTheCalls()
    {
        Open("/settings", "bob", "bob-password");

        Until(() => Input("Username").GetAttribute("value") == "bob");
        Assert.Equal("bob@example.org", Input("Email").GetAttribute("value"));
    }

    [Fact]
    public void RefusedRefreshTokenSignsOut()
    {
        // A static file is opened first, so localStorage belongs to the client's origin before the
        // identity is written.
        Open("/css/app.css");
        Browser.ExecuteScript("localStorage.setItem('ixvovel-auth', '{\"Username\":\"bob\",\"Role\":\"User\",\"Token\":\"not-a-token\"}')");
        Browser.Navigate().GoToUrl(Stack.Client + "/settings");

        Until(() => Browser.Url == Stack.Client + "/login");
        Assert.Null(StoredIdentity());
    }
}
