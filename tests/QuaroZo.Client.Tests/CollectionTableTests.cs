/*
 * Opens bob's collection page in the browser and checks the data grid: one row for each owned
 * game, the settings panel that renames, shows and hides columns, the CSV download that follows
 * those settings, and the fullscreen toggle. Rows and Headers read the grid's text, and
 * SettingsRow waits for the settings row whose first cell names the field.
 */
using OpenQA.Selenium;

namespace QuaroZo.Client.Tests;

/// <summary>
/// The collection table with its settings, download and fullscreen.
/// </summary>
public class CollectionTableTests(Stack stack) : BrowserTest(stack)
{
    private IReadOnlyList<string> Rows() => Browser.FindElements(By.CssSelector("#data_grid tbody tr")).Select(e => e.Text).ToList();

    /// <summary>
    /// Header text can wrap onto several lines, so new lines become spaces before the headers are
    /// compared.
    /// </summary>
    private IReadOnlyList<string> Headers() => Browser.FindElements(By.CssSelector("#data_grid thead th")).Select(e => e.Text.Replace("\n", " ").Trim()).ToList();

    private IWebElement SettingsRow(string field) =>
        Until(() => Browser.FindElements(By.CssSelector(".mud-expand-panel tbody tr")).FirstOrDefault(r => r.FindElement(By.TagName("td")).Text == field));

    [Fact]
    public void OneRowPerOwnGame()
    {
        Open("/collection/beta", "bob", "bob-password");

        // The pattern gives null unless exactly two rows are shown, so Until keeps trying until
        // then and returns the rows.
        var rows = Until(() => Rows() is { Count: 2 } r ? r : null);
        // Cells may be joined by new lines, hence the replace; the numbers are the lowest and
        // highest player counts, then the shortest and longest playtimes, as the download's
        // headers below show.
        Assert.StartsWith("Pandemic 2 4 45 45 Medium", rows[0].Replace("\n", " "));
        Assert.StartsWith("Agricola 1 5 30 150 Heavy", rows[1].Replace("\n", " "));
        // Each row can be selected.
        Assert.Equal(2, Browser.FindElements(By.CssSelector("#data_grid tbody tr input[type=checkbox]")).Count);
    }

    [Fact]
    public void SettingsAliasAndShowColumnsAndTheDownloadHasThemEscaped()
    {
        Open("/collection/beta", "bob", "bob-password");
        Until(() => Rows().Count == 2);
        FindByText(".mud-expand-panel-header", "Settings").Click();

        // A title holding a comma and quotes checks the CSV escaping: the field is quoted as a
        // whole and each quote inside it is doubled, as the expected first header shows.
        Type(SettingsRow("Title").FindElement(By.TagName("input")), "Name, \"quoted\"");
        // Ticking Title - Primary adds that column and ticking Complexity removes it, which the
        // wait below checks.
        Browser.ExecuteScript("arguments[0].click()", SettingsRow("Title - Primary").FindElement(By.CssSelector("input[type=checkbox]")));
        Browser.ExecuteScript("arguments[0].click()", SettingsRow("Complexity").FindElement(By.CssSelector("input[type=checkbox]")));

        Until(() => Headers().Contains("Name, \"quoted\"") && Headers().Contains("Title - Primary") && !Headers().Contains("Complexity"));

        var file = Path.Combine(Stack.Downloads, "bob_kallax.csv");
        // Deletes a file left from an earlier run, so the wait below sees only the new download.
        File.Delete(file);
        // The first toolbar button downloads the CSV; the second toggles fullscreen, as the next
        // test uses it.
        Find("#data_grid .mud-toolbar button").Click();
        var csv = Until(() => File.Exists(file) ? File.ReadAllText(file) : null);
        Assert.Equal(
            "\"Name, \"\"quoted\"\"\",Title - Primary,Players ↓,Players ↑,Playtime ↓,Playtime ↑\n" +
            "Pandemic,Pandemic,2,4,45,45\n" +
            "Agricola,Agricola,1,5,30,150\n",
            csv.Replace("\r\n", "\n"));
    }

    [Fact]
    public void FullscreenToggles()
    {
        Open("/collection/beta", "bob", "bob-password");
        Until(() => Rows().Count == 2);
        var fullscreen = Browser.FindElements(By.CssSelector("#data_grid .mud-toolbar button"))[1];

        fullscreen.Click();
        Until(() => (string?)Browser.ExecuteScript("return document.fullscreenElement?.id") == "data_grid");
        // In fullscreen the table container's style holds 75px, and after leaving fullscreen it
        // holds 212px; the test waits for each of these.
        Until(() => Find("#data_grid .mud-table-container").GetAttribute("style").Contains("75px"));

        Browser.FindElements(By.CssSelector("#data_grid .mud-toolbar button"))[1].Click();
        Until(() => Browser.ExecuteScript("return document.fullscreenElement") == null);
        Until(() => Find("#data_grid .mud-table-container").GetAttribute("style").Contains("212px"));
    }
}
