using System.Xml.Serialization;

namespace QuaroZo.Client.Pages.Collections.Data;

/// <summary>
/// A collection export of BoardGameGeek's XML API 2.
/// </summary>
[XmlRoot(ElementName = "items")]
public class RootGeekData
{
    [XmlAttribute(AttributeName = "totalitems")]
    public int Totalitems { get; set; }

    [XmlElement(ElementName = "item")]
    public List<GeekThing> Item { get; set; } = [];
}
