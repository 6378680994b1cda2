/*
 * Implements ICookieUtil without JS interop. Every write and clear completes at once with no
 * effect.
 */
namespace QuaroZo.Client.Utils;

using Microsoft.JSInterop;
using System.Threading.Tasks;

public class ServerIgnoreCookieUtil : ICookieUtil
{
    Task ICookieUtil.SetCookie(string key, string value, int expirationDays)
    {
        return Task.CompletedTask;
    }

    Task<string?> ICookieUtil.GetCookie(string key)
    {
        // This returns an empty string rather than null, so a caller that checks only for null
        // will treat the cookie as present.
        return Task.FromResult<string?>(string.Empty);
    }

    Task ICookieUtil.ClearCookie(string key)
    {
        return Task.CompletedTask;
    }

    Task ICookieUtil.ClearCookies()
    {
        return Task.CompletedTask;
    }
}
