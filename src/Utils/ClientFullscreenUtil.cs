/*
 * Enters and exits fullscreen by calling the global JS functions enterFullscreen and
 * exitFullscreen, which the page must provide.
 */
namespace QuaroZo.Client.Utils;

using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

public interface IFullscreenUtil
{
    Task EnterFullscreen(string elementId);
    Task ExitFullscreen();
}

public class ClientFullscreenUtil : IFullscreenUtil
{
    private IJSRuntime jsRuntime;

    public ClientFullscreenUtil(IJSRuntime jsRuntime)
    {
        this.jsRuntime = jsRuntime;
    }

    async Task IFullscreenUtil.EnterFullscreen(string elementId)
    {
        // The element id is passed through unchecked. Whether a missing element fails is up to the
        // JS function.
        await jsRuntime.InvokeVoidAsync("enterFullscreen", elementId);
    }

    async Task IFullscreenUtil.ExitFullscreen()
    {
        await jsRuntime.InvokeVoidAsync("exitFullscreen");
    }
}
