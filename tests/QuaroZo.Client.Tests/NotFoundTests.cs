/*
 * Checks the board-game 404 page in two ways. In the browser, both routes are checked for the
 * text, the title, the robots meta tag and the canonical link in the head. In bUnit, a ListLogger
 * registered as the page's logger captures the formatted messages, so the logged slug can be
 * checked.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using By = OpenQA.Selenium.By;
using QuaroZo.Client.Pages.Boardgames;

namespace QuaroZo.Client.Tests;

/// <summary>
/// The board game 404 page.
/// </summary>
public class NotFoundTests(Stack stack) : BrowserTest(stack)
{
    [Fact]
    public void ShowsTheBlockTitleAndNoindexForBothRoutes()
    {
        // The route with a slug and the one without share one canonical address.
        foreach (var path in new[] { "/not-found/boardgame/some-game", "/not-found/boardgame" })
        {
            Open(path);
            WaitForText("Does not compute. No board game here.");
            Assert.Contains("404 Not Found", Body);
            // The title is polled, as it can update after the body text shows.
            Until(() => Browser.Title == "404 Not Found | IXVOVEL for Board Games");
            Assert.Equal("noindex, follow", Browser.FindElement(By.CssSelector("head meta[name=robots]")).GetAttribute("content"));
            Assert.Equal("https://boardgames.example/not-found/boardgame/", Browser.FindElement(By.CssSelector("head link[rel=canonical]")).GetAttribute("href"));
        }
    }

    [Fact]
    public void PrerenderLogsTheSlug()
    {
        using var context = new BunitContext();
        var logger = new ListLogger();
        context.Services.AddSingleton<ILogger<NotFound>>(logger);

        var page = context.Render<NotFound>(p => p.Add(e => e.Slug, "some-game"));

        Assert.Contains("Does not compute. No board game here.", page.Markup);
        // The slug is part of the logged message.
        Assert.Contains("Game data not found for some-game", logger.Entries);
    }

    /// <summary>
    /// Keeps each formatted message in Entries; scopes are ignored and every level is enabled, so
    /// every entry the page logs is kept.
    /// </summary>
    private class ListLogger : ILogger<NotFound>
    {
        public List<string> Entries { get; } = [];
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter) =>
            Entries.Add(formatter(state, exception));
    }
}
