using System.Windows;
using Resources;

namespace ZenriNix;

/// <summary>The forms in which the compiled App.xaml can be addressed, tried in order.</summary>
public static class WpfPackUri
{
    private static readonly System.Reflection.AssemblyName Assembly = typeof(App).Assembly.GetName();

    public static Uri LooseApp { get; } = new("App.xaml", UriKind.Relative);

    public static Uri PackApp { get; } = new($"/{Assembly.Name};component/App.xaml", UriKind.Relative);

    public static Uri AsmApp { get; } = new($"/{Assembly.Name};v{Assembly.Version};component/App.xaml", UriKind.Relative);

    /// <summary>The locator that App.InitializeComponent uses.</summary>
    public static Uri HintApp { get; } = new(StringTable.GetString12(), UriKind.Relative);

    /// <summary>Loads App.xaml into the app from the first URI that works; throws when none does.</summary>
    public static void LoadComponent(Application app, params Uri[] uris)
    {
        var errors = new List<Exception>();
        foreach (var uri in uris)
        {
            try
            {
                Application.LoadComponent(app, uri);
                return;
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }

        throw new AggregateException("App.xaml could not be loaded.", errors);
    }
}
