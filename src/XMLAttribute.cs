// XMLのattribute構造体
[System.Serializable]
public struct XMLAttribute
{
    // 定数：コメント文字
    private const string m_ConstCOMMENTS = "//*";

    // Xmlで設定されているキー名
    public string name;
    // Xmlで設定されている値
    public string value;

    public XMLAttribute(string name, string value)
    {
        this.name = name;
        // A struct must have every field assigned before an instance method such as
        // RemoveCommensts can be called on it.
        this.value = string.Empty;
        this.value = RemoveCommensts(value);
    }

    public XMLAttribute(string name)
    {
        this.name = name;
        this.value = string.Empty;
    }

    public override string ToString()
    {
        return this.value;
    }

    // 指定文字以降のコメントを取り除く
    private string RemoveCommensts(string InString)
    {
        int index = InString.IndexOf(m_ConstCOMMENTS);
        if (index > -1)
        {
            InString = InString.Remove(index);
        }
        return InString;
    }
}
