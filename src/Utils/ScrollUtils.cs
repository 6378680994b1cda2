/*
 * IScrollUtil lets components scroll to an element by id. The client version calls the JavaScript
 * function scrollToElement, and the server version completes at once without doing anything.
 */
using Microsoft.JSInterop;

namespace QuaroZo.Client.Utils;

public interface IScrollUtil
{
    Task ScrollTo(string elementId);
}

public class ClientScrollUtil : IScrollUtil
{
    private IJSRuntime jsRuntime;

    public ClientScrollUtil(IJSRuntime jsRuntime) => this.jsRuntime = jsRuntime;

    public async Task ScrollTo(string elementId) => await jsRuntime.InvokeVoidAsync("scrollToElement", elementId);
}

public class ServerScrollUtil : IScrollUtil
{
    public Task ScrollTo(string elementId) => Task.CompletedTask;
}
