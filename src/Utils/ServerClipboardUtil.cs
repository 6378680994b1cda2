/*
 * Implements IClipboardUtil without JS interop; copying returns an already completed task and does
 * nothing.
 */
namespace QuaroZo.Client.Utils;

using Microsoft.JSInterop;
using System.Threading.Tasks;

public class ServerClipboardUtil : IClipboardUtil
{
    Task IClipboardUtil.CopyTextToClipboard(string text)
    {
        return Task.CompletedTask;
    }
}
