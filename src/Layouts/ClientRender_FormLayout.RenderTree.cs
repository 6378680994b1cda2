/*
 * Builds the page shell for form pages: a head tag asking search engines not to index or follow, a
 * full-height backdrop with logo and tagline, and, only when RenderingUtil.IsClient() is true, the
 * routed Body. The body is wrapped in a CascadingValue that carries this layout. It is placed
 * either in a full-width mobile panel or in a centered 480px card, chosen by IsMobileLayout. The
 * class strings and element key come from fields set in the code-behind, so changes there appear
 * on the next render.
 */
#pragma warning disable 1591

namespace QuaroZo.Client.Layouts
{
    public partial class ClientRender_FormLayout
    {
        #pragma warning disable 1998
        /// <summary>
        /// The integer passed to each builder call is a sequence number the renderer uses to match
        /// output between renders. Each must stay fixed for its source position and unique within
        /// this method, so new calls need fresh numbers.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Web.HeadContent>(0);
            __builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddMarkupContent(2, "<meta name=\"robots\" content=\"noindex, nofollow\" b-4fc51o6l67>");
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(3, "\r\n\r\n");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "style", "min-height: 100vh; height:100%; background: var(--mud-palette-appbar-background)");
            __builder.AddAttribute(6, "b-4fc51o6l67");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "d-flex flex-column align-center pa-10");
            __builder.AddAttribute(9, "b-4fc51o6l67");
            __builder.AddMarkupContent(10, "<img src=\"image/logo/main.png\" width=\"280\" height=\"180\" alt=\"Board Game Tool\" b-4fc51o6l67>\r\n        ");
            __builder.OpenComponent<global::MudBlazor.MudText>(11);
            __builder.AddComponentParameter(12, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.h6));
            __builder.AddComponentParameter(13, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Primary));
            __builder.AddComponentParameter(14, "Align", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Align>(global::MudBlazor.Align.Center));
            __builder.AddAttribute(15, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddMarkupContent(16, "Unlimited Virtual Shelf Space™");
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            // When IsClient() returns false, only the backdrop, logo and tagline are emitted, and
            // Body is not rendered at all.
            if (global::QuaroZo.Client.Utils.RenderingUtil.IsClient())
            {
                __builder.OpenComponent<global::Microsoft.AspNetCore.Components.CascadingValue<global::QuaroZo.Client.Layouts.ClientRender_FormLayout>>(17);
                // Passing this as the cascaded value lets descendant components receive the layout
                // as a cascading parameter, for example to call TriggerErrorAnimation.
                __builder.AddComponentParameter(18, "Value", this);
                __builder.AddComponentParameter(19, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    if (IsMobileLayout)
                    {
                        __builder2.OpenElement(20, "div");
                        // MobileAnimationCss ends with a space when set, so the classes stay
                        // separate. Before any navigation it is null, and null concatenated with a
                        // string yields just "pa-10".
                        __builder2.AddAttribute(21, "class", MobileAnimationCss + "pa-10");
                        __builder2.AddAttribute(22, "style", "background-color:var(--mud-palette-surface); min-height:calc(100vh - 292px);");
                        __builder2.AddAttribute(23, "b-4fc51o6l67");
                        // LayoutKey changes on each navigation, so the renderer discards this div
                        // and creates a new one instead of patching it. That restarts the CSS
                        // entry animation named in the class.
                        __builder2.SetKey(LayoutKey);
                        __builder2.AddContent(24, Body);
                        __builder2.CloseElement();
                    }
                    else
                    {
                        __builder2.OpenElement(25, "div");
                        __builder2.AddAttribute(26, "class", "d-flex flex-row justify-center");
                        __builder2.AddAttribute(27, "b-4fc51o6l67");
                        __builder2.OpenElement(28, "div");
                        // Same pattern as the mobile branch: AnimationCss carries its own trailing
                        // space, or is empty or null, in front of the fixed card classes.
                        __builder2.AddAttribute(29, "class", AnimationCss + "mud-paper mud-elevation-4 pa-10 mb-12");
                        __builder2.AddAttribute(30, "style", "width:480px;");
                        __builder2.AddAttribute(31, "b-4fc51o6l67");
                        __builder2.SetKey(LayoutKey);
                        __builder2.AddContent(32, Body);
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                    }
                }
                ));
                __builder.CloseComponent();
            }
            __builder.CloseElement();
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
