using System.Windows;
using System.Windows.Controls;
using ZenriNix.Controls;
using ZenriNix.Services;

namespace ZenriNix.Views;

/// <summary>The details of one tweak row: its title, tier, subtitle, About and Why.</summary>
public partial class TweakDetailsWindow : Window
{
    public TweakDetailsWindow(CheckBox tweak)
    {
        InitializeComponent();
        var title = tweak.Content as string;
        var (about, subtitle, why) = TweakDetailsParser.Parse(tweak.Tag as string, title);
        TitleText.Text = title;
        TierText.Text = TweakUi.GetTierLabel(tweak);
        SubtitleText.Text = subtitle;
        AboutText.Text = about;
        WhyText.Text = why;
    }
}
