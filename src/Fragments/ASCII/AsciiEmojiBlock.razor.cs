/*
 * Renders a centered grey column with the Emoji text as an h3 heading and the child content as an
 * h5 beneath it, building the render tree by hand.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace QuaroZo.Client.Fragments.ASCII
{
    public class AsciiEmojiBlock : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public string Emoji { get; set; } = "•ᴗ•";
        [Parameter] public string Class { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers are fixed constants so Blazor's diff can match frames between
            // renders; keep them literal and ascending.
            builder.OpenElement(0, "div");
            // Class is appended after the fixed classes; the empty default leaves a trailing
            // space.
            builder.AddAttribute(1, "class", "d-flex align-center flex-column pa-12 " + Class);
            builder.AddAttribute(2, "style", "color:#BDBDBD;");

            builder.OpenElement(3, "h3");
            builder.AddAttribute(4, "class", "mud-typography mud-typography-h3");
            builder.AddContent(5, Emoji);
            builder.CloseElement();

            builder.AddMarkupContent(6, "\r\n    <br>\r\n    ");

            builder.OpenElement(7, "h5");
            builder.AddAttribute(8, "class", "mud-typography mud-typography-h5");
            builder.AddContent(9, ChildContent);
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
