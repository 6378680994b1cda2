/*
 * Stores protobuf messages in Blazor's PersistentComponentState as Base64 strings inside JSON, and
 * restores them through the type's public static Parser property found by reflection. A persist
 * call and its matching take call must use the same key. The default key is typeof(T).Name for a
 * single message and typeof(T[]).Name, such as "Foo[]", for a sequence. The file also has host
 * checks and a viewport width check.
 */
using Google.Protobuf;

using Microsoft.AspNetCore.Components;

using MudBlazor;

using System.Reflection;

namespace QuaroZo.Client.Utils;

public static class RenderingUtil
{
    /// <summary>
    /// Null content stores nothing, so a later TryTakeProto with that key returns false.
    /// </summary>
    public static void PersistProto<T>(this PersistentComponentState state, T? content, string? key = null)
        where T : IMessage
    {
        if (content != null)
            state.PersistAsJson(key ?? typeof(T).Name, content.ToByteString().ToBase64());
    }

    public static bool TryTakeProto<T>(this PersistentComponentState state, out T? instance, string? key = null)
        where T : IMessage
    {
        if (state.TryTakeFromJson(key ?? typeof(T).Name, out string? content))
        {
            // If the type has no such property or it holds no MessageParser, the method falls
            // through and returns false with a default instance.
            var propInfo = typeof(T).GetProperty("Parser", BindingFlags.Public | BindingFlags.Static);
            if (propInfo != null)
            {
                if (propInfo.GetValue(null) is MessageParser messageParser)
                {
                    instance = (T)messageParser.ParseFrom(ByteString.FromBase64(content!));
                    return true;
                }
            }
        }

        instance = default;
        return false;
    }

    public static void PersistProto<T>(this PersistentComponentState state, IEnumerable<T>? content, string? key = null)
        where T : IMessage
    {
        if (content != null)
            state.PersistAsJson(key ?? typeof(T[]).Name, content.Select(item => item.ToByteString().ToBase64()).ToArray());
    }

    /// <summary>
    /// Returns false both when nothing was stored and when an empty array was stored, because only
    /// the length is reported.
    /// </summary>
    public static bool TryTakeProto<T>(this PersistentComponentState state, out T[] instances, string? key = null)
        where T : IMessage
    {
        instances = [];
        if (state.TryTakeFromJson(key ?? typeof(T[]).Name, out string?[]? content))
        {
            var propInfo = typeof(T).GetProperty("Parser", BindingFlags.Public | BindingFlags.Static);
            if (propInfo != null)
            {
                if (propInfo.GetValue(null) is MessageParser parser)
                {
                    instances = content?.Select(item => (T)parser.ParseFrom(ByteString.FromBase64(item))).ToArray() ?? [];
                }
            }
        }

        return instances.Length > 0;
    }

    public static bool IsServer() => !OperatingSystem.IsBrowser();

    public static bool IsClient() => OperatingSystem.IsBrowser();

    public static async Task<bool> IsSmallViewport(IBrowserViewportService resizeService)
    {
        var size = await resizeService.GetCurrentBrowserWindowSizeAsync();

        // Widths below 960 count as small; exactly 960 does not.
        return size.Width < 960;
    }
}
