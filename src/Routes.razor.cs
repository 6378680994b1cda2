/*
 * Sets up client routing. Routable components are discovered in the assembly containing Program. A
 * matched route is rendered through AuthorizeRouteView with _RootLayout as the default layout. An
 * unauthorised user is sent to /login immediately, and a pending authorisation check shows a wait
 * message. An unknown path renders RedirectToAppComponent inside ClientRender_FormLayout, which
 * forwards the browser to the portal with the same relative path.
 */
namespace QuaroZo.Client
{
    #pragma warning disable 1591

    public class Routes : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Routing.Router>(0);
            // The router scans only this assembly for page components, so pages in other
            // assemblies are unreachable unless listed elsewhere.
            __builder.AddComponentParameter(1, "AppAssembly", typeof(global::Program).Assembly);
            __builder.AddAttribute(2, "Found", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.RouteData>)((global::Microsoft.AspNetCore.Components.RouteData routeData) => (__builder2) => {
                __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.Authorization.AuthorizeRouteView>(3);
                __builder2.AddComponentParameter(4, "RouteData", routeData);
                // This layout is used only for pages that do not declare their own layout.
                __builder2.AddComponentParameter(5, "DefaultLayout", typeof(Layouts._RootLayout));
                // The refresh delay of 0 makes the redirect immediate. The authentication state
                // passed in as context is not used.
                __builder2.AddAttribute(6, "NotAuthorized", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder3) => {
                    __builder3.AddMarkupContent(7, "<meta http-equiv=\"refresh\" content=\"0; url=/login\">");
                }
                ));
                // This is shown while the authentication state is still being resolved, before
                // either the page or the NotAuthorized content appears.
                __builder2.AddAttribute(8, "Authorizing", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddMarkupContent(9, "<p>Please wait...</p>");
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.AddAttribute(10, "NotFound", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // The sequence numbers passed to the builder are fixed constants that render
                // diffing relies on, so they must not be computed or reordered.
                __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.LayoutView>(11);
                __builder2.AddComponentParameter(12, "Layout", typeof(Layouts.ClientRender_FormLayout));
                __builder2.AddAttribute(13, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::QuaroZo.Client.Components.RedirectToAppComponent>(14);
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
