/*
 * Shows a modal list of completed runs, loaded once through the view model taken from the XAML
 * binding context. Each time the page appears it checks connectivity and closes itself when
 * offline. Otherwise it shows an indicator, fetches the runs, then shows either an empty label or
 * the list.
 */
using Plugin.Connectivity;
using CalnoRo.Helpers;
using CalnoRo.Interfaces;
using CalnoRo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class CompletedRunsPage : ContentPage
    {
        /// <summary>
        /// Set only after a fetch returns, so a fetch that throws is retried on the next
        /// appearance.
        /// </summary>
        bool isLoaded;
        CompletedRunsViewModel vm;
        public CompletedRunsPage()
        {
            InitializeComponent();
            // Null when the binding context is not a CompletedRunsViewModel.
            vm = this.BindingContext as CompletedRunsViewModel;
        }

        protected override async void OnAppearing()
        {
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
                    Device.BeginInvokeOnMainThread(() => Content = indicator);
                    if (!await vm?.GetCompletedRuns())
                    {
                        DependencyService.Get<INativeHelper>().ShowToast(@"Unable to load Completed Runs.");
                    }
                    isLoaded = true;
                }
            }
            catch (Exception ex)
            {
                RLog.RLogError(ex.StackTrace, ex.Message);
            }
            finally
            {
                // Runs even after a logged exception, so mainContent replaces the indicator; a
                // null vm takes the list branch because the lifted comparison is false.
                if (vm?.CompletedRuns.Count == 0)
                {
                    emptyLabel.IsVisible = true;
                    cv.Content = emptyLabel;
                    Content = mainContent;
                }
                else
                {
                    cv.Content = lv;
                    Content = mainContent;
                }

            }
            base.OnAppearing();
        }

        private void Back_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Clears the selection so no row stays highlighted.
        /// </summary>
        private void lv_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }
    }
}
