/*
 * Maps a bound boolean to one of two brushes for one-way bindings. Only a boxed true gives
 * TrueValue; false, null or any other value gives FalseValue.
 */
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace HanumanInstitute.Avalonia;

public class BooleanToBrushConverter : IValueConverter
{
    public IBrush? TrueValue { get; set; }
    public IBrush? FalseValue { get; set; }

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? TrueValue : FalseValue;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
