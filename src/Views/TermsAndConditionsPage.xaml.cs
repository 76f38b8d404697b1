/*
 * Shows terms and conditions in a modal page that loads them through its view model each time it
 * appears, with indicator replacing the page content meanwhile. When offline it alerts and closes
 * instead, and the back tap also closes it.
 */
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using System;
using CalnoRo.Helpers;
using CalnoRo.ViewModels;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsAndConditionsPage : ContentPage
    {
        public TermsAndConditionsPage()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            // Offline, the page warns and pops itself before any loading starts.
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                base.OnAppearing();
                await Navigation.PopModalAsync();
                return;
            }

            try
            {
                // Content is swapped here and restored in finally, so originalContent returns
                // whether loading succeeds or throws.
                Device.BeginInvokeOnMainThread(() =>
                 {
                     Content = indicator;

                 });
                await (BindingContext as TermsAndConditionsVM)?.GetTermsAndConditions();
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the page stays open.
                RLog.RLogError(ex.StackTrace, ex.Message);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                 {
                     Content = originalContent;
                 });
            }


            base.OnAppearing();
        }

        private void Back_Tapped(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopModalAsync();
            }
            catch (Exception)
            {

            }
        }
    }
}
