/*
 * Lists four views; selecting one rebuilds the panel with one group per tier, either the view's
 * primary product or all HomeTiers when it has none. Each group is a heading and one check box per
 * preset file that the user may see. Checking a box checks access again, runs the tweak off the UI
 * thread and unchecks the box on denial, a nonzero exit code or an exception.
 */
using System.Windows;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using ZenriNix.Controls;
using ZenriNix.Models;
using ZenriNix.Services;

namespace ZenriNix.Views;

/// <summary>The tweak views: Creator Home groups the home tiers, each other view its primary product.</summary>
public partial class MainWindow : Window
{
    private static readonly string[] ViewKeys = ["Creator Home", "Graphics", "Network & Input", "CPU & Memory"];

    /// <summary>
    /// Read once at construction; every visibility and access check in this window goes through
    /// this object.
    /// </summary>
    private readonly DiscordAuthService _auth = AuthSessionProvider.GetInstance().Auth;

    public MainWindow()
    {
        InitializeComponent();
        ViewList.ItemsSource = ViewKeys;
        // Moving the selection from none to index 0 raises SelectionChanged, so the Creator Home
        // groups are built at start.
        ViewList.SelectedIndex = 0;
    }

    private void ViewList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        Groups.Children.Clear();
        // A view with a primary product, such as "Graphics" if GetPrimaryProductForView returns a
        // tier for it, gets just that group; a null result falls back to every home tier.
        var tiers = TierAccessService.GetPrimaryProductForView((string)ViewList.SelectedItem) is { } product
            ? [product]
            : TierAccessService.HomeTiers;
        foreach (var tier in tiers)
            AddGroup(tier);
    }

    private void AddGroup(ProductTier tier)
    {
        var label = TierAccessService.GetDisplayName(tier);
        Groups.Children.Add(new TextBlock { Text = label, Foreground = Brushes.White, FontSize = 18, Margin = new Thickness(0, 12, 0, 8) });
        // Files are filtered only by ShouldShowTweakInUi, so a listed tweak can still be refused
        // by CanAccessTweak when its box is checked.
        foreach (var file in TweakPresetCatalog.ResolvePresetFiles(tier).Where(f => TierAccessService.ShouldShowTweakInUi(_auth, f)))
        {
            var row = new CheckBox
            {
                Style = (Style)FindResource("TweakCheckBoxStyle"),
                Content = Path.GetFileNameWithoutExtension(TweakService.GetFileName(file)),
                Tag = TweakService.ReadTag(file),
            };
            TweakUi.SetTierLabel(row, label);
            // Each pass of the loop has its own row and file, so every box applies only its own
            // tweak.
            row.Checked += async (_, _) => await ApplyAsync(row, file);
            Groups.Children.Add(row);
        }
    }

    /// <summary>Applies a checked tweak; a denied, failed or erroring tweak is shown and unchecked.</summary>
    private async Task ApplyAsync(CheckBox row, string file)
    {
        if (!TierAccessService.CanAccessTweak(_auth, file))
        {
            MessageBox.Show(this, TierAccessService.GetAccessDeniedMessage(file), Title, MessageBoxButton.OK, MessageBoxImage.Information);
            row.IsChecked = false;
            return;
        }

        try
        {
            // Task.Run keeps the window responsive while the tweak runs; exit code 0 is the only
            // result that leaves the box checked.
            var exitCode = await Task.Run(() => TweakService.ApplyTweak(file));
            if (exitCode == 0)
                return;
            MessageBox.Show(this, $"{row.Content} ended with exit code {exitCode}.", Title, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, $"{row.Content} could not be applied: {ex.Message}", Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        // Reached after a nonzero exit code or a caught exception.
        row.IsChecked = false;
    }
}
