using System.Xml.Serialization;

namespace QuaroZo.Client.Pages.Collections.Data;

[XmlRoot(ElementName = "item")]
public class GeekThing
{
    /// <summary>
    /// The BoardGameGeek id of the game.
    /// </summary>
    [XmlAttribute(AttributeName = "objectid")]
    public int Objectid { get; set; }

    /// <summary>
    /// The id of this copy in the user's BoardGameGeek collection.
    /// </summary>
    [XmlAttribute(AttributeName = "collid")]
    public int Collid { get; set; }

    [XmlElement(ElementName = "name")]
    public Name Name { get; set; }

    [XmlElement(ElementName = "status")]
    public GeekThingStatus Status { get; set; }
}

/// <summary>
/// Flags are 1 or 0; the priority is only given for wishlist items.
/// </summary>
[XmlRoot(ElementName = "status")]
public class GeekThingStatus
{
    [XmlAttribute(AttributeName = "own")]
    public int Own { get; set; }

    [XmlAttribute(AttributeName = "wishlist")]
    public int Wishlist { get; set; }

    [XmlAttribute(AttributeName = "wishlistpriority")]
    public int WishlistPriority { get; set; }
}
