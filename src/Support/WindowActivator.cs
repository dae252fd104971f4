/*
 * Brings a WPF window to the front. The window is shown, restored and activated through WPF, and
 * then its native handle is restored and set as foreground. When no handle exists yet, that native
 * step waits for SourceInitialized.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
namespace Support;
internal static class WindowActivator
{
    private const int SwRestore = 9;
    [DllImport("user32.dll")]
    private static extern bool ShowWindow(nint hWnd, int nCmdShow);
    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(nint hWnd);
    public static void ActivateWindow(Window window) { window.Visibility = Visibility.Visible;window.WindowState = WindowState.Normal;window.ShowInTaskbar = true;window.Activate();
        // Until the native window exists, native activation is deferred to SourceInitialized.
        var handle = new WindowInteropHelper(window).Handle; if (handle != nint.Zero) { Activate(handle); return; }
        window.SourceInitialized += OnSourceInitialized;
    }
    /// <summary>
    /// Unsubscribing first makes each subscription activate only once.
    /// </summary>
    private static void OnSourceInitialized(object? sender, EventArgs _) { if (sender is not Window window) { return; }
        window.SourceInitialized -= OnSourceInitialized;
        Activate(new WindowInteropHelper(window).Handle);
    }
    /// <summary>
    /// A zero handle is ignored, and the Win32 return values are discarded, so failures are silent.
    /// </summary>
    private static void Activate(nint handle) { if (handle == nint.Zero){ return;} _ = ShowWindow(handle, SwRestore); _ = SetForegroundWindow(handle); }
}
