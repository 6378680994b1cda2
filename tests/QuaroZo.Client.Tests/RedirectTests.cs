/*
 * Browser tests that an unmatched address shows a redirect page that carries the same path and
 * query to the external site, both as a link and as a meta refresh. A signed-out visit to an
 * authorized page lands on login.
 */
using OpenQA.Selenium;

namespace QuaroZo.Client.Tests;

/// <summary>
/// Addresses the router doesn't match go to the external app site.
/// </summary>
public class RedirectTests(Stack stack) : BrowserTest(stack)
{
    [Fact]
    public void UnknownAddressLinksAndRefreshesToTheAppSite()
    {
        Open("/search/catan?players=4");
        WaitForText("You are being redirected");

        Assert.Equal("https://portal.example/search/catan?players=4", Find("a[style='color:grey']").GetAttribute("href"));
        // The refresh waits three seconds and keeps both the path and the query.
        Assert.Equal("3; url=https://portal.example/search/catan?players=4",
            Browser.FindElement(By.CssSelector("meta[http-equiv=refresh]")).GetAttribute("content"));
    }

    [Fact]
    public void AuthorizedPageSignedOutGoesToLoginAndOn()
    {
        Open("/settings");

        // Signed out, /settings first goes to the client's own /login, whose redirect link points
        // to the external login.
        Until(() => Browser.Url == Stack.Client + "/login");
        Assert.Equal("https://portal.example/login", Find("a[style='color:grey']").GetAttribute("href"));
    }
}
