/*
 * XML text to node tree: XMLParser hands the reading to System.Xml's XmlReader and builds an
 * XMLElement for each element (with its attributes) and an XMLText for each run of text, line
 * breaks between tags included, in document order under their parents.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

// ノードのタイプ
public enum XMLNodeType
{
    Element,
    Text
}

// XMLElement / XMLText の共通インターフェース
public interface IXMLNode
{
    string value { get; set; }
    XMLNodeType type { get; }
    IXMLNode Parent { get; }
    List<IXMLNode> Children { get; set; }
    List<XMLAttribute> Attributes { get; set; }
}

/// <summary>
/// Holds one XML string; each call to Parse makes a new XmlReader over it, so Parse can be called
/// again and reads from the start each time.
/// </summary>
public class XMLParser
{
    private string xmlString;

    public XMLParser(string xmlString)
    {
        this.xmlString = xmlString;
    }

    // ルート要素を返す（XMLとして読めない場合はnull）
    public XMLElement Parse()
    {
        XMLElement root = null;
        // current is the element that later nodes are created under; while it is null, text is
        // skipped.
        IXMLNode current = null;
        try
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlString)))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Read before the attribute loop, because MoveToNextAttribute leaves
                            // the reader on an attribute, where IsEmptyElement would no longer
                            // describe the element.
                            bool isEmpty = reader.IsEmptyElement;
                            XMLElement element = new XMLElement(reader.Name, current);
                            while (reader.MoveToNextAttribute())
                            {
                                element.Attributes.Add(new XMLAttribute(reader.Name, reader.Value));
                            }
                            // The first element read is the root; XmlReader throws XmlException at
                            // a second top-level element, so Parse then returns null.
                            if (root == null)
                            {
                                root = element;
                            }
                            // A self-closing tag such as <a/> gives no EndElement, so it must not
                            // become current, or the parent's EndElement would pop one level too
                            // few.
                            if (isEmpty == false)
                            {
                                current = element;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            // XmlReader reports EndElement only for an element it opened, so
                            // current is not null here.
                            current = current.Parent;
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                        case XmlNodeType.Whitespace:
                        case XmlNodeType.SignificantWhitespace:
                            if (current != null)
                            {
                                new XMLText(reader.Value, current);
                            }
                            break;
                    }
                }
            }
        }
        catch (XmlException)
        {
            // Malformed input ends here, and any tree built so far is dropped.
            return null;
        }
        return root;
    }
}
