/*
 * Shows its content only below the small breakpoint, because the wrapper is hidden from that width
 * up. The content is still rendered and kept in the page either way.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace QuaroZo.Client.Fragments.Utility
{
    public class OnlyOnMobile : ComponentBase
    {
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "d-flex d-sm-none expand");
            __builder.AddContent(2, ChildContent);
            __builder.CloseElement();
        }
    }
}
