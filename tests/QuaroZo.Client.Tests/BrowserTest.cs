using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;

namespace QuaroZo.Client.Tests;

/// <summary>
/// Pages opened in the headless Chromium, against the client's dev server and the stand-in backend.
/// </summary>
[Collection(nameof(Stack))]
public abstract class BrowserTest(Stack stack)
{
    protected Stack Stack { get; } = stack;

    protected ChromeDriver Browser => Stack.Browser;

    protected string Body => Browser.FindElement(By.TagName("body")).Text;

    /// <summary>
    /// Opens the page signed out, or signed in: with the identity that the backend's stand-in
    /// sign-in page gives stored under "ixvovel-auth", as the site's sign-in page leaves it.
    /// </summary>
    protected void Open(string path, string? username = null, string? password = null)
    {
        Browser.Navigate().GoToUrl(Stack.Client + "/css/app.css");
        Browser.ExecuteScript("localStorage.clear()");
        if (username != null)
        {
            Browser.ExecuteScript("localStorage.setItem('ixvovel-auth', arguments[0])", Identity(username, password!));
        }
        Browser.Navigate().GoToUrl(Stack.Client + path);
    }

    protected static string Identity(string username, string password) => Services.Identity(username, password);

    protected string? StoredIdentity() => (string?)Browser.ExecuteScript("return localStorage.getItem('ixvovel-auth')");

    protected T Until<T>(Func<T?> probe, int seconds = 30)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (true)
        {
            try
            {
                if (probe() is { } found && found is not false)
                {
                    return found;
                }
            }
            catch (WebDriverException) when (DateTime.UtcNow < end)
            {
            }

            if (DateTime.UtcNow > end)
            {
                throw new TimeoutException($"Not found in time on {Browser.Url}:\n{Body}");
            }
            Thread.Sleep(200);
        }
    }

    protected IWebElement Find(string css) => Until(() => Browser.FindElements(By.CssSelector(css)).FirstOrDefault(e => e.Displayed));

    protected IWebElement FindByText(string css, string text) =>
        Until(() => Browser.FindElements(By.CssSelector(css)).FirstOrDefault(e => e.Displayed && e.Text.Contains(text, StringComparison.OrdinalIgnoreCase)));

    protected void WaitForText(string text, int seconds = 30) => Until(() => Body.Contains(text, StringComparison.OrdinalIgnoreCase), seconds);

    /// <summary>
    /// The input of the MudBlazor field with this label.
    /// </summary>
    protected IWebElement Input(string label) =>
        Browser.FindElement(By.Id(FindByText("label", label).GetAttribute("for")));

    protected void Click(string text) => Until(() => Browser.FindElements(By.CssSelector("button, a"))
        .FirstOrDefault(e => e.Displayed && e.Enabled && e.Text.Trim().Equals(text, StringComparison.OrdinalIgnoreCase)))!.Click();

    protected void Type(IWebElement input, string text)
    {
        input.Clear();
        input.SendKeys(text);
        input.SendKeys(Keys.Tab);
    }
}
