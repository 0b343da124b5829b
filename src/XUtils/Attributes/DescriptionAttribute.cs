using System.Reflection;

namespace XUtils.Attributes;

/// <summary>
/// Name and description of an enum member as the pickers show it; Enable false hides the member.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DescriptionAttribute : Attribute
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public bool Enable { get; set; } = true;
}

public class AttributesUtils
{
    /// <summary>
    /// The DescriptionAttribute on the enum member given, or null.
    /// </summary>
    public static DescriptionAttribute? GetDescriptionAttribute(object value)
    {
        var field = value.GetType().GetField(value.ToString()!);
        return field?.GetCustomAttribute<DescriptionAttribute>();
    }
}
