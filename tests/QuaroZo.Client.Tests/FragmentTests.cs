/*
 * Renders game-card and layout fragments with bUnit. JavaScript interop is in loose mode, so
 * unplanned calls return defaults instead of failing. Each test renders a second time to show that
 * attachFocusHandler is invoked once per component, not on every render, and checks links, texts,
 * images and CSS classes in the markup.
 */
using Bunit;
using Kallax.Shared.Model;
using Microsoft.AspNetCore.Components;
using QuaroZo.Client.Fragments;
using QuaroZo.Client.Fragments.Game;
using QuaroZo.Client.Fragments.Utility;

namespace QuaroZo.Client.Tests;

/// <summary>
/// Game cards and the layout fragments.
/// </summary>
public class FragmentTests : BunitContext
{
    public FragmentTests() => JSInterop.Mode = JSRuntimeMode.Loose;

    /// <summary>
    /// Wraps plain text as a RenderFragment for ChildContent parameters.
    /// </summary>
    private static RenderFragment Text(string text) => builder => builder.AddContent(0, text);

    [Fact]
    public void GameCardsLinkToTheirGamePage()
    {
        // Image is an empty GameImages, so each card falls back to the logo image asserted below.
        var games = new[] { "Catan", "Ticket to Ride: Europe" }.Select(title => new GameMeta { Title = title, PrimaryTitle = title, Image = new GameImages() });

        var scroller = Render<CompactGamesScrollerFragment>(p => p.Add(e => e.Games, games));
        scroller.Render(p => p.Add(e => e.Games, games));

        // The link slug is the title in lower case with punctuation dropped and spaces as hyphens:
        // "Ticket to Ride: Europe" becomes ticket-to-ride-europe.
        Assert.Equal(["/boardgame/catan", "/boardgame/ticket-to-ride-europe"], scroller.FindAll(".scroller a").Select(e => e.GetAttribute("href")));
        Assert.Equal(["Catan", "Ticket to Ride: Europe"], scroller.FindAll(".card").Select(e => e.TextContent.Trim()));
        Assert.All(scroller.FindAll("img"), e => Assert.Equal("image/logo/dice_2x.png", e.GetAttribute("src")));
        // The wheel handler is attached once, not again on each render.
        JSInterop.VerifyInvoke("attachFocusHandler", 1);
    }

    [Fact]
    public void LayoutFragmentsRenderTheirContent()
    {
        Assert.Equal("d-none d-sm-flex expand", Render<OnlyOnDesktop>(p => p.Add(e => e.ChildContent, Text("wide"))).Find("div:contains('wide')").ClassName);
        Assert.Equal("d-flex d-sm-none expand", Render<OnlyOnMobile>(p => p.Add(e => e.ChildContent, Text("narrow"))).Find("div:contains('narrow')").ClassName);

        var row = Render<HorizontalScrollFragment>(p => p.Add(e => e.ChildContent, Text("cards")).Add(e => e.Class, "my-2"));
        // The second render passes only Class; ChildContent keeps its earlier value, as the text
        // check shows.
        row.Render(p => p.Add(e => e.Class, "my-2"));
        var scroller = row.Find(".scroller.my-2");
        Assert.Equal("cards", scroller.TextContent);
        // The handler is attached with the scroller element's id as its first argument.
        Assert.Equal(scroller.Id, JSInterop.VerifyInvoke("attachFocusHandler", 1).Single().Arguments[0]);
    }
}
