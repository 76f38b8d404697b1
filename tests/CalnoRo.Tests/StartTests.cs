/*
 * Checks three ways the app starts. Online with no saved email, it shows StartPage while
 * destination data is cached in Preferences. With a saved email, it shows the dashboard listing
 * three destinations; offline, it alerts and quits.
 */
using CalnoRo.Helpers;
using CalnoRo.Views;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace CalnoRo.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void StartOnlineShowsStartPageAndCachesTheDestinations()
        {
            Phone.Start();

            Assert.IsType<StartPage>(Phone.Current);
            Assert.Contains("Riverside", Phone.WaitFor(() => Preferences.Get(AppConstants.ExploreDataLoad, null)));
        }

        [Fact]
        public void StartWithSavedEmailShowsDashboardWithDestinations()
        {
            StartSignedIn();

            WaitForPage<NewDashboard>();
            Phone.WaitFor(() => Items()?.Length == 3);
        }

        [Fact]
        public void StartOfflineAlertsAndQuits()
        {
            // Connectivity is switched off before Start, so the check runs at launch.
            CrossConnectivity.Current.IsConnected = false;

            Phone.Start();

            Phone.WaitFor(() => Phone.HasQuit);
            Assert.Contains("ALERT  " + AppConstants.InternetCheckMessage, Phone.Printed);
        }
    }
}
