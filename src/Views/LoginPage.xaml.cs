/*
 * Handles a login screen: it checks the email and password entries, shows inline error labels, and
 * on valid input shows a loader popup, calls SignIn on the page's LoginViewModel binding context,
 * then opens the dashboard or shows an error alert. Other handlers open the sign-up and
 * forgot-password pages modally, go back, toggle password masking, and hide or recheck the error
 * labels as the user types or leaves the email field. Loaders are closed only when the popup stack
 * is not empty, both after sign-in and after an exception.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalnoRo.ViewModels;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;
using CalnoRo.Helpers;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Plugin.Connectivity;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            try
            {
                // Creates the named controls (email, pwd, emailErr, passErr, pwdIcon) that every
                // handler below reads; a failure is shown as an alert instead of being thrown.
                InitializeComponent();
            }
            catch (Exception exception)
            {
                DisplayAlert("", exception.Message, "OK");
            }
        }

        /// <summary>
        /// Return to previous page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Back_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The returned task is not awaited, so the catch only sees exceptions thrown
                // before the task is returned.
                Navigation.PopModalAsync();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        /// <summary>
        /// Direct to signup page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SignUpClicked(object sender, EventArgs e)
        {
            try
            {
                // Records which page was opened, then pushes sign-up without animation.
                Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> { { "Pages", "SignUp Page" } });
                Navigation.PushModalAsync(new SignUpPage(), false);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }

        async void Login_Clicked(object sender, EventArgs e)
        {

            #region connectivty check
            // The connection check runs before validation, so no error label changes while
            // offline.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }
            #endregion
            try
            {
                // There are four branches: empty email, empty password with a format check on the
                // email, both filled with a valid email (the only path that signs in), or an
                // invalid email alone. For example, email "a@b" with password "x" reaches the last
                // branch if IsValidEmail rejects it, so only "Invalid email!" shows.
                if (string.IsNullOrEmpty(email.Text))
                {
                    emailErr.Text = "Email must not be empty!";
                    emailErr.IsVisible = true;
                    if (string.IsNullOrEmpty(pwd.Text))
                    {
                        passErr.IsVisible = true;
                        passErr.Text = "Password must not be empty!";
                    }
                    else
                        passErr.IsVisible = false;
                }
                else if (string.IsNullOrEmpty(pwd.Text))
                {
                    passErr.IsVisible = true;
                    passErr.Text = "Password must not be empty!";
                    if (string.IsNullOrEmpty(email.Text))
                    {
                        emailErr.Text = "Email must not be empty!";
                        emailErr.IsVisible = true;
                    }
                    else if (!AppHelpers.IsValidEmail(email.Text))
                    {
                        emailErr.Text = "Invalid email!";
                        emailErr.IsVisible = true;
                    }
                    else
                        emailErr.IsVisible = false;
                }
                else if (AppHelpers.IsValidEmail(email.Text))
                {
                    // Recomputes the email label with the AppConstants regex, which is separate
                    // from the AppHelpers.IsValidEmail check above.
                    Show_HideEmailError();
                    if (passErr.IsVisible)
                        passErr.IsVisible = false;
                    if (emailErr.IsVisible)
                        email.IsVisible = false;
                    // The loader stays open while SignIn is awaited and is removed by the
                    // stack-count check below.
                    await Navigation.PushPopupAsync(new RCLoader(), true);
                    // Only the trimmed password is passed; the boolean result picks between the
                    // dashboard and the error alert.
                    var res = await (BindingContext as LoginViewModel)?.SignIn(pwd.Text.Trim());
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                        await Navigation.PopAllPopupAsync(true);
                    if (res)
                    {
                        // The tracked event includes the entered email text.
                        Analytics.TrackEvent("Login Clicked", new Dictionary<string, string> { { "Action", "Login Email: " + email.Text } });
                        await Navigation.PushModalAsync(new NewDashboard(), false);
                    }
                    else
                        await DisplayAlert("Error", "Incorrect email or password. Please try again.", "OK");
                }
                else
                {
                    emailErr.Text = "Invalid email!";
                    emailErr.IsVisible = true;
                }
            }
            catch (Exception error)
            {
                // A failure after the loader was pushed closes it before the message shows.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    await Navigation.PopAllPopupAsync(true);
                // Runs after any open loader is closed, so the alert is not hidden behind it.
                await DisplayAlert("Error", error.Message, "OK");
            }
        }

        /// <summary>
        /// Redirect to forgot page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void ForgotPwd_Tappped(object sender, EventArgs e)
        {
            // Opens a web view titled "Forgot Password" on a fixed address, with the remaining
            // arguments passed as given.
            await Navigation.PushModalAsync(new WebViewPage("Forgot Password", "https://www.app.accounts-portal.example/users/password/new?source=runcation", 0, "", true), false);
        }

        private void email_Unfocused(object sender, FocusEventArgs e)
        {
            Show_HideEmailError();
        }

        private void Email_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Rechecks only while the error is showing, so typing alone never reveals the error
            // before a login attempt or a focus change.
            if (emailErr.IsVisible)
            {
                Show_HideEmailError();
            }
        }
        private void Show_HideEmailError()
        {
            // An empty email leaves the label as it is; otherwise the trimmed text is matched
            // case-insensitively and a match hides the label.
            if (!string.IsNullOrEmpty(email.Text))
                emailErr.IsVisible = !Regex.IsMatch(email.Text.Trim(), AppConstants.RegExp_Email, RegexOptions.IgnoreCase);
        }

        void ShowPwd_Tapped(object sender, EventArgs e)
        {
            // Flips the masking and swaps the icon, so "hidepassword" shows while the text is
            // visible and "showpassword" while it is masked.
            if (pwd.IsPassword)
            {
                pwd.IsPassword = !pwd.IsPassword;
                pwdIcon.Source = "hidepassword";
            }
            else
            {
                pwdIcon.Source = "showpassword";
                pwd.IsPassword = !pwd.IsPassword;
            }

        }

        private void pwd_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit hides the password error, which shows again only on the next login attempt.
            if (passErr.IsVisible)
                passErr.IsVisible = !passErr.IsVisible;
        }
    }
}
