/*
 * A Viewbox that shows icon content built by IconFactory from IconName and the Stroke brush at 48
 * by 48, scaled uniformly. A change to either property and the Loaded event both call Rebuild,
 * which caches the last name and brush to skip identical rebuilds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static Support.IconFactory;
namespace ZenriNix.Controls;
public class Icons8Icon : Viewbox
{
    public static readonly DependencyProperty IconNameProperty = DependencyProperty.Register(nameof(IconName), typeof(string), typeof(Icons8Icon), new PropertyMetadata(string.Empty, OnVisualChanged));
    public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(nameof(Stroke), typeof(Brush), typeof(Icons8Icon), new PropertyMetadata(Brushes.White, OnVisualChanged));
    private Brush? _builtTint;
    private string _builtName = string.Empty;
    public Icons8Icon() { Stretch = Stretch.Uniform;
        SnapsToDevicePixels = true;
        UseLayoutRounding = true;
        RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.HighQuality);
        Loaded += (_, _) => Rebuild();
    }
    public string IconName { get => (string)GetValue(IconNameProperty); set => SetValue(IconNameProperty, value); }
    public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
    private static void OnVisualChanged(DependencyObject d, DependencyPropertyChangedEventArgs e){ if (d is Icons8Icon icon) { icon.Rebuild(); } }
    private void Rebuild()
    {
        // A null IconName is built as an empty name.
        var iconName = IconName ?? string.Empty;
        var tint = Stroke;
        // Names compare case-insensitively, so changing "Home" to "home" keeps the old child. A
        // missing child always forces a build.
        if (string.Equals(_builtName, iconName, StringComparison.OrdinalIgnoreCase) && Equals(_builtTint, tint) && Child is not null) { return; }
        _builtName = iconName;
        _builtTint = tint;
        Child = BuildIcons8BrandContent(iconName, tint, 48d, 48d);
    }
}
