/*
 * Shows a short redirect notice with a manual link and, when enabled, a meta refresh tag that
 * moves the browser to the portal after three seconds. OnInitialized runs before the first render,
 * so both the link and the refresh tag use the portal address plus the current relative path.
 */
#pragma warning disable 1591

namespace QuaroZo.Client.Components
{
    public class RedirectToAppComponent : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        private string redirectUrl = "https://portal.example/";
        /// <summary>
        /// Nothing in this class changes this flag, so the refresh tag is emitted on every render.
        /// </summary>
        private bool forceRedirect = true;

        #pragma warning disable 1998
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<p>You are being redirected, do not resist...</p>\r\n<b></b>\r\n");
            builder.OpenElement(1, "a");
            builder.AddAttribute(2, "style", "color:grey");
            builder.AddAttribute(3, "href", redirectUrl);
            builder.AddContent(4, "Redirect manually");
            builder.CloseElement();
            if (forceRedirect)
            {
                builder.OpenElement(5, "meta");
                builder.AddAttribute(6, "http-equiv", "refresh");
                // The meta refresh waits 3 seconds before navigating, which leaves the manual link
                // usable in the meantime.
                builder.AddAttribute(7, "content", "3; url=" + redirectUrl);
                builder.CloseElement();
            }
        }
        #pragma warning restore 1998

        protected override void OnInitialized()
        {
            redirectUrl = $"https://portal.example/{Navigation.ToBaseRelativePath(Navigation.Uri)}";
        }

        [global::Microsoft.AspNetCore.Components.InjectAttribute] private global::Microsoft.AspNetCore.Components.NavigationManager Navigation { get; set; }
    }
}
#pragma warning restore 1591
