using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using ZenriNix.Views;
using Resources;
using WpfControls = System.Windows.Controls;

namespace ZenriNix;

public class App : Application, IStyleConnector
{
    private const string AppUserModelId = "Galnolio.GalnolioTweaks";
    private bool _contentLoaded;

    [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
    private static extern int SetCurrentProcessExplicitAppUserModelID(string appId);

    public App()
    {
        try
        {
            _ = SetCurrentProcessExplicitAppUserModelID(StringTable.GetString1());
        }
        catch
        {
        }

        DispatcherUnhandledException += App_DispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
    }

    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        if (e.ExceptionObject is Exception ex)
        {
            try
            {
                MessageBox.Show(StringTable.GetString2() + ex.Message + StringTable.GetString3() + ex.StackTrace, StringTable.GetString4(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch
            {
            }
        }
    }

    private void TaskScheduler_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        e.SetObserved();
        try
        {
            Exception? ex = e.Exception?.GetBaseException();
            string msg = ex == null
                ? e.Exception?.ToString() ?? StringTable.GetString5()
                : ex.Message + StringTable.GetString3() + ex.StackTrace;
            Dispatcher.Invoke(() => MessageBox.Show(msg, StringTable.GetString346(), MessageBoxButton.OK, MessageBoxImage.Error));
        }
        catch
        {
            try
            {
                MessageBox.Show(e.Exception?.ToString() ?? StringTable.GetString6(), StringTable.GetString7());
            }
            catch
            {
            }
        }
    }

    private void TweakCheckBoxChrome_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton != MouseButton.Left)
        {
            return;
        }

        if (e.OriginalSource is not DependencyObject origin)
        {
            return;
        }

        if (sender is not WpfControls.Border { TemplatedParent: WpfControls.CheckBox chk })
        {
            return;
        }

        if (IsDescendantOfNamedElement(origin, StringTable.GetString8()))
        {
            return;
        }

        if (!IsDescendantOfNamedElement(origin, StringTable.GetString9()))
        {
            return;
        }

        e.Handled = true;

        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
        {
            TweakDetailsWindow w = new(chk)
            {
                Owner = Current.MainWindow,
            };
            _ = w.ShowDialog();
        }));
    }

    private static bool IsDescendantOfNamedElement(DependencyObject leaf, string name)
    {
        for (DependencyObject? d = leaf; d != null; d = VisualTreeHelper.GetParent(d))
        {
            if (d is FrameworkElement fe && fe.Name == name)
            {
                return true;
            }
        }

        return false;
    }

    private void App_DispatcherUnhandledException(
        object sender,
        System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        MessageBox.Show(StringTable.GetString10()
            + e.Exception.Message
            + StringTable.GetString3()
            + e.Exception.StackTrace, StringTable.GetString11(), MessageBoxButton.OK, MessageBoxImage.Error);
        e.Handled = true;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "10.0.9.0")]
    public void InitializeComponent()
    {
        if (_contentLoaded)
        {
            return;
        }

        _contentLoaded = true;
        Uri resourceLocater = new Uri(StringTable.GetString12(), UriKind.Relative);
        LoadComponent(this, resourceLocater);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "10.0.9.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IStyleConnector.Connect(int connectionId, object target)
    {
        #pragma warning disable CS8631

        if (connectionId == 1)
        {
            ((WpfControls.Border)target).PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.TweakCheckBoxChrome_PreviewMouseLeftButtonDown);
        }

        #pragma warning restore CS8631
    }

    [STAThread]
    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "10.0.9.0")]
    public static void Main()
    {
        App app = new App();
        app.InitializeComponent();
        app.Run();
    }
}
