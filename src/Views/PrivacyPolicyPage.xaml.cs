/*
 * Shows a modal privacy policy page that, each time it appears, checks the network. If offline, it
 * alerts the user and closes itself. If online, it shows a loading indicator while the bound view
 * model fetches the policy, then restores the page content.
 */
using Plugin.Connectivity;
using CalnoRo.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicyPage : ContentPage
    {
        public PrivacyPolicyPage()
        {
            InitializeComponent();
        }
        protected async override void OnAppearing()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                // The early return skips the later base call, so it runs here before the page
                // closes.
                base.OnAppearing();
                await Navigation.PopModalAsync();
                return;
            }

            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Content = indicator;
                });
                await (this.BindingContext as ViewModels.PrivacyPolicyVM)?.GetWelmeDorPolicy();
            }
            catch (Exception ex)
            {
                RLog.RLogError(ex.StackTrace, ex.Message);
            }

            finally
            {
                // Runs in finally so the indicator is replaced even when the fetch throws.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Content = originalContent;
                });
            }
            base.OnAppearing();

        }
        /// <summary>
        /// Closes this modal page when the back control is tapped.
        /// </summary>
        void Back_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
    }
}
