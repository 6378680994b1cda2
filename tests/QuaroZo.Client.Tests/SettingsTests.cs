/*
 * Browser tests of the account settings page, each starting from a newly registered account opened
 * on /settings once its username has loaded. Changes are checked by reopening the page or by
 * signing in again from the test. Password change and account deletion are checked by the stored
 * identity being cleared. LastInput finds a field by the last label with the given text, for
 * labels that appear more than once.
 */
using OpenQA.Selenium;
using QuaroZo.Client.AppStates;

namespace QuaroZo.Client.Tests;

/// <summary>
/// The account settings page, each test with a new account.
/// </summary>
public class SettingsTests(Stack stack) : BrowserTest(stack)
{
    private string OpenAsNewUser()
    {
        var (_, username) = Services.NewUser().Result;
        Open("/settings", username, "password-1");
        // Waiting for the username shows the account has loaded before any field is typed into.
        Until(() => Input("Username").GetAttribute("value") == username);
        return username;
    }

    /// <summary>
    /// The label's for attribute gives the id of its input.
    /// </summary>
    private IWebElement LastInput(string label) =>
        Browser.FindElement(By.Id(Browser.FindElements(By.CssSelector("label")).Last(e => e.Text == label).GetAttribute("for")));

    [Fact]
    public void SavesDisplayNameAndEmail()
    {
        var username = OpenAsNewUser();
        Type(Input("Display name"), "Tester");
        Type(Input("Email"), "tester@example.org");
        Click("Save changes");
        WaitForText("Profile settings updated!");

        Open("/settings", username, "password-1");
        Until(() => Input("Display name").GetAttribute("value") == "Tester");
        Assert.Equal("tester@example.org", Input("Email").GetAttribute("value"));
    }

    [Fact]
    public void BuildsAndSavesAnAvatar()
    {
        var username = OpenAsNewUser();
        Browser.FindElements(By.CssSelector(".mud-tabs .mud-grid-item"))[1].Click();
        Click("Save Avatar");
        WaitForText("Looking sharp!");

        var saved = SavedAvatar(username);
        // Only the prefix is fixed; Randomize changes the rest, which the second save checks.
        Assert.StartsWith("https://api.dicebear.com/9.x/open-peeps/svg?backgroundColor=", saved);

        Click("Randomize");
        Click("Save Avatar");
        Until(() => SavedAvatar(username) != saved);
    }

    private static string SavedAvatar(string username)
    {
        return Services.SignIn(username, "password-1").Get<IAccountAppState>().Settings().Result!.ProfileImage;
    }

    [Fact]
    public void UpdatesThePasswordThenSignsOut()
    {
        var username = OpenAsNewUser();
        // An access cookie is set first, to check that signing out removes it.
        Browser.ExecuteScript("document.cookie = 'QuaroZoAccess=token; path=/'");
        Type(Input("Current password"), "password-1");
        Type(Input("New password"), "password-2");
        Type(Input("Confirm new password"), "password-2");
        Click("Update password");

        Until(() => StoredIdentity() == null);
        Assert.DoesNotContain("QuaroZoAccess", (string)Browser.ExecuteScript("return document.cookie"));
        // The new password now gives an identity that contains the username.
        Assert.Contains(username, Identity(username, "password-2"));
    }

    [Fact]
    public void DeletesTheAccountThenSignsOut()
    {
        var username = OpenAsNewUser();
        // "Current password" labels more than one field; the last belongs to account deletion.
        Type(LastInput("Current password"), "password-1");
        Click("Delete all my data - Permanently");

        Until(() => StoredIdentity() == null);
        // The old credentials no longer sign in once the account is gone.
        Assert.ThrowsAny<Exception>(() => Identity(username, "password-1"));
    }

    [Fact]
    public void NavigationScrollsToTheSection()
    {
        OpenAsNewUser();
        // The page starts at the top, so any later scroll comes from the nav link.
        Assert.Equal(0L, Convert.ToInt64(Browser.ExecuteScript("return window.scrollY")));

        FindByText(".mud-nav-link", "Delete Account").Click();
        Until(() => Convert.ToInt64(Browser.ExecuteScript("return window.scrollY")) > 0);
    }
}
