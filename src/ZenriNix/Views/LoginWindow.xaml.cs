/*
 * Runs Discord sign-in from a button, saves the session and closes the dialog with a true result
 * when it succeeds; a refusal or an exception keeps the window open with a message and lets the
 * user retry.
 */
using System.Windows;

namespace ZenriNix.Views;

/// <summary>Discord sign-in; Cancel closes it with false.</summary>
public partial class LoginWindow : Window
{
    public LoginWindow()
    {
        InitializeComponent();
    }

    public bool LoginSucceeded { get; private set; }

    private async void SignIn_Click(object sender, RoutedEventArgs e)
    {
        // The button stays disabled while the sign-in is awaited, so a second click cannot start a
        // second sign-in; the success path returns before it is enabled again.
        SignInButton.IsEnabled = false;
        StatusText.Text = "Waiting for Discord in your browser...";
        try
        {
            var provider = AuthSessionProvider.GetInstance();
            if (await provider.Auth.SignInAsync())
            {
                provider.SaveSession();
                LoginSucceeded = true;
                DialogResult = true;
                return;
            }

            StatusText.Text = "Sign-in did not complete. Try again.";
        }
        catch (Exception ex)
        {
            StatusText.Text = "Sign-in failed: " + ex.Message;
        }

        SignInButton.IsEnabled = true;
    }
}
