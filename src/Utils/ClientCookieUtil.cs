/*
 * Forwards cookie operations to a JS object named cookieManager, which must already exist on the
 * page. Because the methods are implemented explicitly, they can only be called through an
 * ICookieUtil reference, not through the concrete class.
 */
namespace QuaroZo.Client.Utils;

using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

public interface ICookieUtil
{
    Task SetCookie(string key, string value, int expirationDays);
    Task<string?> GetCookie(string key);
    Task ClearCookie(string key);
    Task ClearCookies();
}

public class ClientCookieUtil : ICookieUtil
{
    private IJSRuntime jsRuntime;

    public ClientCookieUtil(IJSRuntime jsRuntime)
    {
        this.jsRuntime = jsRuntime;
    }

    async Task ICookieUtil.SetCookie(string key, string value, int expirationDays)
    {
        await jsRuntime.InvokeVoidAsync("cookieManager.setCookie", key, value, expirationDays);
    }

    async Task<string?> ICookieUtil.GetCookie(string key)
    {
        // The JS return value is deserialised as a string and returned as nullable, so a missing
        // cookie can arrive as null.
        return await jsRuntime.InvokeAsync<string>("cookieManager.getCookie", key);
    }

    async Task ICookieUtil.ClearCookie(string key)
    {
        await jsRuntime.InvokeVoidAsync("cookieManager.clearCookie", key);
    }

    async Task ICookieUtil.ClearCookies()
    {
        // Clearing every cookie is left entirely to the JS side; no key list is passed from .NET.
        await jsRuntime.InvokeVoidAsync("cookieManager.clearAllCookies");
    }
}
