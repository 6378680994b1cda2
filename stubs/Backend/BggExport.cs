// Stand-in for BoardGameGeek's XML API 2 collection export, reached through the CORS proxy.
using System.Text;
using System.Xml.Linq;
using Microsoft.AspNetCore.WebUtilities;

namespace StubBackend;

public static class BggExport
{
    /// <summary>
    /// The BoardGameGeek address comes whole after the proxy's '?'. An unknown name gets an errors
    /// document; the first request for a name gets a message, as BoardGameGeek answers while it
    /// prepares an export; later ones get the items.
    /// </summary>
    public static IResult Answer(string query, Store store)
    {
        var target = new Uri(query.TrimStart('?'));
        var username = QueryHelpers.ParseQuery(target.Query)["username"].ToString();

        lock (store)
        {
            if (!store.BggCollections.TryGetValue(username, out var items))
            {
                return Xml(new XElement("errors", new XElement("error", new XElement("message", "Invalid username specified"))), StatusCodes.Status200OK);
            }

            if (store.PreparedExports.Add(username))
            {
                return Xml(new XElement("message", "Your request for this collection has been accepted and will be processed.  Please try again later for access."), StatusCodes.Status202Accepted);
            }

            return Xml(new XElement("items",
                new XAttribute("totalitems", items.Count),
                new XAttribute("termsofuse", "https://boardgamegeek.com/xmlapi/termsofuse"),
                items.Select(i => new XElement("item",
                    new XAttribute("objecttype", "thing"),
                    new XAttribute("objectid", i.Objectid),
                    new XAttribute("subtype", "boardgame"),
                    new XAttribute("collid", i.Collid),
                    new XElement("name", new XAttribute("sortindex", 1), i.Name),
                    new XElement("status",
                        new XAttribute("own", i.Own),
                        new XAttribute("wishlist", i.Wishlist),
                        i.Wishlist == 1 ? new XAttribute("wishlistpriority", i.WishlistPriority) : null)))),
                StatusCodes.Status200OK);
        }
    }

    private static IResult Xml(XElement root, int statusCode) =>
        Results.Text("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>" + root, "text/xml", Encoding.UTF8, statusCode);
}
