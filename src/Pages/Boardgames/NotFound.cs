/*
 * Renders the 404 page for a board game that could not be found, reachable with or without a slug,
 * and logs a warning naming the slug when rendering on the server. It sets the page title and head
 * tags, then shows a parallax header and an ASCII emoji block carrying the message.
 */
using QuaroZo.Client.Fragments;
using QuaroZo.Client.Fragments.ASCII;
using QuaroZo.Client.Layouts;
using QuaroZo.Client.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;

namespace QuaroZo.Client.Pages.Boardgames
{
    [Layout(typeof(MainLayout))]
    [Route("/not-found/boardgame")]
    [Route("/not-found/boardgame/{Slug}")]
    public class NotFound : ComponentBase
    {
        [Parameter]
        public string Slug { get; set; }

        [Inject]
        public required ILogger<NotFound> Logger { get; set; }

        protected override void OnInitialized()
        {
            // The warning is written only when RenderingUtil.IsServer() returns true, so other
            // rendering contexts of this page log nothing.
            if (RenderingUtil.IsServer())
            {
                // Structured template: the slug is kept as a named log property as well as
                // formatted into the message.
                Logger.LogWarning("Game data not found for {slug}", Slug);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
                title.AddContent(2, "404 Not Found | IXVOVEL for Board Games")));
            builder.CloseComponent();

            builder.OpenComponent<HeadContent>(3);
            // Head markup: a canonical link fixed to the slug-less URL whatever slug was
            // requested, a noindex, follow robots tag, and Open Graph title, image and url tags.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(head =>
                head.AddMarkupContent(5,
                    "<link rel=\"canonical\" href=\"https://boardgames.example/not-found/boardgame/\">\n" +
                    "    <meta name=\"robots\" content=\"noindex, follow\">\n" +
                    "    <meta property=\"og:title\" content=\"404 Not Found - Pelratia\">\n" +
                    "    <meta property=\"og:image\" content=\"https://boardgames.example/image/logo/main.png\">\n" +
                    "    <meta property=\"og:url\" content=\"https://boardgames.example/not-found/boardgame/\">")));
            builder.CloseComponent();

            builder.OpenComponent<HeaderParallaxFragment>(6);
            builder.AddAttribute(7, "Header", "404 Not Found");
            builder.CloseComponent();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "mud-container mud-container-maxwidth-md pa-2");
            builder.OpenComponent<AsciiEmojiBlock>(10);
            builder.AddAttribute(11, "Emoji", "d[o_0]b");
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(block =>
                block.AddMarkupContent(13, "Does not compute. No board game here.")));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
