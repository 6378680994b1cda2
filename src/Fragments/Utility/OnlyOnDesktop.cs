/*
 * Shows its content only from the small breakpoint up, by wrapping it in a div that is hidden
 * below that width. The content is still rendered into the page, only hidden.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace QuaroZo.Client.Fragments.Utility
{
    public class OnlyOnDesktop : ComponentBase
    {
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "d-none d-sm-flex expand");
            __builder.AddContent(2, ChildContent);
            __builder.CloseElement();
        }
    }
}
