namespace XUtils.Others;

/// <summary>
/// A block of information (header and name/value rows) shown by InfoBlockUni.
/// </summary>
public class InfoBlockUniData
{
    public string Header { get; set; } = string.Empty;
    public List<InfoBlockUniItem> Items { get; set; } = new();
}

public class InfoBlockUniItem
{
    public enum EnShowType { Left, Center }
    public enum EnValueType { Text, Link }

    public string Name { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
    public EnShowType ShowType { get; set; }
    public EnValueType ValueType { get; set; }
}
