/*
 * Builds the about page's markup by hand with a RenderTreeBuilder. The page holds a title, head
 * metadata, a parallax header, an intro text, a grid of feature cards, a registration block for
 * visitors who are not signed in, and a grid of donation cards. BuildRenderTree drives the whole
 * tree and hands the repeated card layouts to AddFeature, AddDonation and AddTextField, each of
 * which uses a base sequence number and the next three after it. The registration block reads and
 * writes RegistrationText, Username and BoardGameGeekUsername through event callbacks, so each
 * hover or edit re-renders the component with the new values. Text and Markup wrap strings as
 * fragments: the first encodes its content, the second inserts it as raw HTML.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using QuaroZo.Client.Fragments;
using QuaroZo.Client.Layouts;

namespace QuaroZo.Client.Pages
{
    public partial class AboutPage : ComponentBase
    {
        /// <summary>
        /// Only BuildHead reads these constants. PageUrl and PageDescription each feed two tags,
        /// the standard one and the Open Graph one, so one edit changes both.
        /// </summary>
        private const string PageUrl = "https://boardshelf.example/about";
        private const string LogoUrl = "https://boardshelf.example/image/logo/main.png";
        private const string PageDescription = "KallaX is a non-commercial board game platform to organize collections, connect with friends, and plan game nights. Built by enthusiasts, for enthusiasts.";
        private const string Keywords = "Board Games, Board Game Search, Filter Board Games, Board Game Database, Find Board Games, Best Board Games, Board Game Recommendations, Board Game Genres, Popular Board Games, Tabletop Games, Tabletop Gaming";

        /// <summary>
        /// Each sequence number is a literal that must stay tied to the same frame on every render,
        /// because the diff matches old and new frames by it. Numbering restarts at 0 inside each
        /// nested RenderFragment, since each fragment is built on its own.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", Text("About | IXVOVEL for Board Games"));
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\r\n\r\n");

            builder.OpenComponent<HeadContent>(3);
            // BuildHead is static and writes a single markup block, so the head tags depend on no
            // component state and are the same on every render.
            builder.AddAttribute(4, "ChildContent", new RenderFragment(BuildHead));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\r\n\r\n");

            builder.OpenComponent<HeaderParallaxFragment>(6);
            builder.AddComponentParameter(7, "Header", "About Kallax");
            builder.CloseComponent();
            builder.AddMarkupContent(8, "\r\n\r\n");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "mud-container mud-container-maxwidth-md pa-2 mt-2");

            builder.OpenComponent<MudText>(11);
            // Markup is used rather than Text so that the br and b tags render as HTML instead of
            // showing as literal text.
            builder.AddAttribute(12, "ChildContent", Markup(
                "\r\n        KallaX started as a digital playground for us to experiment with technologies and design patterns we didn’t have a chance to explore in our day jobs.\r\n" +
                "        Over time, it has evolved into a small community of board game enthusiasts from across the globe.\r\n" +
                "        <br> <br>\r\n" +
                "        Our goal is to make this site a board game enthusiast's best friend. We are always looking to improve the site and highly appreciate feedback and suggestions.\r\n        " +
                "<b>Thanks</b> to everyone who is part of this little community and helps us improve ❤\uFE0F\r\n    "));
            builder.CloseComponent();
            builder.AddMarkupContent(13, "\r\n\r\n    <br>\r\n    ");
            builder.OpenComponent<MudDivider>(14);
            builder.CloseComponent();
            builder.AddMarkupContent(15, "\r\n\r\n    ");

            builder.OpenComponent<MudGrid>(16);
            // Each AddFeature call uses its base through base+3, so the bases step by 10 and the
            // whitespace frames take base+5. This keeps every number unique and increasing: 0–3,
            // 5, 10–13, 15, 20–23, 25, 30–33.
            builder.AddAttribute(17, "ChildContent", new RenderFragment(grid =>
            {
                AddFeature(grid, 0, "Organize your Board Games",
                    "\r\n                Is your second shelf starting to fill up? This is the place for you.\r\n" +
                    "                You can organize your board games into folders and enhance your collection with extra information that matters to you.\r\n            ");
                grid.AddMarkupContent(5, "\r\n        ");
                AddFeature(grid, 10, "Search with Friends!",
                    "\r\n                Add friends and foes on Kallax to be able to search in their collections. You can perform complex search queries across multiple collections at the same time.\r\n            ");
                grid.AddMarkupContent(15, "\r\n        ");
                AddFeature(grid, 20, "Public Profiles",
                    "\r\n                Are you the unofficial collection for your entire group of friends? Share a link to your board game library and let the mugglers have a peek without the need for an account.\r\n            ");
                grid.AddMarkupContent(25, "\r\n        ");
                AddFeature(grid, 30, "Boardgame Night Planner",
                    "\r\n                Setup an event for your next game night and organize who brings what.\r\n" +
                    "                Participants can suggest games and vote for what to play so you are ready to roll the moment they enter the door.\r\n            ");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(18, "\r\n    <br>\r\n    ");
            builder.OpenComponent<MudDivider>(19);
            builder.CloseComponent();
            builder.AddMarkupContent(20, "\r\n    \r\n    ");

            builder.OpenComponent<AuthorizeView>(21);
            // The lambda ignores the authentication state and always returns the BuildRegistration
            // fragment. No Authorized content is given, so signed-in users see nothing in this
            // spot.
            builder.AddAttribute(22, "NotAuthorized", new RenderFragment<AuthenticationState>(context => new RenderFragment(BuildRegistration)));
            builder.CloseComponent();
            builder.AddMarkupContent(23, "\r\n\r\n    ");

            builder.OpenComponent<IxvovelSectionHeader>(24);
            builder.AddAttribute(25, "ChildContent", Text("Non-commercial"));
            builder.CloseComponent();
            builder.AddMarkupContent(26, "\r\n    ");
            builder.OpenComponent<MudText>(27);
            builder.AddAttribute(28, "ChildContent", Markup(
                "\r\n        No ads, no payments, no affiliate links.\r\n" +
                "        Kallax is a non-commercial project developed and maintained by a small but dedicated group of friends.\r\n" +
                "        We share the hosting cost between us and the users that feel like chipping in.\r\n    "));
            builder.CloseComponent();
            builder.AddMarkupContent(29, "\r\n    <br>\r\n    ");

            builder.OpenComponent<MudGrid>(30);
            builder.AddAttribute(31, "ChildContent", new RenderFragment(grid =>
            {
                // Uses the same 0, 5, 10, 15, 20 spacing as the feature grid. AddDonation passes
                // the header through Markup, so the line breaks around the third header go in as
                // raw whitespace rather than being trimmed.
                AddDonation(grid, 0, "1$ | Fair 🤟",
                    "\r\n                Covers (more than) your fair share of hosting cost. Highly appreciated!\r\n            ",
                    "https://ko-fi.com/summary/KOFI-TIER-1-ID", "Donate $1/month");
                grid.AddMarkupContent(5, "\r\n        ");
                AddDonation(grid, 10, "5$ | Group 👪",
                    "\r\n                Helps us cover the hosting cost for you and your entire board game group.\r\n            ",
                    "https://ko-fi.com/summary/KOFI-TIER-2-ID", "Donate $5/month");
                grid.AddMarkupContent(15, "\r\n        ");
                AddDonation(grid, 20, "\r\n                25$ | Café ☕\r\n            ",
                    "\r\n                Covers the cost of a whole board game café browsing fanatically KallaX.\r\n            ",
                    "https://ko-fi.com/summary/KOFI-TIER-3-ID", "Donate $25/month");
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Static because it reads only constants. The constants are interpolated straight into the
        /// attribute values, so they must not contain double quotes.
        /// </summary>
        private static void BuildHead(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0,
                $"<link rel=\"canonical\" href=\"{PageUrl}\">\r\n    " +
                $"<meta name=\"keywords\" content=\"{Keywords}\">\r\n    " +
                $"<meta name=\"description\" content=\"{PageDescription}\">\r\n\r\n    " +
                "<meta property=\"og:title\" content=\"About boardshelf.example - your virtual board game shelf\">\r\n    " +
                $"<meta property=\"og:description\" content=\"{PageDescription}\">\r\n    " +
                $"<meta property=\"og:image\" content=\"{LogoUrl}\">\r\n    " +
                $"<meta property=\"og:url\" content=\"{PageUrl}\">");
        }

        /// <summary>
        /// Rendered through the AuthorizeView's NotAuthorized fragment. The hover callbacks swap
        /// RegistrationText between its two strings. Because EventCallback.Factory.Create gets this
        /// as its receiver, the component re-renders after each handler, and the section header
        /// below picks up the new text.
        /// </summary>
        private void BuildRegistration(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, OnHover));
            builder.AddAttribute(2, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, OnHoverLeave));
            builder.AddAttribute(3, "class", "my-4");

            builder.OpenComponent<IxvovelSectionHeader>(4);
            builder.AddAttribute(5, "ChildContent", Text(RegistrationText));
            builder.CloseComponent();
            builder.AddMarkupContent(6, "\r\n                ");

            builder.OpenComponent<MudText>(7);
            builder.AddAttribute(8, "ChildContent", Markup("\r\n                    Sounds like the place for you? Let's get you started.\r\n                "));
            builder.CloseComponent();
            builder.AddMarkupContent(9, "\r\n                ");

            builder.OpenComponent<MudGrid>(10);
            builder.AddAttribute(11, "ChildContent", new RenderFragment(grid =>
            {
                // Each field gets the current value and a setter. After the setter runs, the
                // component re-renders, so the next render passes the updated value back in. Bases
                // 0 and 10 with whitespace at 5 follow the feature grid's spacing.
                AddTextField(grid, 0, "Username", Username, value => Username = value);
                grid.AddMarkupContent(5, "\r\n                    ");
                AddTextField(grid, 10, "BoardGameGeek username (optional)", BoardGameGeekUsername, value => BoardGameGeekUsername = value);
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(12, "\r\n                ");

            builder.OpenComponent<MudButton>(13);
            // OnRegister builds its URI from Username and BoardGameGeekUsername, so the button
            // acts on whatever the text fields last wrote back.
            builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRegister));
            builder.AddComponentParameter(15, "Variant", Variant.Filled);
            builder.AddComponentParameter(16, "Color", Color.Primary);
            builder.AddComponentParameter(17, "FullWidth", true);
            builder.AddAttribute(18, "ChildContent", Markup("\r\n                    Join the Community\r\n                "));
            builder.CloseComponent();

            builder.CloseElement();
            // These frames are still inside the NotAuthorized fragment, so this divider is hidden
            // from signed-in users along with the form.
            builder.AddMarkupContent(19, "\r\n            <br>\r\n            ");
            builder.OpenComponent<MudDivider>(20);
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one card that spans all 12 columns on extra-small screens and 6 from md up, with a
        /// header over a body. It uses sequence through sequence+3 on the caller's builder. The
        /// header is encoded through Text while the body goes through Markup, so only the body may
        /// carry HTML.
        /// </summary>
        private static void AddFeature(RenderTreeBuilder builder, int sequence, string header, string text)
        {
            builder.OpenComponent<MudItem>(sequence);
            builder.AddComponentParameter(sequence + 1, "xs", 12);
            builder.AddComponentParameter(sequence + 2, "md", 6);
            builder.AddAttribute(sequence + 3, "ChildContent", new RenderFragment(item =>
            {
                item.OpenComponent<IxvovelSectionHeader>(0);
                item.AddAttribute(1, "ChildContent", Text(header));
                item.CloseComponent();
                item.AddMarkupContent(2, "\r\n            ");
                item.OpenComponent<MudText>(3);
                item.AddAttribute(4, "ChildContent", Markup(text));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Works like AddFeature but places three cards per row from md up, since each takes 4 of
        /// 12 columns, and adds a small full-width text button. Here the header goes through
        /// Markup, so it may contain HTML. The button gets Href instead of an OnClick handler, so
        /// clicking it navigates to that address.
        /// </summary>
        private static void AddDonation(RenderTreeBuilder builder, int sequence, string header, string text, string href, string buttonText)
        {
            builder.OpenComponent<MudItem>(sequence);
            builder.AddComponentParameter(sequence + 1, "xs", 12);
            builder.AddComponentParameter(sequence + 2, "md", 4);
            builder.AddAttribute(sequence + 3, "ChildContent", new RenderFragment(item =>
            {
                item.OpenComponent<IxvovelSectionHeader>(0);
                item.AddAttribute(1, "ChildContent", Markup(header));
                item.CloseComponent();
                item.AddMarkupContent(2, "\r\n            ");
                item.OpenComponent<MudText>(3);
                item.AddAttribute(4, "ChildContent", Markup(text));
                item.CloseComponent();
                item.AddMarkupContent(5, "\r\n            <br>\r\n            ");
                item.OpenComponent<MudButton>(6);
                item.AddComponentParameter(7, "Href", href);
                item.AddComponentParameter(8, "Variant", Variant.Text);
                item.AddComponentParameter(9, "Size", Size.Small);
                item.AddComponentParameter(10, "FullWidth", true);
                item.AddComponentParameter(11, "Color", Color.Primary);
                item.AddAttribute(12, "ChildContent", Text(buttonText));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Not static, unlike the other helpers, because the ValueChanged callback needs this as
        /// its receiver so the component re-renders after setValue. The value is captured when the
        /// fragment is built, so the field shows the value from the latest render.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setValue)
        {
            builder.OpenComponent<MudItem>(sequence);
            builder.AddComponentParameter(sequence + 1, "xs", 12);
            builder.AddComponentParameter(sequence + 2, "md", 6);
            builder.AddAttribute(sequence + 3, "ChildContent", new RenderFragment(item =>
            {
                item.OpenComponent<MudTextField<string>>(0);
                item.AddComponentParameter(1, "Label", label);
                item.AddComponentParameter(2, "Variant", Variant.Outlined);
                item.AddComponentParameter(3, "Value", value);
                item.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// AddContent encodes the string as text, so any tags in it appear literally. Sequence 0 is
        /// enough because each fragment has its own numbering.
        /// </summary>
        private static RenderFragment Text(string text) => builder => builder.AddContent(0, text);

        /// <summary>
        /// AddMarkupContent inserts the string as raw HTML without encoding, so callers must pass
        /// only markup meant to render.
        /// </summary>
        private static RenderFragment Markup(string markup) => builder => builder.AddMarkupContent(0, markup);
    }
}
