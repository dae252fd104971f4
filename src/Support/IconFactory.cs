using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Support;
/// <summary>
/// Brand artwork is not reproduced: every icon is a blank placeholder of the asked size.
/// </summary>
internal static class IconFactory
{
    public static UIElement BuildIcons8BrandContent(string name, Brush tint, double width, double height) => new Border { Width = width, Height = height };
}
