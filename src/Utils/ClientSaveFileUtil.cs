/*
 * Saves text as a file by passing a file name and content to a global JS function called
 * saveTextFile.
 */
namespace QuaroZo.Client.Utils;

using Microsoft.JSInterop;
using System.Threading.Tasks;

public interface ISaveFileUtil
{
    Task SaveFile(string fileName, string content);
}

public class ClientSaveFileUtil : ISaveFileUtil
{
    private IJSRuntime jsRuntime;

    public ClientSaveFileUtil(IJSRuntime jsRuntime)
    {
        this.jsRuntime = jsRuntime;
    }

    public async Task SaveFile(string fileName, string content)
    {
        // The whole content string is serialised into a single interop call.
        await jsRuntime.InvokeVoidAsync("saveTextFile", fileName, content);
    }
}
