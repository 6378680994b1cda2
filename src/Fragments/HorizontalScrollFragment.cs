/*
 * Wraps content in a single horizontally scrolling flex row that takes extra Class and Style from
 * the caller. On non-touch devices it turns the vertical mouse wheel into horizontal scrolling.
 * The row gets a unique id, and after the first render that id is passed to attachFocusHandler,
 * which is defined by the script emitted beside the row and attaches the wheel listener to that
 * element.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace QuaroZo.Client.Fragments
{
    public class HorizontalScrollFragment : ComponentBase
    {
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public string Class { get; set; } = string.Empty;

        [Parameter]
        public string Style { get; set; } = string.Empty;

        [Inject]
        private IJSRuntime JS { get; init; } = null!;

        /// <summary>
        /// The "n" format gives 32 hex digits with no dashes, a valid element id that differs per
        /// instance, so each scroller on a page gets its own listener.
        /// </summary>
        private readonly string _identifier = Guid.NewGuid().ToString("n");

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
                await JS.InvokeVoidAsync("attachFocusHandler", _identifier);
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "id", _identifier);
            // The caller's Class is appended after the fixed classes with a space between them.
            __builder.AddAttribute(2, "class", "d-flex flex-nowrap overflow-auto scroller " + Class);
            __builder.AddAttribute(3, "style", Style);
            __builder.AddContent(4, ChildContent);
            __builder.CloseElement();
            __builder.AddMarkupContent(5, "\r\n\r\n");
            // With passive set to false, preventDefault can stop the page from scrolling
            // vertically. Each wheel step moves the row by half its deltaY, e.g. 100 becomes 50
            // pixels.
            __builder.AddMarkupContent(6, "<script type=\"text/javascript\">\r\n    function attachFocusHandler(identifier) {\r\n        let element = document.getElementById(identifier);\r\n        let isDown = false; let startX; let scrollLeft;\r\n\r\n        if (!isTouchDevice()) {\r\n            element.addEventListener('wheel', function (e) {\r\n                e.preventDefault();\r\n                this.scrollLeft += e.deltaY * 0.5;\r\n            }, { passive: false });\r\n        }\r\n    }\r\n\r\n    function isTouchDevice() {\r\n        return 'ontouchstart' in window || navigator.maxTouchPoints;\r\n    }\r\n</script>");
        }
    }
}
