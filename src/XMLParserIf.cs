/*
 * Base for XML data readers: Parse turns the text into a tree with XMLParser, then walks it once
 * and indexes every element by its upper-cased slash path, so subclasses can fetch elements and
 * attribute values by path. Parse has to run before any getter, since the index dictionaries exist
 * only after it. Missing elements or attributes come back as null or as sentinel minimum values
 * instead of throwing, while numbers that are present but malformed throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class XMLParserIf
{
    protected const string m_ConstSLASH = "/";

    private XMLElement                      m_ElementRoot;          // XML root要素
    protected Dictionary<string, XMLElement>  m_DircyElementAll;      // XML要素：全要素登録用
    protected Dictionary<string, XMLElement>  m_DircyElementRootLayer;   // XML要素：ルート直下の要素のみ登録用。

    // コンストラクタ
    protected XMLParserIf()
    { }

    // パース
    protected void Parse(string InXMLString)
    {
        XMLParser myParser = new XMLParser(InXMLString);
        m_ElementRoot = myParser.Parse();

        m_DircyElementAll      = new Dictionary<string, XMLElement>();
        m_DircyElementRootLayer = new Dictionary<string, XMLElement>();

        // A null root makes ClearAll drop the new full index and the root, leaving both null.
        if (m_ElementRoot != null)
        {
            // 子ノードを検索
            SearchElement(m_ElementRoot);
        }
        else
        {
            ClearAll();
        }
    }

    // ルートからのパスでキーを作成
    private string MakeKey(IXMLNode InElement)
    {
        // The root's own name is left out of every path except its own: with root <data> holding
        // shop, which holds item, the item key is "shop/item", a direct child of the root is just
        // "shop", and the root itself is "data".
        string stringKey = InElement.value;
        IXMLNode node = InElement.Parent;

        while (node != null && (node != m_ElementRoot))
        {
            stringKey = node.value + XMLParserIf.m_ConstSLASH + stringKey;
            node = node.Parent;
        }

        return stringKey;
    }

    // 検知対象の要素のみ登録する
    private void SearchElement(IXMLNode InElement)
    {
        // Element/Text（改行など）どちらのタイプか判定
        XMLElement elementCast = InElement as XMLElement;
        if (elementCast != null)
        {
            // Keys are stored upper-cased so paths match regardless of case in the file; two
            // sibling <item> tags under shop both give "SHOP/ITEM", so only the first is kept and
            // the second is logged.
            string stringKey = MakeKey(elementCast);
            if (!m_DircyElementAll.ContainsKey(stringKey.ToUpper()))
            {
                m_DircyElementAll.Add(stringKey.ToUpper(), elementCast);
            }
            else
            {
                Debug.LogError("XMLParserIf.SearchElement - Redundant key : " + stringKey);
            }
        }

        // 子ノード
        for (int i = 0; i < InElement.Children.Count; i++)
        {
            // This is true only for the root's children; text nodes leave elementCast null, so
            // they never match.
            if (elementCast == m_ElementRoot)
            {
                XMLElement childElement = InElement.Children[i] as XMLElement;
                if (childElement != null)
                {
                    string stringKey = MakeKey(childElement);
                    if (!m_DircyElementRootLayer.ContainsKey(stringKey.ToUpper()))
                    {
                        m_DircyElementRootLayer.Add(stringKey.ToUpper(), childElement);
                    }
                    else
                    {
                        Debug.LogError("XMLParserIf.SearchElement - Redundant key : " + stringKey);
                    }
                }
            }
            // Depth-first recursion over all children, text nodes included; text nodes add nothing
            // because their child list is empty.
            SearchElement(InElement.Children[i]);
        }
    }

    // Integerへ変換
    protected int ToINT(string InValue)
    {
        // int.Parse throws on empty, non-numeric or out-of-range text, and nothing here provides a
        // fallback.
        return int.Parse(InValue);
    }

    // Longへ変換
    protected long ToLONG(string InValue)
    {
        return long.Parse(InValue);
    }

    // Floatへ変換
    protected float ToFLOAT(string InValue)
    {
        // Read with the invariant culture, so "1.5" is read the same whatever the device settings.
        return float.Parse(InValue, System.Globalization.CultureInfo.InvariantCulture);
    }

    // クリア
    protected void ClearAll()
    {
        if (m_DircyElementAll != null)
        {
            m_DircyElementAll.Clear();
            m_DircyElementAll = null;
        }

        m_ElementRoot = null;
    }

    // Xmlの先頭要素を取得
    protected XMLElement GetRootElement()
    {
        return m_ElementRoot;
    }

    // 要素キーから、XMLElementを取得
    protected XMLElement GetElement(string InKeyElement)
    {
        XMLElement element = null;

        // Lookup is an exact match, so the key must already be upper-cased, such as "SHOP/ITEM",
        // because SearchElement stored it that way.
        if (m_DircyElementAll.TryGetValue(InKeyElement, out element))
        {
            return element;
        }

        return null;
    }

    // <要素 属性に対応したヴァリュー値>をstring型で返す
    protected List<string> GetAttributeListSTRING(string InKeyElement)
    {
        List<string> list = null;
        List<XMLAttribute> listAttr = GetAttributeList(InKeyElement);
        if (listAttr != null)
        {
            list = new List<string>();

            foreach (XMLAttribute attr in listAttr)
            {
                list.Add(attr.value);
            }
        }
        return list;
    }

    // <要素>を返す
    protected List<XMLAttribute> GetAttributeList(string InKeyElement)
    {
        XMLElement element = GetElement(InKeyElement);
        if (element != null)
        {
            return element.Attributes;
        }
        else
        {
            return null;
        }
    }

    // <要素 属性に対応したヴァリュー値>をstring型で返す
    protected string GetAttributeSTRING(string InKeyElement, string InKeyAttribute)
    {
        List<XMLAttribute> listAttr = GetAttributeList(InKeyElement);
        if (listAttr != null)
        {
            foreach (XMLAttribute attr in listAttr)
            {
                // Attribute names are compared case-sensitively, and the first matching attribute
                // wins.
                if (attr.name == InKeyAttribute)
                {
                    return attr.value;
                }
            }
            return null;
        }
        return null;
    }

    // <要素 属性に対応したヴァリュー値>をint型で返す
    protected int GetAttributeINT(string InKeyElement, string InKeyAttribute)
    {
        string stringValue = GetAttributeSTRING(InKeyElement, InKeyAttribute);
        if (stringValue != null)
        {
            return ToINT(stringValue);
        }
        // A missing element or attribute gives int.MinValue + 1 as a not-found marker rather than
        // an exception.
        return int.MinValue + 1;
    }

    // <要素 属性に対応したヴァリュー値>をlong型で返す
    protected long GetAttributeLONG(string InKeyElement, string InKeyAttribute)
    {
        string stringValue = GetAttributeSTRING(InKeyElement, InKeyAttribute);
        if (stringValue != null)
        { 
            return ToLONG(stringValue);
        }
        return long.MinValue + 1;
    }

    // <要素 属性に対応したヴァリュー値>をfloat型で返す
    protected float GetAttributeFLOAT(string InKeyElement, string InKeyAttribute)
    {
        string stringValue = GetAttributeSTRING(InKeyElement, InKeyAttribute);
        if (stringValue != null)
        {
            return ToFLOAT(stringValue);
        }
        return float.MinValue;
    }
}
