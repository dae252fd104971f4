/*
 * Declares a TierLabel string attached property, empty by default and with no change callback,
 * plus its static get and set accessors.
 */
using System.Windows;
namespace ZenriNix.Controls;
public static class TweakUi { public static readonly DependencyProperty TierLabelProperty = DependencyProperty.RegisterAttached("TierLabel", typeof(string), typeof(TweakUi), new PropertyMetadata(string.Empty));public static void SetTierLabel(DependencyObject element, string value) => element.SetValue(TierLabelProperty, value);public static string GetTierLabel(DependencyObject element) => (string)element.GetValue(TierLabelProperty); }
