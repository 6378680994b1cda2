/*
 * Implements IFullscreenUtil with no effect: both methods return completed tasks and ignore the
 * element id.
 */
namespace QuaroZo.Client.Utils;

using Microsoft.JSInterop;
using System.Threading.Tasks;

public class ServerIgnoreFullscreenUtil : IFullscreenUtil
{
    Task IFullscreenUtil.EnterFullscreen(string elementId)
    {
        return Task.CompletedTask;
    }

    Task IFullscreenUtil.ExitFullscreen()
    {
        return Task.CompletedTask;
    }
}
