/*
 * Picks the first page at launch from network state and a stored email, and starts push and
 * analytics services. When online, iOS clears the cached explore data, while other platforms fetch
 * the destination list and cache it as JSON in preferences. With no saved email the user lands on
 * StartPage, otherwise on NewDashboard. When offline, a blank page shows an alert and the app then
 * asks the native helper to quit.
 */
using CalnoRo.Helpers;
using CalnoRo.Interfaces;
using CalnoRo.ViewModels;
using CalnoRo.Views;
using Com.OneSignal;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Push;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo
{
    public partial class App : Application
    {
        public static string AppName { get; set; }
        public App()
        {
            // A XAML load failure is only written to the console, so construction carries on.
            try
            {
                InitializeComponent();
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }

            AppName = "M.P RunCation";

            if (CrossConnectivity.Current.IsConnected)
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    Xamarin.Essentials.Preferences.Set(AppConstants.ExploreDataLoad, null);
                }
                else
                {
                    // This call is not awaited, so MainPage is set before the cache is filled.
                    LoadExploreDataOnBackground();
                }

                if (string.IsNullOrEmpty(Preferences.Get(AppConstants.KEY_EMAIL, null)))
                    MainPage = new StartPage();
                else
                    MainPage = new NewDashboard();
            }
            else
            {
                var cp = new ContentPage();
                // The alert is queued on the main thread so it can show once cp is MainPage, and
                // quitting waits until the user dismisses it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await cp.DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                    DependencyService.Get<INativeHelper>().QuitApplication();
                });

                Current.MainPage = cp;
            }

            OneSignal.Current.StartInit("YOUR_ONESIGNAL_APP_ID")
           .EndInit();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            AppCenter.Start("android=YOUR_ANDROID_APP_SECRET;" +
                             "ios=YOUR_IOS_APP_SECRET",
                             typeof(Analytics), typeof(Crashes), typeof(Push));
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        public async void LoadExploreDataOnBackground()
        {
            var vm = new NewDashboardViewModel();
            var ds = await vm.GetDestinationsListAsync();

            // Only a non-empty list overwrites the cache, so an empty result keeps any earlier
            // JSON.
            if (ds.Count > 0)
            {
                string jsonString = JsonConvert.SerializeObject(ds);

                Xamarin.Essentials.Preferences.Set(AppConstants.ExploreDataLoad, jsonString);
            }
        }
    }
}
