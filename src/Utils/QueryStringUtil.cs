/*
 * Converts protobuf byte strings to and from the URL-safe Base64 alphabet without padding.
 */
using Google.Protobuf;

using static System.Convert;

namespace QuaroZo.Client.Utils;

public static class QueryStringUtil
{
    public static string ToUrlSafeBase64(this ByteString bytes)
    {
        string urlSafe = bytes.ToBase64();

        urlSafe = urlSafe.Replace("+", "-").Replace("/", "_").TrimEnd('=');

        return urlSafe;
    }

    public static ByteString FromUrlSafeBase64(string urlBase64)
    {
        urlBase64 = urlBase64.Replace("-", "+").Replace("_", "/");

        // Restores the stripped padding: a length of 22 leaves remainder 2, so "==" is added to
        // make 24; remainder 0 needs nothing.
        switch (urlBase64.Length % 4)
        {
            case 2: urlBase64 += "=="; break;
            case 3: urlBase64 += "="; break;
        }

        return ByteString.FromBase64(urlBase64);
    }
}
