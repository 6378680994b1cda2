/*
 * Defines clipboard copying as an interface. The client implementation passes the text to the
 * browser's navigator.clipboard.writeText through JS interop.
 */
namespace QuaroZo.Client.Utils;

using Microsoft.JSInterop;
using System.Threading.Tasks;

public interface IClipboardUtil
{
    Task CopyTextToClipboard(string text);
}

public class ClientClipboardUtil : IClipboardUtil
{
    private IJSRuntime jsRuntime;

    public ClientClipboardUtil(IJSRuntime jsRuntime)
    {
        this.jsRuntime = jsRuntime;
    }

    public async Task CopyTextToClipboard(string text)
    {
        // Awaiting the call means a failure on the JS side, such as a denied clipboard permission,
        // surfaces to the caller as a JSException.
        await jsRuntime.InvokeVoidAsync("navigator.clipboard.writeText", text);
    }
}
