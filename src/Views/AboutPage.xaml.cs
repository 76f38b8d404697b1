/*
 * Code-behind for an About screen: the first time it appears with a connection, it shows an
 * indicator while the bound AboutViewModel loads its data, then puts the original content back. If
 * there is no connection on appearing, it alerts and closes itself. The Back, feedback, privacy
 * and terms taps close the page or open other pages modally, and each link tap first checks
 * connectivity and records an analytics event.
 */
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using CalnoRo.Helpers;
using CalnoRo.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        /// <summary>
        /// Set only after GetAboutWelmeDor returns without throwing, so a failed load is tried
        /// again on the next appearance.
        /// </summary>
        bool isLoaded;
        public AboutPage()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {

            // base.OnAppearing is called here because the early return skips the call at the end
            // of the method.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                base.OnAppearing();
                await Navigation.PopModalAsync();
                return;
            }
            try
            {
                if (!isLoaded)
                {

                    // The indicator replaces the whole page content until the finally block
                    // restores originalContent.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Content = indicator;
                    });
                    // The as cast gives null if BindingContext is not an AboutViewModel; the
                    // resulting exception is caught and logged below.
                    await (this.BindingContext as AboutViewModel).GetAboutWelmeDor();

                    isLoaded = true;
                }
            }

            catch (Exception ex)
            {
                // Errors are only logged, so the page still shows its original content.
                RLog.RLogError(ex.StackTrace,ex.Message);
            }
            finally
            {
                // This runs on every appearance, including later ones where nothing was loaded.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Content = originalContent;
                });
            }

            base.OnAppearing();
        }
        void Back_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
        void Sendfeedback_Tapped(object sender, EventArgs e)
        {
            // The alert is not awaited, so the method returns while it is still showing.
            if (!CrossConnectivity.Current.IsConnected)
            {
                this.DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);

                return;
            }
            try
            {
               
                // All three link handlers send the same event name and differ only in the "Pages"
                // value.
                Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> {
                            { "Pages", "Feedback Page"}
                });
                // Passing false opens the page without animation.
                this.Navigation.PushModalAsync(new SendFeedbackPage(), false);
            }
            catch (Exception ex)
            {
                RLog.RLogError(ex.StackTrace,ex.Message);
            }
        }
        void PrivacyPolicy_Tapped(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                this.DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);

                return;
            }
            try
            {
               
                Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> {
                            { "Pages", "Privacy Policy Page"}
                });
                this.Navigation.PushModalAsync(new PrivacyPolicyPage(), false);
            }
            catch (Exception ex)
            {
                RLog.RLogError(ex.StackTrace,ex.Message);
            }
        }
        void TermsOfUse_Tapped(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                this.DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);

                return;
            }
            try
            {
               
                Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> {
                            { "Pages", "Terms of Use Page"}
                });
                this.Navigation.PushModalAsync(new TermsAndConditionsPage(), false);
            }
            catch (Exception ex)
            {
                RLog.RLogError(ex.StackTrace,ex.Message);
            }
        }
    }
}
