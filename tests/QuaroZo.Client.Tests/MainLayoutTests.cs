/*
 * Browser tests of the main layout. The app bar holds the brand and a button that opens the
 * drawer, and the drawer's links depend on whether the visitor is signed in.
 */
using OpenQA.Selenium;
using Kallax.Shared.Model;

namespace QuaroZo.Client.Tests;

/// <summary>
/// The bar and the drawer of the main layout.
/// </summary>
public class MainLayoutTests(Stack stack) : BrowserTest(stack)
{
    [Fact]
    public void BrandInTheBarAndTheDrawerOpensAndHides()
    {
        Open("/about");
        Assert.Contains("IXVOVEL for Board Games", Find(".mud-appbar").Text);

        Find(".mud-appbar button").Click();
        var drawer = Find(".mud-drawer--open");
        Assert.Contains("Unlimited Virtual Shelf Space™", drawer.Text);
        // Drawer hrefs are absolute, so the client's base address is prefixed.
        Assert.Equal(Stack.Client + "/collection/sync", FindByText(".mud-drawer a", "BGG Sync").GetAttribute("href"));
        Assert.Equal(Stack.Client + "/settings", FindByText(".mud-drawer a", "Settings").GetAttribute("href"));
        // Signed out, the drawer has no profile link.
        Assert.DoesNotContain("My Profile", drawer.Text);

        Click("Hide Menu");
        Until(() => Browser.FindElements(By.CssSelector(".mud-drawer--closed")).Count == 1);
    }

    [Fact]
    public void SignedInLinksMyProfileByStableTextId()
    {
        Open("/about", "alice", "alice-password");
        Find(".mud-appbar button").Click();

        var link = FindByText(".mud-drawer a", "My Profile");
        // The expected id is computed with StableTextRef for user ref 1, the signed-in account.
        var id = StableTextRef.StableTextIdentifier(AnyRef<User>.Create(1));
        // Polled, as the link's href can be set after the link appears.
        Until(() => link.GetAttribute("href") == $"{Stack.Client}/user/{id}");
    }
}
