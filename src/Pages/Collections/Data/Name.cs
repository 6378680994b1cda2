/*
 * Maps a name XML element: its sortindex attribute and its text content.
 */
using System.Xml.Serialization;

namespace QuaroZo.Client.Pages.Collections.Data;

[XmlRoot(ElementName = "name")]
public class Name
{
    [XmlAttribute(AttributeName = "sortindex")]
    public int Sortindex { get; set; }

    [XmlText]
    public string Text { get; set; }
}
