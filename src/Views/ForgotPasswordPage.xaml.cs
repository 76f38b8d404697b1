/*
 * Handles a password-reset request screen. Submit_Clicked checks connectivity, logs an analytics
 * event and validates the entered email. It then shows a loader popup while the view model's
 * ResetPasswordAsync runs, and reports the outcome in an alert. On success the modal page is
 * closed. The email error label is shown on submit or when the field loses focus, and once visible
 * it is rechecked on every keystroke.
 */
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using CalnoRo.Helpers;
using CalnoRo.ViewModels;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : ContentPage
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();
        }

        async void Submit_Clicked(object sender, EventArgs e)
        {
            // The offline check comes first, so no analytics event or request is attempted without
            // a connection.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }
            try
            {
                Analytics.TrackEvent("Forgot Password Clicked", new Dictionary<string, string> {
                    { "Action", "Forgot Password" },
              });
                if (!string.IsNullOrEmpty(email.Text))
                {
                    if (AppHelpers.IsValidEmail(email.Text))
                    {
                        await Navigation.PushPopupAsync(new RCLoader());
                        // If the binding context is not a ForgotPasswordViewModel, this awaits a
                        // null task, which throws; the catch below closes the loader and alerts.
                        var res = await (BindingContext as ForgotPasswordViewModel)?.ResetPasswordAsync(email.Text);
                        // This pops every popup on the stack, not only the loader, and only when
                        // the stack is non-empty.
                        if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                        {
                            await Navigation.PopAllPopupAsync();
                        }
                        // A false result leaves the page open so the user can retry with the same
                        // or an edited address.
                        if (res)
                        {
                            await DisplayAlert(null, "Email sent successfully please check your email and try resetting your password.", "OK");
                            await Navigation.PopModalAsync();
                        }
                        else
                        {
                            await DisplayAlert(null, "Something went wrong please try again.", "OK");
                        }
                    }
                    else
                    {
                        emailErr.Text = "Invalid email!";
                        emailErr.IsVisible = true;
                    }
                }
                else
                {
                    emailErr.Text = "Email must not be empty!";
                    emailErr.IsVisible = true;
                }
            }
            catch (Exception)
            {
                // This is the same cleanup as the normal path, so the loader does not stay over
                // the page after a failure.
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await Navigation.PopAllPopupAsync();
                }
                await DisplayAlert(null, "Something went wrong please try again.", "OK");
            }
        }

        void Back_Tapped(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopModalAsync();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnAppearing()
        {
            Content = originalContent;
            base.OnAppearing();
        }

        void email_Unfocused(object sender, FocusEventArgs e)
        {
            Show_HideEmailError();
        }

        void Email_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Errors are not raised while typing. The check only runs here once an error is
            // already showing, so the error can clear as the address becomes valid.
            if (emailErr.IsVisible)
            {
                Show_HideEmailError();
            }
        }
        void Show_HideEmailError()
        {
            // With empty text the error's visibility is left unchanged, so a message set by submit
            // stays up until text is entered.
            if (!string.IsNullOrEmpty(email.Text))
            {
                // This trims and ignores case, matching against AppConstants.RegExp_Email rather
                // than the AppHelpers.IsValidEmail used on submit. It changes only visibility,
                // never emailErr.Text, so the last message set is what shows.
                emailErr.IsVisible = !Regex.IsMatch(email.Text.Trim(), AppConstants.RegExp_Email, RegexOptions.IgnoreCase);
            }
        }
    }
}
