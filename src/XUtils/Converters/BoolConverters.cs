using System.Globalization;

namespace XUtils.Converters;

/// <summary>
/// A switch's state as text: "Zapnuto" / "Vypnuto".
/// </summary>
public class BoolToStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is true ? "Zapnuto" : "Vypnuto";

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value as string == "Zapnuto";
}

/// <summary>
/// A switch's state as the colour of its thumb: on green, off red.
/// </summary>
public class BoolToColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is true ? Colors.MediumSpringGreen : Colors.Red;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
