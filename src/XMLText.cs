/*
 * Text node of the XML tree, such as the whitespace or text between tags; it is a leaf that stores
 * its string and parent and joins the parent's child list when created.
 */
using System.Collections.Generic;

[System.Serializable]
public class XMLText : IXMLNode
{
    protected string valueString;                    //文字列
    protected IXMLNode parentNode;                      //親ノード

    //コンストラクタ
    public XMLText(string text, IXMLNode parent)
    {
        this.valueString = text;
        this.parentNode = parent;

        if (parent != null)
        {
            parent.Children.Add(this);
        }
    }

    //エレメント名、文字列
    public string value {
        get { return valueString; }
        set { valueString = value; }
    }

    //ノードのタイプを返します（XMLNodeType.Textを返します）
    public XMLNodeType type {
        get { return XMLNodeType.Text; }
    }

    //親ノード
    public IXMLNode Parent {
        get { return parentNode; }
    }

    //子ノードリストは常に空のリストを返す、setしても無視される（テキストノードに子ノードは作成しない）
    public List<IXMLNode> Children {
        // A new empty list is returned on every read, so adding to it changes nothing and
        // recursive walks stop here.
        get { return new List<IXMLNode>(); }
        set { }
    }

    //属性リストは常に空のリストを返す、setしても無視される（テキストノードに属性は付かない）
    public List<XMLAttribute> Attributes {
        get { return new List<XMLAttribute>(); }
        set { }
    }

    // 出力用
    public override string ToString()
    {
        return this.valueString;
    }
}
