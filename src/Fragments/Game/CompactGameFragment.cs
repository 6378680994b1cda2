/*
 * Renders one game as a compact card. The card has a square image area that links to the game's
 * page, where the cover sits sharp over a blurred, enlarged copy of itself. Below it, a white
 * caption card shows the title cut off with an ellipsis. Everything is read from the required Game
 * parameter, and the image source is used twice: once for the foreground and once as a CSS
 * background. The style block is emitted with every instance, so its class names apply page-wide.
 */
using Kallax.Shared.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace QuaroZo.Client.Fragments.Game
{
    public class CompactGameFragment : ComponentBase
    {
        [Parameter]
        public required GameMeta Game { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The blurred layer is absolutely positioned at z-index 1 under the image at z-index
            // 2. It is scaled by 1.1 so the blur's soft edges fall outside the container, whose
            // overflow is hidden.
            __builder.AddMarkupContent(0, "<style>\r\n    .wrapper {\r\n        display: flex;\r\n        flex-direction: column;\r\n        align-items: center;\r\n        max-width: 16em;\r\n    }\r\n\r\n    .image-container {\r\n        height: 12em;\r\n        width: 100%;\r\n        position: relative;\r\n        overflow: hidden;\r\n        padding: 8px;\r\n        border-radius: 8px;\r\n        aspect-ratio: 1 / 1;\r\n        display: flex;\r\n        justify-content: center;\r\n        align-items: center;\r\n    }\r\n\r\n    .original-image {\r\n        position: relative;\r\n        max-width: 100%;\r\n        max-height: 100%;\r\n        border-radius: 8px;\r\n        object-fit: contain;\r\n        z-index: 2;\r\n        box-shadow: 0 4px 8px rgba(0, 0, 0, 0.6);\r\n    }\r\n\r\n    .blurred-background {\r\n        position: absolute;\r\n        top: 0;\r\n        left: 0;\r\n        width: 100%;\r\n        height: 100%;\r\n        background-size: cover;\r\n        background-position: center;\r\n        filter: blur(15px);\r\n        transform: scale(1.1);\r\n        opacity: 0.6;\r\n        z-index: 1;\r\n    }\r\n\r\n    .card {\r\n        width: 100%;\r\n        padding: 8px;\r\n        background: rgb(255, 255, 255);\r\n        border: 1px solid rgb(247,247,247);\r\n        border-radius: 0 8px 0 8px;\r\n        z-index: 3;\r\n    }\r\n</style>\r\n\r\n");
            __builder.OpenElement(1, "div");
            __builder.AddAttribute(2, "class", "wrapper");
            // Only the image area is the link; the caption card below it is not clickable.
            __builder.OpenElement(3, "a");
            __builder.AddAttribute(4, "class", "image-container");
            __builder.AddAttribute(5, "href", "/boardgame/" + this.Game.PrettySlug());
            __builder.OpenElement(6, "img");
            __builder.AddAttribute(7, "src", this.Game.Image.DefaultOrFallback.Source);
            // The alt text uses Title, while the caption below shows PrimaryTitle.
            __builder.AddAttribute(8, "alt", this.Game.Title);
            __builder.AddAttribute(9, "class", "original-image");
            // Lazy loading defers fetching covers that are off screen, which matters when many
            // cards sit in one scroller.
            __builder.AddAttribute(10, "loading", "lazy");
            __builder.CloseElement();
            __builder.AddMarkupContent(11, "\r\n        ");
            __builder.OpenElement(12, "div");
            // The same source as the foreground image fills this layer, so the blurred backdrop
            // takes the cover's colours and fills any space the contained, non-square cover
            // leaves.
            __builder.AddAttribute(13, "style", "background-image: url('" + this.Game.Image.DefaultOrFallback.Source + "')");
            __builder.AddAttribute(14, "class", "blurred-background");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(15, "\r\n    ");
            __builder.OpenElement(16, "div");
            __builder.AddAttribute(17, "class", "card");
            __builder.OpenComponent<MudBlazor.MudText>(18);
            __builder.AddComponentParameter(19, "Class", "px-1 txt-ellipsis");
            __builder.AddComponentParameter(20, "Typo", global::MudBlazor.Typo.body1);
            __builder.AddAttribute(21, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.AddContent(22, this.Game.PrimaryTitle);
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
