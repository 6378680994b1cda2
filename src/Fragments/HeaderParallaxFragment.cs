/*
 * Renders a page header band whose background image is fixed to the viewport. With a title, the
 * image is darkened behind an h1; without one, it is a plain band of the given height.
 * OnParametersSet turns Seed into a chosen image and horizontal position, so the same seed always
 * gives the same picture. A negative seed follows the day of the year, and a zero seed with a
 * title follows the title's length.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace QuaroZo.Client.Fragments
{
    public class HeaderParallaxFragment : ComponentBase
    {
        [Parameter]
        public int Seed { get; set; } = -1;

        [Parameter]
        public string? Header { get; set; }
        [Parameter]
        public int Height { get; set; } = 256;

        private string ImageSource { get; set; } = header_options[0];
        private string HeaderPos { get; set; } = image_options[0];

        private static readonly string[] header_options = ["left", "center", "right"];
        private static readonly string[] image_options = [
            "LK3ALV8LK3", "9OINWJZ9OI", "JM0NER8JM0", "02WZHRG02W", "2O0Z9CZ2O0", "TD4NDQNTD4",
            "BXHAXMGBXH", "T7XNBX8T7X", "UIDZOQAUID", "JL3AJOAJL3", "BY7NVSZBY7", "QJXGUEZQJX",
            "JP5Z31GJP5", "7UOZCHN7UO", "Q7ONSBAQ7O", "53OZRHG53O", "JK4G57AJK4", "CLK80YACLK",
            "C24GPS8C24", "VQLZT3AVQL"
        ];
        private const string cloudfront_format = "https://cdn.example/m/{0}.webp";

        protected override void OnParametersSet()
        {
            if (Seed < 0)
            {
                // A negative seed becomes the day of year minus the seed, e.g. the default -1 on
                // day 40 gives 41. The result is at least 2, so the zero check below does not
                // apply afterwards.
                Seed = DateTime.UtcNow.DayOfYear - Seed;
            }
            // Only an explicit seed of 0 reaches this branch. A five-character title makes the
            // seed 5; with no title it stays 0 and picks the first entry of each array.
            if (Seed == 0 && Header is not null)
            {
                Seed = Header.Length;
            }

            // Both picks use the same seed modulo their own array's length. Seed 41 gives 41 % 3 =
            // 2, which is "right", and 41 % 20 = 1, the second image code, which is placed into
            // the format string as the file name.
            HeaderPos = header_options[Seed % header_options.Length];
            ImageSource = string.Format(cloudfront_format, image_options[Seed % image_options.Length]);
        }


        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // With a title, the band's height comes from the stylesheet classes and Height is not
            // used. A 50% black layer is blended with darken over the image under the title.
            if (Header is not null)
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "container");
                __builder.AddAttribute(2, "b-vmtf5ix4c5");
                __builder.OpenElement(3, "div");
                __builder.AddAttribute(4, "class", "header-container");
                __builder.AddAttribute(5, "b-vmtf5ix4c5");
                __builder.OpenElement(6, "div");
                __builder.AddAttribute(7, "class", "background");
                // The fixed attachment keeps the image still while the page scrolls, and "top"
                // plus the chosen left, center or right sets which part of the image is visible.
                __builder.AddAttribute(8, "style", "background: rgba(0, 0, 0, 0.5) url('" + ImageSource + "') top " + HeaderPos + " fixed; background-blend-mode: darken;");
                __builder.AddAttribute(9, "b-vmtf5ix4c5");
                __builder.CloseElement();
                __builder.AddMarkupContent(10, "\r\n            ");
                __builder.OpenElement(11, "div");
                __builder.AddAttribute(12, "class", "mud-container mud-container-maxwidth-md pa-2 header");
                __builder.AddAttribute(13, "b-vmtf5ix4c5");
                __builder.OpenElement(14, "h1");
                __builder.AddAttribute(15, "class", "mud-typography header");
                __builder.AddAttribute(16, "b-vmtf5ix4c5");
                __builder.AddContent(17, Header);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(18, "div");
                __builder.AddAttribute(19, "class", "container");
                __builder.AddAttribute(20, "b-vmtf5ix4c5");
                __builder.OpenElement(21, "div");
                __builder.AddAttribute(22, "class", "header-container");
                // Height applies only in this branch, in pixels, e.g. the default 256 gives
                // "height: 256px".
                __builder.AddAttribute(23, "style", "height: " + Height.ToString() + "px");
                __builder.AddAttribute(24, "b-vmtf5ix4c5");
                __builder.OpenElement(25, "div");
                __builder.AddAttribute(26, "class", "background");
                __builder.AddAttribute(27, "style", "background: url('" + ImageSource + "') top " + HeaderPos + " fixed;");
                __builder.AddAttribute(28, "b-vmtf5ix4c5");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
    }
}
