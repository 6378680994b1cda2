/*
 * Shows content in a horizontally scrolling flex row. The row sits inside a wrapper that fades
 * both edges into the page background and extends 10 pixels past its container on each side. The
 * row gets a per-instance id, and a script emitted beside it defines attachFocusHandler. That
 * function is called once after the first render, so on non-touch devices the mouse wheel scrolls
 * the row sideways.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace QuaroZo.Client.Fragments
{
    public class HorizontalScrollerFragment : ComponentBase
    {
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Inject]
        private IJSRuntime JS { get; init; } = null!;
        /// <summary>
        /// A new 32-hex-digit id per instance keeps each scroller's wheel listener on its own row.
        /// </summary>
        private readonly string _identifier = Guid.NewGuid().ToString("n");

        /// <summary>
        /// Attaches the wheel handler after the first render only, as the element stays the same
        /// on re-renders.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
                await JS.InvokeVoidAsync("attachFocusHandler", _identifier);
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The ::before overlay covers the wrapper with a gradient that runs from opaque to
            // clear over the first 20px and back over the last 20px. Setting pointer-events to
            // none lets clicks and drags reach the cards beneath it.
            __builder.AddMarkupContent(0, "<style>\r\n    .fade-x {\r\n        position: relative;\r\n        overflow: hidden;\r\n        width: calc(100%+20px);\r\n        margin-left: -10px;\r\n        padding-left: 10px;\r\n        margin-right: -10px;\r\n        padding-right: 10px;\r\n        user-select: none;\r\n    }\r\n\r\n    .fade-x::before {\r\n        position: absolute;\r\n        content: \"\";\r\n        top: 0;\r\n        right: 0;\r\n        bottom: 0;\r\n        left: 0;\r\n        background: linear-gradient( to right, rgba(245, 245, 245, 1) 0px, rgba(245, 245, 245, 0) 20px, rgba(245, 245, 245, 0) calc(100% - 20px), rgba(245, 245, 245, 1) 100% );\r\n        pointer-events: none;\r\n    }\r\n</style>\r\n\r\n");
            __builder.OpenElement(1, "div");
            __builder.AddAttribute(2, "class", "fade-x");
            __builder.OpenElement(3, "div");
            // The id sits on the inner row, not on the fade wrapper, so the listener scrolls the
            // element that actually overflows.
            __builder.AddAttribute(4, "id", _identifier);
            __builder.AddAttribute(5, "class", "d-flex flex-nowrap overflow-auto scroller");
            __builder.AddContent(6, ChildContent);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(7, "\r\n\r\n");
            // Each wheel step moves the row by half the vertical delta, e.g. a deltaY of 120
            // scrolls 60 pixels. isTouchDevice is true when ontouchstart exists or maxTouchPoints
            // is nonzero, and such devices keep native scrolling.
            __builder.AddMarkupContent(8, "<script type=\"text/javascript\">\r\n    function attachFocusHandler(identifier) {\r\n        let element = document.getElementById(identifier);\r\n        let isDown = false; let startX; let scrollLeft;\r\n\r\n        if (!isTouchDevice()) {\r\n            element.addEventListener('wheel', function (e) {\r\n                e.preventDefault();\r\n                this.scrollLeft += e.deltaY * 0.5;\r\n            });\r\n        }\r\n    }\r\n\r\n    function isTouchDevice() {\r\n        return 'ontouchstart' in window || navigator.maxTouchPoints;\r\n    }\r\n</script>");
        }
    }
}
