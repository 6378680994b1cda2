/*
 * Resolves the browser utilities from Services and checks the JavaScript calls they make through
 * bUnit's JSInterop. Two helpers run without JavaScript: proto messages carried through
 * PersistentComponentState, and URL-safe base64.
 */
using Bunit;
using Google.Protobuf;
using Kallax.Shared.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using QuaroZo.Client.Utils;

namespace QuaroZo.Client.Tests;

/// <summary>
/// The browser utilities as the start registers them.
/// </summary>
[Collection(nameof(Stack))]
public class BrowserUtilityTests
{
    private readonly Services services = new();

    [Fact]
    public async Task CookiesGoThroughTheCookieManager()
    {
        var cookies = services.Get<ICookieUtil>();
        // getCookie is set up to answer "dark" for "theme", so the read has a value to return; the
        // other calls are only recorded.
        services.Context.JSInterop.Setup<string>("cookieManager.getCookie", "theme").SetResult("dark");

        await cookies.SetCookie("theme", "dark", 30);
        Assert.Equal("dark", await cookies.GetCookie("theme"));
        await cookies.ClearCookie("theme");
        await cookies.ClearCookies();

        // The arguments are key, value and 30, with the 30 passed on unchanged from SetCookie.
        Assert.Equal(["theme", "dark", 30], services.Context.JSInterop.VerifyInvoke("cookieManager.setCookie").Arguments);
        Assert.Equal(["theme"], services.Context.JSInterop.VerifyInvoke("cookieManager.clearCookie").Arguments);
        services.Context.JSInterop.VerifyInvoke("cookieManager.clearAllCookies");
    }

    [Fact]
    public async Task ClipboardGetsTheText()
    {
        await services.Get<IClipboardUtil>().CopyTextToClipboard("catan");

        Assert.Equal(["catan"], services.Context.JSInterop.VerifyInvoke("navigator.clipboard.writeText").Arguments);
    }

    [Fact]
    public void MessagesAreCarriedThroughPersistedState()
    {
        var context = new BunitContext();
        var persisted = context.AddBunitPersistentComponentState();
        var state = context.Services.GetRequiredService<PersistentComponentState>();
        state.RegisterOnPersisting(() =>
        {
            // A single Tag and an array of User are persisted, and each is taken back later by its
            // type.
            state.PersistProto(new Tag { Ref = 4, Name = "Set Collection" });
            state.PersistProto(new[] { new User { Ref = 1, Name = "Alice" }, new User { Ref = 2, Name = "bob" } });
            return Task.CompletedTask;
        });

        persisted.TriggerOnPersisting();

        Assert.True(state.TryTakeProto(out Tag? tag));
        Assert.Equal(new Tag { Ref = 4, Name = "Set Collection" }, tag);
        Assert.True(state.TryTakeProto(out User[] users));
        Assert.Equal(["Alice", "bob"], users.Select(e => e.Name));
        // A second take of Tag is expected to fail, so taking an entry removes it.
        Assert.False(state.TryTakeProto(out Tag? _));
    }

    [Fact]
    public void UrlSafeBase64GoesBothWays()
    {
        // Standard base64 gives "+w==" for 0xfb and "+/8=" for 0xfb 0xff, so between them these
        // inputs hit '+', '/' and '=', which the URL-safe form must replace or drop.
        foreach (var bytes in new byte[][] { [0xfb], [0xfb, 0xff] })
        {
            var text = ByteString.CopyFrom(bytes).ToUrlSafeBase64();
            Assert.DoesNotContain(text, c => c is '+' or '/' or '=');
            Assert.Equal(bytes, QueryStringUtil.FromUrlSafeBase64(text).ToByteArray());
        }
    }
}
