using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace QuaroZo.Client.Layouts
{
    /// <summary>
    /// Page frame: the theme, popover, dialog and snackbar providers are emitted before Body, so
    /// any page inside can open popovers, dialogs and notices.
    /// </summary>
    public class _RootLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudThemeProvider>(0);
            __builder.AddComponentParameter(1, "Theme", (object?)QuaroZo.Themes.GlobalTheme.Current);
            // Light mode is fixed here; the theme's dark palette is never selected by this layout.
            __builder.AddComponentParameter(2, "IsDarkMode", (object?)false);
            __builder.CloseComponent();
            __builder.AddMarkupContent(3, "\r\n");
            __builder.OpenComponent<MudPopoverProvider>(4);
            __builder.CloseComponent();
            __builder.AddMarkupContent(5, "\r\n");
            // Every dialog defaults to full width up to the medium breakpoint, centred, with a
            // close button; clicking the backdrop does not dismiss it.
            __builder.OpenComponent<MudDialogProvider>(6);
            __builder.AddComponentParameter(7, "FullWidth", (object?)(System.Nullable<bool>)true);
            __builder.AddComponentParameter(8, "MaxWidth", (object?)(System.Nullable<global::MudBlazor.MaxWidth>)MaxWidth.Medium);
            __builder.AddComponentParameter(9, "BackdropClick", (object?)(System.Nullable<bool>)false);
            __builder.AddComponentParameter(10, "NoHeader", (object?)(System.Nullable<bool>)false);
            __builder.AddComponentParameter(11, "CloseButton", (object?)(System.Nullable<bool>)true);
            __builder.AddComponentParameter(12, "Position", (object?)(System.Nullable<global::MudBlazor.DialogPosition>)DialogPosition.Center);
            __builder.CloseComponent();
            __builder.AddMarkupContent(13, "\r\n");
            __builder.OpenComponent<MudSnackbarProvider>(14);
            __builder.CloseComponent();
            __builder.AddMarkupContent(15, "\r\n\r\n");
            // Body goes last, after all providers, so it renders below them in the tree.
            __builder.AddContent(16, Body);
        }
    }
}
