/*
 * Picks a startup path from the command-line arguments. Two case-insensitive flags run
 * console-only modes that print lines and return without creating any WPF objects. Otherwise it
 * builds the App, loads its markup, and hands it to Run. Run initializes the auth session, shows a
 * modal login when no authenticated session exists, then shows the main window and enters the
 * message loop.
 */
using System.Windows;
using ZenriNix.Views;
using Resources;
using Support;

namespace ZenriNix;

public static class AppBootstrap
{
    [STAThread]
    public static void Main(string[] args)
    {
        if (args.Contains(StringTable.GetString13(), StringComparer.OrdinalIgnoreCase))
        {
            foreach (string line in Listing.VerifyLogic())
            {
                Console.WriteLine(line);
            }

            return;
        }

        if (args.Contains(StringTable.GetString14(), StringComparer.OrdinalIgnoreCase))
        {
            // The same printed lines are passed back to the overload below, so the exit code
            // judges exactly what was written to the console.
            IReadOnlyList<string> lines = Validator.Evaluate();
            foreach (string line in lines)
            {
                Console.WriteLine(line);
            }

            // The process exits with 0 only when the printed lines pass the check, and with 1
            // otherwise.
            Environment.ExitCode = Validator.Evaluate(lines) ? 0 : 1;
            return;
        }

        try
        {
            App app = new App();
            WpfPackUri.LoadComponent(
                app,
                WpfPackUri.LooseApp,
                WpfPackUri.PackApp,
                WpfPackUri.AsmApp,
                WpfPackUri.HintApp);
            // Explicit shutdown keeps closing the login dialog from ending the application before
            // the main window exists.
            app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Run(app);
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                StringTable.GetString15() + ex.Message + StringTable.GetString3() + ex.StackTrace,
                StringTable.GetString16(),
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            Environment.ExitCode = 1;
        }
    }

    private static void Run(App app)
    {
        // Blocks this STA thread until initialization completes, so GetSession below reads the
        // initialized state.
        AuthSessionProvider.GetInstance().InitializeAsync().GetAwaiter().GetResult();

        if (!AuthSessionProvider.GetInstance().GetSession().IsAuthenticated)
        {
            LoginWindow login;
            try
            {
                login = new LoginWindow();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    StringTable.GetString17() + ex.Message,
                    StringTable.GetString16(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                app.Shutdown();
                return;
            }

            bool? r = login.ShowDialog();
            // Both a true dialog result and LoginSucceeded are required, so a cancelled or failed
            // login ends the app.
            if (r != true || !login.LoginSucceeded)
            {
                app.Shutdown();
                return;
            }
        }

        MainWindow win;
        try
        {
            win = new MainWindow();
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                StringTable.GetString18() + ex.Message,
                StringTable.GetString16(),
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            app.Shutdown();
            return;
        }

        app.MainWindow = win;
        // Closing the main window now ends the app, which makes app.Run return.
        app.ShutdownMode = ShutdownMode.OnMainWindowClose;
        win.Show();
        WindowActivator.ActivateWindow(win);
        app.Run();
    }
}
