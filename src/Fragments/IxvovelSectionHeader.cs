/*
 * Renders the caller's heading content twice: as an h5 shown from the small breakpoint up, and as
 * a larger h4 shown only below it, so the visible size depends on screen width. Both headings stay
 * in the document, and any components inside ChildContent are created once per copy.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace QuaroZo.Client.Fragments
{
    public class IxvovelSectionHeader : ComponentBase
    {
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "d-none d-sm-flex");
            __builder.OpenElement(2, "h5");
            __builder.AddAttribute(3, "class", "mud-typography mud-typography-h5 mt-3 mb-1");
            __builder.AddContent(4, ChildContent);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(5, "\r\n\r\n");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "d-flex d-sm-none");
            __builder.OpenElement(8, "h4");
            __builder.AddAttribute(9, "class", "mud-typography mud-typography-h4 mt-4 mb-1");
            __builder.AddContent(10, ChildContent);
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
