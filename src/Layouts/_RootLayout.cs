/*
 * Places MudBlazor's theme, popover, dialog and snackbar providers once at the root, then renders
 * the page body after them, so every page under this layout can use those services. The theme is
 * GlobalTheme.Current, with dark mode fixed off.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace QuaroZo.Client.Layouts
{
    public class _RootLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudThemeProvider>(0);
            __builder.AddComponentParameter(1, "Theme", QuaroZo.Themes.GlobalTheme.Current);
            __builder.AddComponentParameter(2, "IsDarkMode", false);
            __builder.CloseComponent();
            __builder.AddMarkupContent(3, "\r\n");
            __builder.OpenComponent<MudPopoverProvider>(4);
            __builder.CloseComponent();
            __builder.AddMarkupContent(5, "\r\n");
            __builder.OpenComponent<MudDialogProvider>(6);
            __builder.AddComponentParameter(7, "FullWidth", true);
            __builder.AddComponentParameter(8, "MaxWidth", MaxWidth.Medium);
            // These set the dialog defaults: full width up to the medium size, centered, with a
            // header and a close button. Clicking the backdrop does not close a dialog.
            __builder.AddComponentParameter(9, "BackdropClick", false);
            __builder.AddComponentParameter(10, "NoHeader", false);
            __builder.AddComponentParameter(11, "CloseButton", true);
            __builder.AddComponentParameter(12, "Position", DialogPosition.Center);
            __builder.CloseComponent();
            __builder.AddMarkupContent(13, "\r\n");
            __builder.OpenComponent<MudSnackbarProvider>(14);
            __builder.CloseComponent();
            __builder.AddMarkupContent(15, "\r\n\r\n");
            __builder.AddContent(16, Body);
        }
    }
}
