/*
 * Renders the application shell: a MudBlazor layout with a top app bar, a main area holding the
 * routed page, and a temporary navigation drawer on the end side. The drawer's visibility lives in
 * one field, drawerOpen, which the app bar button, the drawer itself and the drawer's hide button
 * all write through event callbacks; each callback re-renders this component, which passes the new
 * value back to the drawer. Sign-in state comes from a static flag and is read both when
 * parameters are set and while rendering. When signed in, OnParametersSetAsync asks the injected
 * account state for the current user and turns it into a profile link, which the drawer shows as
 * an extra entry.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using QuaroZo.Client.Fragments;

namespace QuaroZo.Client.Layouts
{
    /// <summary>
    /// The output of this layout becomes the Body of _RootLayout, so anything that layout renders
    /// wraps everything built here.
    /// </summary>
    [Layout(typeof(_RootLayout))]
    public class MainLayout : LayoutComponentBase
    {
        /// <summary>
        /// Starts false, so the drawer is closed on first render. The app bar button sets it to
        /// true, the hide button sets it to false, and OpenChanged stores whatever value the drawer
        /// reports, so all three paths must keep going through EventCallbacks bound to this
        /// component to trigger a re-render.
        /// </summary>
        bool drawerOpen;

        /// <summary>
        /// Does no work here; injected properties are assigned after construction, so
        /// AccountAppState cannot be used yet at this point.
        /// </summary>
        public MainLayout()
        {

        }

        /// <summary>
        /// The framework fills this before any lifecycle method runs; the required modifier only
        /// constrains C# object creation and does not change how injection supplies the value.
        /// </summary>
        [Inject]
        public required AppStates.IAccountAppState AccountAppState { get; set; }

        /// <summary>
        /// Reads a static, app-wide flag each time it is evaluated rather than caching it per
        /// instance. Nothing here subscribes to changes in that flag, so a sign-in or sign-out only
        /// shows up in the drawer when this layout next sets parameters or re-renders.
        /// </summary>
        static bool IsSignedIn => AppStates.AppState.IsAuthenticated;

        /// <summary>
        /// Relative link used as a fallback until the lookup finishes. It is only rendered when
        /// IsSignedIn is true, and it is not reset on sign-out, so it keeps the last resolved value
        /// while hidden.
        /// </summary>
        private string MyProfileLink = "user";

        /// <summary>
        /// Runs on first load and again whenever the parent supplies new parameters, for example
        /// when navigation changes Body, so the user lookup repeats on each of those. Blazor
        /// renders once when the await yields and again after it completes, so a signed-in user can
        /// briefly see the fallback "user" link. An exception from the lookup propagates into the
        /// component lifecycle instead of being caught here.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (IsSignedIn)
            {
                MyProfileLink = await GetMyProfileLink();
            }
        }

        /// <summary>
        /// Builds the profile route from the signed-in user: the user's Ref is wrapped as an AnyRef
        /// of User and passed to StableTextIdentifier, and the resulting text becomes the last path
        /// segment. For example, an identifier of "abc" yields "user/abc". It assumes Self returns
        /// a user whenever IsSignedIn is true, since user.Ref is read without a check.
        /// </summary>
        async Task<string> GetMyProfileLink()
        {
            var user = await AccountAppState.Self();
            var identifier = Kallax.Shared.Model.StableTextRef.StableTextIdentifier(Kallax.Shared.Model.AnyRef<Kallax.Shared.Model.User>.Create(user.Ref));

            return $"user/{identifier}";
        }

        /// <summary>
        /// Builds the whole tree by hand with the render tree builder. The integer passed to each
        /// call is a sequence number that the diffing step uses to match frames between renders, so
        /// each number must stay fixed to its position in the code and must not be reused. Every
        /// OpenComponent or OpenElement must be closed in the same nested order, or the tree will
        /// be malformed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudLayout>(0);
            // Makes the layout at least as tall as the viewport, so short pages still fill the
            // screen.
            builder.AddComponentParameter(1, "Style", "min-height: 100vh");
            // Each ChildContent lambda runs only when the parent component renders its content.
            // The lambdas capture this, so they read drawerOpen, Body and MyProfileLink as they
            // are at that time, not when the lambda is created.
            builder.AddAttribute(2, "ChildContent", new RenderFragment(layout =>
            {
                layout.OpenComponent<MudAppBar>(3);
                layout.AddComponentParameter(4, "Color", Color.Default);
                // With Fixed set to false, the app bar scrolls with the page instead of staying
                // pinned.
                layout.AddComponentParameter(5, "Fixed", false);
                layout.AddAttribute(6, "ChildContent", new RenderFragment(appBar =>
                {
                    // This 96px block matches the 96px container on the other side, so the two
                    // MudSpacer components split the remaining width evenly and the brand link
                    // stays centred. If one width changes, the other must change with it to keep
                    // the brand centred.
                    appBar.AddMarkupContent(7, "<div style=\"width:96px\" b-k74p1mz9qq></div>\r\n        ");
                    appBar.OpenComponent<MudSpacer>(8);
                    appBar.CloseComponent();
                    appBar.AddMarkupContent(9, "\r\n        ");
                    // The brand name links to the relative "home" route and inherits the app bar's
                    // text colour, with the underline removed.
                    appBar.OpenElement(10, "a");
                    appBar.AddAttribute(11, "href", "home");
                    appBar.AddAttribute(12, "style", "color: inherit; text-decoration: inherit; text-align: center;");
                    appBar.AddAttribute(13, "b-k74p1mz9qq");
                    appBar.OpenComponent<BrandNameFragment>(14);
                    appBar.CloseComponent();
                    appBar.CloseElement();
                    appBar.AddMarkupContent(15, "\r\n        ");
                    appBar.OpenComponent<MudSpacer>(16);
                    appBar.CloseComponent();
                    appBar.AddMarkupContent(17, "\r\n        ");
                    appBar.OpenElement(18, "div");
                    appBar.AddAttribute(19, "style", "width:96px;");
                    appBar.AddAttribute(20, "class", "d-flex justify-end");
                    appBar.AddAttribute(21, "b-k74p1mz9qq");
                    // Opens the drawer. Because the callback is created with this as its receiver,
                    // setting drawerOpen to true triggers a re-render, and that render passes Open
                    // as true to the drawer.
                    appBar.OpenComponent<MudIconButton>(22);
                    appBar.AddComponentParameter(23, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 18h18v-2H3v2zm0-5h18v-2H3v2zm0-7v2h18V6H3z\"/>");
                    appBar.AddComponentParameter(24, "Style", "color:white;");
                    appBar.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => drawerOpen = true));
                    appBar.CloseComponent();
                    appBar.CloseElement();
                }));
                layout.CloseComponent();
                layout.AddMarkupContent(26, "\r\n    ");

                layout.OpenComponent<MudMainContent>(27);
                // Body is the content routed to this layout, placed inside the main content area
                // between the app bar and the drawer.
                layout.AddAttribute(28, "ChildContent", new RenderFragment(main => main.AddContent(29, Body)));
                layout.CloseComponent();
                layout.AddMarkupContent(30, "\r\n    ");

                layout.OpenComponent<MudDrawer>(31);
                // Anchor.End together with DrawerVariant.Temporary makes the drawer slide in from
                // the end side and sit on top of the content instead of taking up layout space.
                layout.AddComponentParameter(32, "Anchor", Anchor.End);
                layout.AddComponentParameter(33, "Elevation", 1);
                layout.AddComponentParameter(34, "Variant", DrawerVariant.Temporary);
                // Open and OpenChanged form a two-way binding. Open pushes the field's value to
                // the drawer, and OpenChanged writes back any change the drawer makes to itself.
                // Without the write-back, the field would stay true after the drawer closes
                // itself, and the layout would no longer agree with what is shown.
                layout.AddComponentParameter(35, "Open", drawerOpen);
                layout.AddComponentParameter(36, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => drawerOpen = value));
                layout.AddAttribute(37, "ChildContent", new RenderFragment(drawer =>
                {
                    drawer.OpenComponent<MudDrawerHeader>(38);
                    drawer.AddAttribute(39, "ChildContent", new RenderFragment(header =>
                    {
                        // Unlike the app bar instance, the header hides the logo and shows the
                        // slogan. Both flags are set explicitly here, while the app bar uses the
                        // fragment's defaults.
                        header.OpenComponent<BrandNameFragment>(40);
                        header.AddComponentParameter(41, "ShowLogo", false);
                        header.AddComponentParameter(42, "ShowSlogan", true);
                        header.CloseComponent();
                    }));
                    drawer.CloseComponent();
                    drawer.AddMarkupContent(43, "\r\n        ");

                    drawer.OpenComponent<MudNavMenu>(44);
                    // Color.Inherit makes the menu use the drawer's text colour rather than a
                    // theme colour.
                    drawer.AddComponentParameter(45, "Color", Color.Inherit);
                    drawer.AddAttribute(46, "ChildContent", new RenderFragment(nav =>
                    {
                        nav.OpenComponent<MudDivider>(47);
                        nav.CloseComponent();
                        nav.AddMarkupContent(48, "\r\n            ");

                        nav.OpenComponent<MudNavLink>(49);
                        // NavLinkMatch.All highlights a link only when the whole current URL
                        // matches its Href. For example, on "collection/sync" only the sync entry
                        // is active; with prefix matching, "collection" would be highlighted too.
                        nav.AddComponentParameter(50, "Match", NavLinkMatch.All);
                        nav.AddComponentParameter(51, "IconColor", Color.Inherit);
                        nav.AddComponentParameter(52, "Href", "search");
                        nav.AddComponentParameter(53, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
                        nav.AddAttribute(54, "ChildContent", new RenderFragment(link => link.AddMarkupContent(55, "\r\n                Search\r\n            ")));
                        nav.CloseComponent();
                        nav.AddMarkupContent(56, "\r\n            ");

                        nav.OpenComponent<MudNavLink>(57);
                        nav.AddComponentParameter(58, "Match", NavLinkMatch.All);
                        nav.AddComponentParameter(59, "IconColor", Color.Inherit);
                        nav.AddComponentParameter(60, "Href", "collection");
                        nav.AddComponentParameter(61, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 6h-8l-2-2H4c-1.1 0-1.99.9-1.99 2L2 18c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V8c0-1.1-.9-2-2-2zm0 12H4V6h5.17l2 2H20v10zm-5-5c1.1 0 2-.9 2-2s-.9-2-2-2-2 .9-2 2 .9 2 2 2zm-4 4h8v-1c0-1.33-2.67-2-4-2s-4 .67-4 2v1z\"/>");
                        nav.AddAttribute(62, "ChildContent", new RenderFragment(link => link.AddMarkupContent(63, "\r\n                Collection\r\n            ")));
                        nav.CloseComponent();
                        nav.AddMarkupContent(64, "\r\n            ");

                        nav.OpenComponent<MudNavLink>(65);
                        nav.AddComponentParameter(66, "Match", NavLinkMatch.All);
                        nav.AddComponentParameter(67, "IconColor", Color.Inherit);
                        nav.AddComponentParameter(68, "Href", "collection/sync");
                        nav.AddComponentParameter(69, "Icon", "<path d=\"m19.7 4.44-2.38.64L19.65 0 4.53 5.56l.83 6.67-1.4 1.34L8.12 24l8.85-3.26 3.07-7.22-1.32-1.27z\" fill=\"none\" stroke=\"black\" stroke-width=\"1\"/>");
                        nav.AddAttribute(70, "ChildContent", new RenderFragment(link => link.AddMarkupContent(71, "\r\n                BGG Sync\r\n            ")));
                        nav.CloseComponent();

                        // The profile entry is added only while signed in, using sequence numbers
                        // of its own. When the condition flips, the diff can then insert or remove
                        // just this entry without disturbing the links around it. Its Href is
                        // whatever MyProfileLink holds at render time.
                        if (IsSignedIn)
                        {
                            nav.OpenComponent<MudNavLink>(72);
                            nav.AddComponentParameter(73, "Match", NavLinkMatch.All);
                            nav.AddComponentParameter(74, "IconColor", Color.Inherit);
                            nav.AddComponentParameter(75, "Href", MyProfileLink);
                            nav.AddComponentParameter(76, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 12c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 1.79-4 4 1.79 4 4 4zm0 2c-2.67 0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4z\"/>");
                            nav.AddAttribute(77, "ChildContent", new RenderFragment(link => link.AddMarkupContent(78, "\r\n                    My Profile\r\n                ")));
                            nav.CloseComponent();
                        }

                        nav.OpenComponent<MudNavLink>(79);
                        nav.AddComponentParameter(80, "Match", NavLinkMatch.All);
                        nav.AddComponentParameter(81, "IconColor", Color.Inherit);
                        nav.AddComponentParameter(82, "Href", "friends");
                        nav.AddComponentParameter(83, "Icon", "<rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M12,12.75c1.63,0,3.07,0.39,4.24,0.9c1.08,0.48,1.76,1.56,1.76,2.73L18,18H6l0-1.61c0-1.18,0.68-2.26,1.76-2.73 C8.93,13.14,10.37,12.75,12,12.75z M4,13c1.1,0,2-0.9,2-2c0-1.1-0.9-2-2-2s-2,0.9-2,2C2,12.1,2.9,13,4,13z M5.13,14.1 C4.76,14.04,4.39,14,4,14c-0.99,0-1.93,0.21-2.78,0.58C0.48,14.9,0,15.62,0,16.43V18l4.5,0v-1.61C4.5,15.56,4.73,14.78,5.13,14.1z M20,13c1.1,0,2-0.9,2-2c0-1.1-0.9-2-2-2s-2,0.9-2,2C18,12.1,18.9,13,20,13z M24,16.43c0-0.81-0.48-1.53-1.22-1.85 C21.93,14.21,20.99,14,20,14c-0.39,0-0.76,0.04-1.13,0.1c0.4,0.68,0.63,1.46,0.63,2.29V18l4.5,0V16.43z M12,6c1.66,0,3,1.34,3,3 c0,1.66-1.34,3-3,3s-3-1.34-3-3C9,7.34,10.34,6,12,6z\"/></g>");
                        nav.AddAttribute(84, "ChildContent", new RenderFragment(link => link.AddMarkupContent(85, "\r\n                Friends\r\n            ")));
                        nav.CloseComponent();
                        nav.AddMarkupContent(86, "\r\n            ");

                        nav.OpenComponent<MudNavLink>(87);
                        nav.AddComponentParameter(88, "Match", NavLinkMatch.All);
                        nav.AddComponentParameter(89, "IconColor", Color.Inherit);
                        // Unlike the other entries in the main list, this one uses an absolute
                        // external address. It sets no Target, so it opens in the current tab,
                        // while the grouped external links below open in new ones.
                        nav.AddComponentParameter(90, "Href", "https://app.gameshelf.example/event");
                        nav.AddComponentParameter(91, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18h-2v-2h2V18z\"/></g>");
                        nav.AddAttribute(92, "ChildContent", new RenderFragment(link => link.AddMarkupContent(93, "\r\n                Events (legacy)\r\n            ")));
                        nav.CloseComponent();
                        nav.AddMarkupContent(94, "\r\n            ");

                        nav.OpenComponent<MudNavLink>(95);
                        nav.AddComponentParameter(96, "Match", NavLinkMatch.All);
                        nav.AddComponentParameter(97, "IconColor", Color.Inherit);
                        nav.AddComponentParameter(98, "Href", "settings");
                        nav.AddComponentParameter(99, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19.43 12.98c.04-.32.07-.64.07-.98 0-.34-.03-.66-.07-.98l2.11-1.65c.19-.15.24-.42.12-.64l-2-3.46c-.09-.16-.26-.25-.44-.25-.06 0-.12.01-.17.03l-2.49 1c-.52-.4-1.08-.73-1.69-.98l-.38-2.65C14.46 2.18 14.25 2 14 2h-4c-.25 0-.46.18-.49.42l-.38 2.65c-.61.25-1.17.59-1.69.98l-2.49-1c-.06-.02-.12-.03-.18-.03-.17 0-.34.09-.43.25l-2 3.46c-.13.22-.07.49.12.64l2.11 1.65c-.04.32-.07.65-.07.98 0 .33.03.66.07.98l-2.11 1.65c-.19.15-.24.42-.12.64l2 3.46c.09.16.26.25.44.25.06 0 .12-.01.17-.03l2.49-1c.52.4 1.08.73 1.69.98l.38 2.65c.03.24.24.42.49.42h4c.25 0 .46-.18.49-.42l.38-2.65c.61-.25 1.17-.59 1.69-.98l2.49 1c.06.02.12.03.18.03.17 0 .34-.09.43-.25l2-3.46c.12-.22.07-.49-.12-.64l-2.11-1.65zm-1.98-1.71c.04.31.05.52.05.73 0 .21-.02.43-.05.73l-.14 1.13.89.7 1.08.84-.7 1.21-1.27-.51-1.04-.42-.9.68c-.43.32-.84.56-1.25.73l-1.06.43-.16 1.13-.2 1.35h-1.4l-.19-1.35-.16-1.13-1.06-.43c-.43-.18-.83-.41-1.23-.71l-.91-.7-1.06.43-1.27.51-.7-1.21 1.08-.84.89-.7-.14-1.13c-.03-.31-.05-.54-.05-.74s.02-.43.05-.73l.14-1.13-.89-.7-1.08-.84.7-1.21 1.27.51 1.04.42.9-.68c.43-.32.84-.56 1.25-.73l1.06-.43.16-1.13.2-1.35h1.39l.19 1.35.16 1.13 1.06.43c.43.18.83.41 1.23.71l.91.7 1.06-.43 1.27-.51.7 1.21-1.07.85-.89.7.14 1.13zM12 8c-2.21 0-4 1.79-4 4s1.79 4 4 4 4-1.79 4-4-1.79-4-4-4zm0 6c-1.1 0-2-.9-2-2s.9-2 2-2 2 .9 2 2-.9 2-2 2z\"/>");
                        nav.AddAttribute(100, "ChildContent", new RenderFragment(link => link.AddMarkupContent(101, "\r\n                Settings\r\n            ")));
                        nav.CloseComponent();
                        nav.AddMarkupContent(102, "\r\n            ");

                        // A collapsible group of external contact links, each opened in a new tab
                        // through Target "_blank". These links set no Match or icon, unlike the
                        // top-level entries.
                        nav.OpenComponent<MudNavGroup>(103);
                        nav.AddComponentParameter(104, "Title", "Feedback");
                        nav.AddComponentParameter(105, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 2H4c-1.1 0-1.99.9-1.99 2L2 22l4-4h14c1.1 0 2-.9 2-2V4c0-1.1-.9-2-2-2zm-7 12h-2v-2h2v2zm0-4h-2V6h2v4z\"/>");
                        nav.AddComponentParameter(106, "IconColor", Color.Info);
                        // Info colour sets this group's icon apart from the other entries, which
                        // use the inherited colour.
                        nav.AddAttribute(107, "ChildContent", new RenderFragment(group =>
                        {
                            group.OpenComponent<MudNavLink>(108);
                            group.AddComponentParameter(109, "Target", "_blank");
                            group.AddComponentParameter(110, "Href", "https://discord.gg/exampleinvite");
                            group.AddAttribute(111, "ChildContent", new RenderFragment(link => link.AddContent(112, "Discord")));
                            group.CloseComponent();
                            group.AddMarkupContent(113, "\r\n                ");

                            group.OpenComponent<MudNavLink>(114);
                            group.AddComponentParameter(115, "Target", "_blank");
                            group.AddComponentParameter(116, "Href", "https://www.reddit.com/user/ExampleUser/");
                            group.AddAttribute(117, "ChildContent", new RenderFragment(link => link.AddContent(118, "Reddit")));
                            group.CloseComponent();
                            group.AddMarkupContent(119, "\r\n                ");

                            group.OpenComponent<MudNavLink>(120);
                            group.AddComponentParameter(121, "Target", "_blank");
                            group.AddComponentParameter(122, "Href", "https://boardgamegeek.com/geekmail/compose?touser=ExampleUser");
                            group.AddAttribute(123, "ChildContent", new RenderFragment(link => link.AddContent(124, "BoardGameGeek")));
                            group.CloseComponent();
                        }));
                        nav.CloseComponent();
                        nav.AddMarkupContent(125, "\r\n            ");

                        nav.OpenComponent<MudNavLink>(126);
                        nav.AddComponentParameter(127, "Match", NavLinkMatch.All);
                        nav.AddComponentParameter(128, "IconColor", Color.Inherit);
                        nav.AddComponentParameter(129, "Href", "about");
                        nav.AddComponentParameter(130, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M11 7h2v2h-2zm0 4h2v6h-2zm1-9C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8z\"/>");
                        nav.AddAttribute(131, "ChildContent", new RenderFragment(link => link.AddMarkupContent(132, "\r\n                About\r\n            ")));
                        nav.CloseComponent();
                        nav.AddMarkupContent(133, "\r\n            ");

                        // A second collapsible group, pointing to pages on the same external host
                        // as the events entry above. Each of its links opens in a new tab.
                        nav.OpenComponent<MudNavGroup>(134);
                        nav.AddComponentParameter(135, "Title", "Legacy App");
                        nav.AddComponentParameter(136, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M13 3c-4.97 0-9 4.03-9 9H1l3.89 3.89.07.14L9 12H6c0-3.87 3.13-7 7-7s7 3.13 7 7-3.13 7-7 7c-1.93 0-3.68-.79-4.94-2.06l-1.42 1.42C8.27 19.99 10.51 21 13 21c4.97 0 9-4.03 9-9s-4.03-9-9-9zm-1 5v5l4.28 2.54.72-1.21-3.5-2.08V8H12z\"/>");
                        nav.AddComponentParameter(137, "IconColor", Color.Inherit);
                        nav.AddAttribute(138, "ChildContent", new RenderFragment(group =>
                        {
                            group.OpenComponent<MudNavLink>(139);
                            group.AddComponentParameter(140, "Target", "_blank");
                            group.AddComponentParameter(141, "Href", "https://app.gameshelf.example/profile");
                            group.AddAttribute(142, "ChildContent", new RenderFragment(link => link.AddContent(143, "Profile")));
                            group.CloseComponent();
                            group.AddMarkupContent(144, "\r\n                ");

                            group.OpenComponent<MudNavLink>(145);
                            group.AddComponentParameter(146, "Target", "_blank");
                            group.AddComponentParameter(147, "Href", "https://app.gameshelf.example/search");
                            group.AddAttribute(148, "ChildContent", new RenderFragment(link => link.AddContent(149, "Search")));
                            group.CloseComponent();
                            group.AddMarkupContent(150, "\r\n                ");

                            group.OpenComponent<MudNavLink>(151);
                            group.AddComponentParameter(152, "Target", "_blank");
                            group.AddComponentParameter(153, "Href", "https://app.gameshelf.example/collection");
                            group.AddAttribute(154, "ChildContent", new RenderFragment(link => link.AddContent(155, "Collection")));
                            group.CloseComponent();
                            group.AddMarkupContent(156, "\r\n                ");

                            group.OpenComponent<MudNavLink>(157);
                            group.AddComponentParameter(158, "Target", "_blank");
                            group.AddComponentParameter(159, "Href", "https://app.gameshelf.example/import");
                            group.AddAttribute(160, "ChildContent", new RenderFragment(link => link.AddContent(161, "Import from BGG")));
                            group.CloseComponent();
                            group.AddMarkupContent(162, "\r\n                ");

                            group.OpenComponent<MudNavLink>(163);
                            group.AddComponentParameter(164, "Target", "_blank");
                            group.AddComponentParameter(165, "Href", "https://app.gameshelf.example/friends");
                            group.AddAttribute(166, "ChildContent", new RenderFragment(link => link.AddContent(167, "Friends")));
                            group.CloseComponent();
                            group.AddMarkupContent(168, "\r\n                ");

                            group.OpenComponent<MudNavLink>(169);
                            group.AddComponentParameter(170, "Target", "_blank");
                            group.AddComponentParameter(171, "Href", "https://app.gameshelf.example/event");
                            group.AddAttribute(172, "ChildContent", new RenderFragment(link => link.AddContent(173, "Events")));
                            group.CloseComponent();
                            group.AddMarkupContent(174, "\r\n                ");

                            group.OpenComponent<MudNavLink>(175);
                            group.AddComponentParameter(176, "Target", "_blank");
                            group.AddComponentParameter(177, "Href", "https://app.gameshelf.example/account");
                            group.AddAttribute(178, "ChildContent", new RenderFragment(link => link.AddContent(179, "Settings")));
                            group.CloseComponent();
                        }));
                        nav.CloseComponent();
                    }));
                    drawer.CloseComponent();
                    drawer.AddMarkupContent(180, "\r\n        ");

                    // Sits between the navigation menu and the hide button, so the button is
                    // rendered after a flexible gap rather than directly under the last menu
                    // entry.
                    drawer.OpenComponent<MudSpacer>(181);
                    drawer.CloseComponent();
                    drawer.AddMarkupContent(182, "\r\n        ");

                    // Closes the drawer from inside it. It sets drawerOpen to false through a
                    // component-bound callback, so the following render sends Open as false to the
                    // drawer. FullWidth stretches the button across the drawer.
                    drawer.OpenComponent<MudButton>(183);
                    drawer.AddComponentParameter(184, "FullWidth", true);
                    drawer.AddComponentParameter(185, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => drawerOpen = false));
                    drawer.AddComponentParameter(186, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M8.59 16.59L13.17 12 8.59 7.41 10 6l6 6-6 6-1.41-1.41z\"/>");
                    drawer.AddAttribute(187, "ChildContent", new RenderFragment(button => button.AddMarkupContent(188, "\r\n            Hide Menu\r\n        ")));
                    drawer.CloseComponent();
                }));
                layout.CloseComponent();
            }));
            // Closes the root MudLayout opened at the top; it is the last close in the nested open
            // and close sequence.
            builder.CloseComponent();
        }
    }
}
