using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using QuaroZo.Client.Layouts;

namespace QuaroZo.Client.Pages
{
    [Microsoft.AspNetCore.Components.Route("/about")]
    [Microsoft.AspNetCore.Components.Route("/app")]
    [Microsoft.AspNetCore.Components.Layout(typeof(MainLayout))]
    public partial class AboutPage : ComponentBase
    {
        [Inject]
        public NavigationManager Navigation { get; set; }

        /// <summary>
        /// Initial heading, shown to signed-out visitors before any hover. It must match the text
        /// OnHoverLeave restores, or leaving the area changes the wording.
        /// </summary>
        private string RegistrationText = "One of us? (⁠･⁠–⁠･⁠)";
        private string Username = string.Empty;
        private string BoardGameGeekUsername = string.Empty;

        /// <summary>
        /// Runs through an EventCallback bound to this component, so the component re-renders after
        /// the handler and the new heading shows without an explicit StateHasChanged.
        /// </summary>
        private void OnHover(MouseEventArgs c)
        {
            RegistrationText = @"One of us! \⁠(⁠･⁠◡⁠･⁠)⁠/";
        }

        private void OnHoverLeave(MouseEventArgs c)
        {
            RegistrationText = "One of us? (⁠･⁠–⁠･⁠)";
        }

        /// <summary>
        /// Adds only non-blank fields to the query, trimmed and escaped, with '?' before the first
        /// and '&amp;' before the second. For example, " ann " and "x" give
        /// "register?u=ann&amp;bgg=x", only "x" gives "register?bgg=x", and both blank give "register".
        /// </summary>
        private void OnRegister()
        {
            string uri = "register";
            if (!string.IsNullOrWhiteSpace(Username))
            {
                uri += $"?u={Uri.EscapeDataString(Username.Trim())}";
                if (!string.IsNullOrWhiteSpace(BoardGameGeekUsername))
                {
                    uri += $"&bgg={Uri.EscapeDataString(BoardGameGeekUsername.Trim())}";
                }
            }
            else if (!string.IsNullOrWhiteSpace(BoardGameGeekUsername))
            {
                uri += $"?bgg={Uri.EscapeDataString(BoardGameGeekUsername.Trim())}";
            }
            // The relative "register" resolves against the app's base URI. With forceLoad false,
            // navigation stays in the client-side router with no full page reload.
            Navigation.NavigateTo(uri, forceLoad: false, replace: false);
        }
    }
}
