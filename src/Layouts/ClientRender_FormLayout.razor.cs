/*
 * Drives the form layout's markup from viewport width and navigation. On the client it subscribes
 * to viewport changes and sets IsMobileLayout. Every location change sets entry-animation classes
 * and a fresh LayoutKey, and TriggerErrorAnimation briefly swaps in an error class. DisposeAsync
 * removes the navigation handler and the viewport subscription.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Routing;
using MudBlazor;

using QuaroZo.Client.Utils;

namespace QuaroZo.Client.Layouts;
[Layout(typeof(_RootLayout))]
public partial class ClientRender_FormLayout : LayoutComponentBase, IAsyncDisposable, IBrowserViewportObserver
{
    [Inject] public required IBrowserViewportService BrowserViewportService { get; set; }
    [Inject] public required NavigationManager NavigationManager { get; set; }

    private string LayoutKey;
    private bool IsMobileLayout;
    private string AnimationCss;
    private string MobileAnimationCss;
    Guid IBrowserViewportObserver.Id { get; } = Guid.NewGuid();
    protected override async Task OnInitializedAsync()
    {
        // The viewport subscription is made only client-side, and fireImmediately asks the service
        // to report the current size at once, so IsMobileLayout is set early.
        if (RenderingUtil.IsClient())
            await BrowserViewportService.SubscribeAsync(this, fireImmediately: true);

        NavigationManager.LocationChanged += OnLocationChanged;
    }

    protected void OnLocationChanged(object sender, LocationChangedEventArgs e)
    {
        AnimationCss = "fade-in-bottom ";
        MobileAnimationCss = "move-in-bottom ";
        // A new Guid guarantees the key differs from the previous one, which forces the keyed div
        // in the markup to be recreated.
        LayoutKey = Guid.NewGuid().ToString();
    }

    Task IBrowserViewportObserver.NotifyBrowserViewportChangeAsync(BrowserViewportEventArgs browserViewportEventArgs)
    {
        // For example, a width of 600 selects the full-width mobile panel, while 620 or more
        // selects the 480px card.
        IsMobileLayout = browserViewportEventArgs.BrowserWindowSize.Width < 620;
        return InvokeAsync(StateHasChanged);
    }

    #region Public Methods
    public void TriggerErrorAnimation()
    {
        AnimationCss = "error ";
        MobileAnimationCss = AnimationCss;
        StateHasChanged();
        // After 500 ms both strings are cleared, so a later call applies the error class again
        // from an empty state.
        Task.Run(async () =>
        {
            await Task.Delay(500);
            AnimationCss = "";
            MobileAnimationCss = AnimationCss;
            StateHasChanged();
        });
    }
    #endregion

    public async ValueTask DisposeAsync()
    {
        // The navigation handler is removed before the viewport unsubscribe is awaited.
        Dispose();
        await BrowserViewportService.UnsubscribeAsync(this);
    }

    /// <summary>
    /// Not part of IAsyncDisposable; the framework calls only DisposeAsync, which calls this.
    /// </summary>
    public void Dispose()
    {
        NavigationManager.LocationChanged -= OnLocationChanged;
    }
}
