/*
 * Element node of the parsed XML tree: it holds its tag name in value, its attributes, its child
 * nodes and a parent link, and each constructor attaches the new node to its parent's child list.
 */
using System.Collections.Generic;

[System.Serializable]
public class XMLElement : IXMLNode
{
    protected string valueString;                       //文字列
    protected IXMLNode parentNode;                      //親ノード
    protected List<IXMLNode> childList;                 //子ノードリスト
    protected List<XMLAttribute> attributeList;         //属性リスト

    //コンストラクタ（引数がnullはNG）
    public XMLElement(string name, IXMLNode parent, List<IXMLNode> children, List<XMLAttribute> attributes)
    {
        // The given lists are stored as they are, so later changes the caller makes to them show
        // up in this element.
        this.valueString = name;
        this.parentNode = parent;
        this.childList = children;
        this.attributeList = attributes;

        // Because each node registers itself, a parser only has to create nodes in document order;
        // the parent's Children must already be a list.
        if (parent != null)
        {
            parent.Children.Add(this);
        }
    }

    //コンストラクタ（引数：属性リストがnullOK）
    public XMLElement(string name, IXMLNode parent, List<IXMLNode> children)
    {
        this.valueString = name;
        this.parentNode = parent;
        this.childList = children;
        this.attributeList = new List<XMLAttribute>();

        if (parent != null)
        {
            parent.Children.Add(this);
        }
    }

    //コンストラクタ（引数：属性リスト、子ノードがnullOK）
    public XMLElement(string name, IXMLNode parent)
    {
        this.valueString = name;
        this.parentNode = parent;
        this.childList = new List<IXMLNode>();
        this.attributeList = new List<XMLAttribute>();

        if (parent != null)
        {
            parent.Children.Add(this);
        }
    }

    /// <summary>
    /// Holds the tag name, which XMLParserIf joins with slashes to build lookup paths.
    /// </summary>
    public string value {
        get { return valueString; }
        set { valueString = value; }
    }

    //ノードのタイプを返します（XMLNodeType.Elementを返します）
    public XMLNodeType type {
        get { return XMLNodeType.Element; }
    }

    //親ノード
    public IXMLNode Parent {
        get { return parentNode; }
    }

    //子ノードリスト
    public List<IXMLNode> Children {
        get { return childList; }
        set { childList = value; }
    }

    //属性リスト
    public List<XMLAttribute> Attributes {
        get { return attributeList; }
        set { attributeList = value; }
    }
}
