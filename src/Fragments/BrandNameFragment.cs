/*
 * Renders the brand wordmark: an optional logo image sized by Variant, then the bold brand name
 * with its suffix and any caller content, and an optional slogan line underneath. Name, Suffix,
 * Slogan and GetTypography come from the statically imported Brand constants, so the text and type
 * scale follow those values. LogoHeight maps Variant to a pixel height. The outer MudStack holds
 * the logo-and-name row and the slogan, and Class and Style reach only that inner row, not the
 * slogan.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using static QuaroZo.Client.Utils.Constants.Brand;

namespace QuaroZo.Client.Fragments
{
    public class BrandNameFragment : ComponentBase
    {
        [Parameter]
        public string Class { get; set; } = "";
        [Parameter]
        public string Style { get; set; } = "";
        [Parameter]
        public Utils.Constants.Brand.Variant Variant { get; set; }

        [Parameter]
        public bool ShowLogo { get; set; } = true;

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public bool ShowSlogan { get; set; }

        /// <summary>
        /// Maps each size to a logo height in pixels: Small gives 20, Normal 32, Large 64 and
        /// Massive 128. Any other value, such as an undefined integer cast to the enum, throws
        /// ArgumentOutOfRangeException during render.
        /// </summary>
        private static int LogoHeight(Utils.Constants.Brand.Variant variant) => variant switch
        {
            Utils.Constants.Brand.Variant.Small => 20,
            Utils.Constants.Brand.Variant.Normal => 32,
            Utils.Constants.Brand.Variant.Large => 64,
            Utils.Constants.Brand.Variant.Massive => 128,
            _ => throw new ArgumentOutOfRangeException(nameof(variant)),
        };
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudStack>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<MudStack>(2);
                __builder2.AddComponentParameter(3, "Row", true);
                __builder2.AddComponentParameter(4, "AlignItems", AlignItems.Center);
                __builder2.AddComponentParameter(5, "Class", Class);
                __builder2.AddComponentParameter(6, "Style", Style);
                __builder2.AddAttribute(7, "ChildContent", (RenderFragment)((__builder3) => {
                    if (ShowLogo)
                    {
                        __builder3.OpenElement(8, "img");
                        __builder3.AddAttribute(9, "src", "image/logo/dice_2x.png");
                        // Width stays auto so the image keeps its aspect ratio, e.g. Variant.Large
                        // yields "height:64px; width:auto".
                        __builder3.AddAttribute(10, "style", $"height:{LogoHeight(Variant)}px; width:auto");
                        __builder3.AddAttribute(11, "class", "mr-n1");
                        // The alt text repeats the brand name, so the logo still reads as the name
                        // when the image is not displayed.
                        __builder3.AddAttribute(12, "alt", Name);
                        __builder3.CloseElement();
                    }
                    __builder3.OpenComponent<MudText>(13);
                    __builder3.AddComponentParameter(14, "Typo", GetTypography(Variant));
                    // The text reads as bold Name, then Suffix, a single space and ChildContent;
                    // the space is added even when ChildContent is null.
                    __builder3.AddAttribute(15, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenElement(16, "b");
                        __builder4.AddContent(17, Name);
                        __builder4.CloseElement();
                        __builder4.AddContent(18, Suffix);
                        __builder4.AddContent(19, " ");
                        __builder4.AddContent(20, ChildContent);
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                // The slogan is a sibling of the inner row stack, so it sits below the logo and
                // name rather than beside them, and always uses body2 whatever the Variant.
                if (ShowSlogan)
                {
                    __builder2.OpenComponent<MudText>(21);
                    __builder2.AddComponentParameter(22, "Typo", Typo.body2);
                    __builder2.AddAttribute(23, "ChildContent", (RenderFragment)((__builder3) => {
                        __builder3.AddContent(24, Slogan);
                    }
                    ));
                    __builder2.CloseComponent();
                }
            }
            ));
            __builder.CloseComponent();
        }
    }
}
