/*
 * Validates the sign-up form on this page and, once it passes, hands sign-up to the bound
 * SignUpViewModel behind a loading popup, then opens the dashboard or shows the returned message.
 * SignUp_Clicked checks the email, password and name in a fixed nested order, and every failing
 * branch still re-checks the other fields so that all of their errors show at once. The emailErr,
 * pwdMinSizeLbl and nameErr labels are shared with the focus and text-changed handlers, which hide
 * or refresh those errors while the user edits. Other handlers return to StartPage by replacing
 * the main page, open the legal pages modally and toggle password masking.
 */
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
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
    public partial class SignUpPage : ContentPage
    {
        /// <summary>
        /// Reads and writes the name entry's text directly, with no backing field, so a value set
        /// here appears in the uname field.
        /// </summary>
        public string UserName { get => uname.Text; set => uname.Text = value; }
       public SignUpPage()
        {
            InitializeComponent();
        }

        async void SignUp_Clicked(object sender, EventArgs e)
        {
            // Without a connection nothing is validated or sent; the user sees the alert and the
            // page's OnAppearing logic is run again by a direct call.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                this.OnAppearing();
            }
            else
            {
                try
                {
                    // The password label starts red for this attempt and only turns gray again
                    // when every check passes.
                    pwdMinSizeLbl.TextColor = Color.Red;
                    // The checks run in this order: email non-empty, password non-empty, name
                    // non-empty, email valid, password length; the first one that fails picks the
                    // else branch that shows the errors.
                    if (!string.IsNullOrEmpty(email.Text))
                    {
                        // The analytics event is sent only when an email was entered, and it
                        // includes that email.
                        Analytics.TrackEvent("SignUp clicked", new Dictionary<string, string> { { "Email", email.Text ?? "" } });

                        if (!string.IsNullOrEmpty(pwd.Text))
                        {
                            if (!string.IsNullOrEmpty(uname.Text))
                            {
                                if (AppHelpers.IsValidEmail(email.Text))
                            {
                                // Length over 5 means at least 6 characters: "abcde" (5) fails,
                                // "abcdef" (6) passes.
                                if (pwd.Text.Length > 5)
                                {
                                        nameErr.IsVisible = false;
                                        emailErr.IsVisible = false;
                                    pwdMinSizeLbl.IsVisible = false;
                                    pwdMinSizeLbl.TextColor = Color.Gray;

                                    //show loader
                                    await Navigation.PushPopupAsync(new RCLoader(), true);
                                    
                                    // If the binding context is not a SignUpViewModel, context is
                                    // null and the call throws; the catch then closes the loader
                                    // and shows the exception message.
                                    var context = BindingContext as SignUpViewModel;
                                       var res = await context.SignUp();

                                        // The loader is closed only if a popup is still on the
                                        // stack, before any result is shown.
                                        if(PopupNavigation.Instance.PopupStack.Count > 0)
                                            await Navigation.PopAllPopupAsync(true);

                                        // A null or empty result counts as failure and gets the
                                        // generic retry message.
                                        if (!string.IsNullOrEmpty(res))
                                        {
                                            // Only this exact text opens the dashboard; any other
                                            // non-empty result is shown to the user as the alert
                                            // message.
                                            if(res == "Sign up successful")
                                            {
                                                await Navigation.PushModalAsync(new NewDashboard(), false);

                                            }
                                            else
                                            {
                                                await DisplayAlert(null, res, "OK");
                                            }
                                            
                                        }
                                        else
                                            await DisplayAlert(null, "Unable to sign-up. Please try again later.", "OK");
                                }
                                else
                                {
                                    // Reached when every field is non-empty and the email is valid
                                    // but the password is 5 characters or fewer.
                                    pwdMinSizeLbl.IsVisible = true;
                                    pwdMinSizeLbl.Text = "Password must have atleast 6 characters!";
                                    if (!string.IsNullOrEmpty(email.Text))
                                    {
                                        if (AppHelpers.IsValidEmail(email.Text))
                                        {
                                            emailErr.IsVisible = false;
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
                                        if (string.IsNullOrEmpty(uname.Text))
                                        {
                                            nameErr.IsVisible = true;
                                            nameErr.Text = "Name must not be empty!";
                                        }
                                        else
                                            nameErr.IsVisible = false;
                                }
                            }
                            else
                            {
                                // Reached when the email, password and name are all non-empty but
                                // AppHelpers.IsValidEmail rejects the email.
                                emailErr.Text = "Invalid email!";
                                emailErr.IsVisible = true;
                                     if (string.IsNullOrEmpty(pwd.Text))
                                    {
                                         pwdMinSizeLbl.IsVisible = true;
                                        pwdMinSizeLbl.Text = "Password must not be empty!";
                                    }
                                     else if (pwd.Text.Length < 6)
                                    {
                                         pwdMinSizeLbl.IsVisible = true;
                                        pwdMinSizeLbl.Text = "Password must have atleast 6 characters!";
                                    }
                                    else
                                        pwdMinSizeLbl.IsVisible = false;

                                    if (string.IsNullOrEmpty(uname.Text))
                                    {
                                        nameErr.IsVisible = true;
                                        nameErr.Text = "Name must not be empty!";
                                    }
                                    else
                                        nameErr.IsVisible = false;
                                }
                            }
                            else
                            {
                                    // Reached when the email and password are non-empty but the
                                    // name is empty; the email is still checked for validity and
                                    // the password for length.
                                    nameErr.IsVisible = true;
                                    nameErr.Text = "Name must not be empty!";

                                    if (!string.IsNullOrEmpty(email.Text))
                                    {
                                        if (AppHelpers.IsValidEmail(email.Text))
                                        {
                                            emailErr.IsVisible = false;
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

                                    // A password of 1 to 5 characters gets the length message; 6
                                    // or more hides the label.
                                    if (string.IsNullOrEmpty(pwd.Text))
                                    {
                                        pwdMinSizeLbl.IsVisible = true;
                                        pwdMinSizeLbl.Text = "Password must not be empty!";
                                    }
                                    else if (pwd.Text.Length < 6)
                                    {
                                        pwdMinSizeLbl.IsVisible = true;
                                        pwdMinSizeLbl.Text = "Password must have atleast 6 characters!";
                                    }
                                    else
                                        pwdMinSizeLbl.IsVisible = false;
                                }
                        }
                        else
                        {
                            // Reached when the email is non-empty but the password is empty; the
                            // email and name are still checked so their errors show as well.
                            pwdMinSizeLbl.IsVisible = true;
                            pwdMinSizeLbl.Text = "Password must not be empty!";

                            if (!string.IsNullOrEmpty(email.Text))
                            {
                                if (AppHelpers.IsValidEmail(email.Text))
                                {
                                    emailErr.IsVisible = false;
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

                            if (string.IsNullOrEmpty(uname.Text))
                            {
                                nameErr.IsVisible = true;
                                nameErr.Text = "Name must not be empty!";
                            }
                            else
                                nameErr.IsVisible = false;
                        }
                    }
                    else
                    {
                        // Reached when the email is empty; the password and name are checked so
                        // their errors show together with the email error.
                        emailErr.Text = "Email must not be empty!";
                        emailErr.IsVisible = true;

                        if (string.IsNullOrEmpty(pwd.Text))
                        {
                            pwdMinSizeLbl.IsVisible = true;
                            pwdMinSizeLbl.Text = "Password must not be empty!";
                        }
                        else if (pwd.Text.Length < 6)
                        {
                            pwdMinSizeLbl.IsVisible = true;
                            pwdMinSizeLbl.Text = "Password must have atleast 6 characters!";
                        }
                        else
                            pwdMinSizeLbl.IsVisible = false;

                        if (string.IsNullOrEmpty(uname.Text))
                        {
                            nameErr.IsVisible = true;
                            nameErr.Text = "Name must not be empty!";
                        }
                        else
                            nameErr.IsVisible = false;
                    }
                }
                catch (Exception err)
                {
                    // A failure after the loader was pushed closes it before the message shows.
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                        await Navigation.PopAllPopupAsync(true);
                    await DisplayAlert("Error", err.Message, "OK");
                }
            }
            
        }

        void Back_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Goes back by replacing the whole main page with a new StartPage instead of
                // popping the navigation stack; any exception is only written to the console.
                Application.Current.MainPage = new StartPage();
            }
            catch (Exception er) { Console.WriteLine(er.Message); }
        }

        protected override bool OnBackButtonPressed()
        {
            // The main page is replaced before the base result is returned, so StartPage becomes
            // the main page whatever the base handler does.
            Application.Current.MainPage = new StartPage();
            return base.OnBackButtonPressed();
        }

        void email_Unfocused(object sender, FocusEventArgs e)
        {
            // Leaving the email field always updates its error label.
            ShowEmailError();
        }

        void email_TextChanged(object sender, TextChangedEventArgs e)
        {
            // While typing, the email is re-checked only when its error is already showing. So
            // typing can clear an existing error, but no new one appears until the field loses
            // focus.
            if (emailErr.IsVisible)
                ShowEmailError();
        }

        void ShowEmailError()
        {
           // Uses the AppConstants.RegExp_Email pattern on the trimmed text, ignoring case, with
           // null read as empty. Sign-up uses AppHelpers.IsValidEmail instead, so the live check
           // and the sign-up check are separate tests.
           emailErr.IsVisible = !System.Text.RegularExpressions.Regex.IsMatch((email.Text ?? string.Empty).Trim(), AppConstants.RegExp_Email, RegexOptions.IgnoreCase);
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Records which legal page was opened, then shows the Terms of Use page as a modal
            // without animation.
            Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> { { "Pages", "Terms of Use Page" } });
            Navigation.PushModalAsync(new TermsAndConditionsPage(), false);
        }

        void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // Same as the Terms of Use handler, but records and opens the Privacy Policy page.
            Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> { { "Pages", "Privacy Policy Page" } });
            Navigation.PushModalAsync(new PrivacyPolicyPage(), false);
        }

        void ShowPwd_Tapped(object sender, EventArgs e)
        {
           // Each tap flips masking, so the password is shown and hidden on alternate taps.
           pwd.IsPassword = !pwd.IsPassword;
        }

        void Pwd_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Six or more characters hide the password error as soon as they are typed,
                // matching the sign-up minimum.
                if (e.NewTextValue.Length >= 6)
                {
                    if (pwdMinSizeLbl.IsVisible)
                        pwdMinSizeLbl.IsVisible = false;
                }
                else
                {
                    // Under 6 characters the label is shown only when the field goes from
                    // non-empty to empty, for example by deleting the last character. It then
                    // keeps whatever text it last had. Typing "abc" into an empty field leaves the
                    // label unchanged.
                    if (!string.IsNullOrEmpty(e.OldTextValue) && string.IsNullOrEmpty(e.NewTextValue))
                    {
                        pwdMinSizeLbl.IsVisible = true;

                        pwdMinSizeLbl.TextColor = Color.Red;
                    }
                }

            }
            catch (Exception er)
            {
                // If the new text is null, reading Length throws, and the error is logged here
                // instead of being raised.
                RLog.RLogError(er.StackTrace, er.Message);
            }
        }

        void Uname_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Four or more characters hide the name error, but fewer than four never show it. For
            // example "Ann" (3) leaves the label as it was, while "Anna" (4) hides it.
            if (e.NewTextValue.Length >= 4)
                nameErr.IsVisible = false;
        }
    }
}
