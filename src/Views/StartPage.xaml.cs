/*
 * Start screen page that sends the user to login, sign-up, Facebook login, terms or privacy pages,
 * and records an analytics "Pages Clicked" event naming the target page before each move. Whenever
 * the page appears and its view model exists, it wipes stored preferences and calls the view
 * model's Facebook logout, so coming back here resets the session. The view model is built once in
 * the constructor and shared by OnAppearing and the Facebook handler. Pages are pushed modally
 * without animation.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalnoRo.ViewModels;
using CalnoRo.Views;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using CalnoRo.Helpers;
using Plugin.Connectivity;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : ContentPage
    {
        /// <summary>
        /// Set in the constructor and stays null if InitializeComponent throws first, since the
        /// exception is only logged to the console.
        /// </summary>
        private MainPageViewModel vmObj;

        public StartPage()
        {
            try
            {
                InitializeComponent();
                vmObj = new MainPageViewModel();
                Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string>()
            {
                { "Pages", "Welcome Page" }
            });
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        protected override void OnAppearing()
        {
            if(vmObj != null)
            {
                // Clears every value stored through Xamarin.Essentials Preferences for the app,
                // not just login data, before the Facebook logout.
                Preferences.Clear();
                vmObj.FacebookLogout();                
            }
            base.OnAppearing();
        }

        void LoginTapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            try
            {
                Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string>()
            {
                { "Pages", "Login Page" }
            });

                // The returned task is not awaited, so this catch only sees exceptions thrown
                // before PushModalAsync returns its task.
                Navigation.PushModalAsync(new LoginPage(), false);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        void Button_Clicked(object sender, System.EventArgs e)
        {
        }

        void Signup_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string>()
            {
                { "Pages", "SignUp Page" }
            });
                Navigation.PushModalAsync(new SignUpPage(), false);
            }
            catch (Exception)
            {
            }
        }

        async void FacebookLogin_Clicked(object sender, EventArgs e)
        {
            // Checked before the analytics call, so going offline records no event and starts no
            // login; the alert is awaited before returning.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }

            Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string>()
            {
                { "Pages", "Facebook Login Page" }
            });

            // The login work itself lives in the view model, which this handler does not guard
            // against being null.
            vmObj.FacebookLogin();
        }

        void SignUpClicked(object sender, System.EventArgs e)
        {
            try
            {
                Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string>()
            {
                { "Pages", "SignUp Page" }
            });

                Navigation.PushModalAsync(new SignUpPage(), false);
            }
            catch (Exception)
            {
            }
        }

        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string>()
            {
                { "Pages", "Terms of Use Page" }
            });

            // This handler and the privacy one have no try/catch, so a synchronous exception here
            // leaves the event handler.
            Navigation.PushModalAsync(new TermsAndConditionsPage(), false);
        }

        void TapGestureRecognizer_Tapped_1(object sender, System.EventArgs e)
        {
            Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string>()
            {
                { "Pages", "Privacy Policy Page" }
            });

            Navigation.PushModalAsync(new PrivacyPolicyPage(), false);
        }

        void Login_Tapped(object sender, EventArgs e)
        {
            DisplayActionSheet("", "sss", "pl");
        }
    }
}
