/*
 * Turns a tweak row's tag string into its subtitle through TweakDetailsParser for display; a
 * non-string value is passed on as null, and ConvertBack changes nothing.
 */
using System.Globalization;
using System.Windows.Data;
using ZenriNix.Services;

namespace ZenriNix.Controls;

/// <summary>The subtitle of a tweak row, from its tag.</summary>
public sealed class TweakSubtitleConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => TweakDetailsParser.GetSubtitleFromTag(value as string);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => Binding.DoNothing;
}
