/*
 * Drives the main dashboard page: an explore list of destinations, a favourites list and a profile
 * section, switched by three tab handlers that toggle which layout is visible. On first appearance
 * it fills the explore list from JSON cached in Preferences, or from the view model when nothing
 * usable is cached, then fills the profile header from stored user values; favourites are fetched
 * again on every appearance. Selection and menu handlers check connectivity, log an analytics
 * event and push modal pages, and list handlers clear the selection afterward. Pull-to-refresh
 * reloads destinations, logout wipes Preferences and replaces the main page, and the back button
 * needs two presses within two seconds to leave.
 */
using FFImageLoading.Forms;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Share;
using Plugin.Share.Abstractions;
using CalnoRo.Helpers;
using CalnoRo.Interfaces;
using CalnoRo.Models;
using CalnoRo.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewDashboard : ContentPage
    {


        /// <summary>
        /// Collection bound to the explore list and also handed to the single-content page with an
        /// item index. It is not one fixed instance: the cached path fills the constructor's
        /// collection in place, while the fetch and refresh paths replace the field with the
        /// collection the view model returns, so ItemsSource is reassigned after each swap.
        /// </summary>
        private ObservableRangeCollection<DestinationModel> DestinationsSource { get; set; }
        /// <summary>
        /// Set by the first back press and reset by a two-second timer; while it is true, the next
        /// back press is passed on to the base handler instead of being swallowed.
        /// </summary>
        private bool doubleBackToExitPressedOnce = false;
        /// <summary>
        /// Guards the one-time load of destinations and profile details in OnAppearing, so
        /// returning from a modal page does not refetch them; only favourites reload on every
        /// appearance.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Null when the binding context is not a NewDashboardViewModel; every load path in
        /// OnAppearing and the refresh handler depend on it.
        /// </summary>
        private NewDashboardViewModel DashboardViewModel;


        public NewDashboard()
        {
            InitializeComponent();
            if (DestinationsSource == null)
            {
                DestinationsSource = new ObservableRangeCollection<DestinationModel>();
            }

            // Read after InitializeComponent because the binding context is whatever the page
            // holds once its markup is loaded; reading it earlier would give null.
            DashboardViewModel = BindingContext as NewDashboardViewModel;

            Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> { { "Pages", "Dashboard Page" } });
        }
        protected override async void OnAppearing()
        {
            if (!isLoaded)
            {
                // Cached explore data is a JSON array of DestinationModel stored as a string; null
                // means nothing has been cached yet.
                var exploreData = Preferences.Get(AppConstants.ExploreDataLoad, null);

                if (exploreData != null)
                {
                    var data = JsonConvert.DeserializeObject<List<DestinationModel>>(exploreData);
                    // An empty or null deserialised list falls through to a live fetch, so a
                    // cached "[]" does not leave the explore list blank.
                    if (data != null && data.Count > 0)
                    {
                        Console.WriteLine("" + data.Count);
                        if (data != null && data.Count > 0)
                        {
                            // ReplaceRange fills the existing collection in place rather than
                            // creating a new one.
                            DestinationsSource.ReplaceRange(data);
                        }
                        listView.ItemsSource = DestinationsSource;
                    }
                    else
                    {

                        // Here the field is replaced by the view model's collection, so
                        // ItemsSource must be set again to point at the new instance.
                        DestinationsSource = await DashboardViewModel.GetDestinationsListAsync();
                        listView.ItemsSource = DestinationsSource;

                    }
                }
                else
                {
                    DestinationsSource = await DashboardViewModel.GetDestinationsListAsync();
                    listView.ItemsSource = DestinationsSource;
                }
                // Marked loaded only after one of the three paths has assigned ItemsSource, then
                // the loading indicator is swapped for the content.
                isLoaded = true;

                indicator.IsVisible = false;
                content.IsVisible = true;
                uName.Text = Preferences.Get(AppConstants.KEY_USERNAME, null) ?? "";
                string email = Preferences.Get(AppConstants.KEY_EMAIL, null);

                if (!string.IsNullOrEmpty(email))
                {
                    var fb_id = Preferences.Get(AppConstants.KEY_FB_ID, "");
                    if (!string.IsNullOrEmpty(fb_id))
                    {
                        if (!email.Contains(fb_id))
                        {
                            uEmail.IsVisible = true;
                            uEmail.Text = email;
                        }
                        else
                            uEmail.IsVisible = false;
                    }
                    else
                    {
                        uEmail.IsVisible = true;
                        uEmail.Text = email;
                    }

                }
                else
                {
                    uEmail.IsVisible = false;
                }
                string img = Preferences.Get(AppConstants.KEY_PROFILE_PIC, null);
                // The profile picture frame is shown only when a picture source string is stored,
                // and the string is assigned straight to the image Source.
                if (!string.IsNullOrEmpty(img))
                {

                    ProfilePicFrameID.IsVisible = true;

                    ProfilePicIVID.Source = img;
                }
                else
                {
                    ProfilePicFrameID.IsVisible = false;
                }

            }



            // Stays false when the fetch throws, which selects the failure text for noFavs below.
            bool favouritesLoaded = false;
            try
            {
                // Any exception while loading favourites is swallowed. The finally block still
                // runs, so the loader is always hidden and the favourites section always ends in a
                // consistent state; a failed load says so where the empty message shows.
                favouritesLoaded = await DashboardViewModel?.GetFavourites();
            }


            catch (Exception)
            {
            }
            finally
            {
                loader.IsVisible = false;
                badgeCount.IsVisible = true;
                // The message is chosen before the counts are checked, so the failure text only
                // shows when noFavs is made visible by the empty or null branches.
                noFavs.Text = favouritesLoaded ? "You have not added favorites yet." : "Unable to load favorites try again...";
                // Null favourites and an empty list end in the same state: list hidden, empty
                // message shown and a badge of "0"; otherwise the badge shows the count, e.g. 4
                // favourites gives "4".
                if (DashboardViewModel?.Favourites != null)
                {
                    if (DashboardViewModel?.Favourites.Count > 0)
                    {
                        favLv.ItemsSource = DashboardViewModel?.Favourites;

                        favLv.IsVisible = true;
                        noFavs.IsVisible = false;
                        favourtiesCountLabelID.Text = "" + DashboardViewModel?.Favourites.Count;
                    }
                    else
                    {
                        favLv.IsVisible = false;
                        noFavs.IsVisible = true;
                        favourtiesCountLabelID.Text = "0";
                    }
                }
                else
                {
                    favLv.IsVisible = false;
                    noFavs.IsVisible = true;
                    favourtiesCountLabelID.Text = "0";
                }
            }






            base.OnAppearing();
        }

        /// <summary>
        /// Clearing SelectedItem fires ItemSelected again with null, so every path must tolerate a
        /// null selection without acting twice.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var customListView = (ListView)sender;

            if (!CrossConnectivity.Current.IsConnected)
            {
                // Without this check, clearing the selection below would re-enter the handler and
                // show the offline alert a second time.
                if (customListView.SelectedItem == null)
                    return;
                DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                customListView.SelectedItem = null;
                return;
            }
            try
            {
                // A null selection, including the re-entry caused by the finally block, fails this
                // pattern and just returns.
                if (customListView.SelectedItem is DestinationModel item)
                {
                    Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> { { "Pages", "Single Destination Page" } });
                    // The whole destination list and the item's Index are passed, so the detail
                    // page depends on Index matching the item's position in DestinationsSource.
                    Navigation.PushModalAsync(new SingleContentScreenPage(DestinationsSource, item.Index), false);
                }
                return;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                try
                {
                    // Runs after the return as well, so the row never stays highlighted and
                    // tapping the same row again raises a new selection.
                    customListView.SelectedItem = null;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }
        /// <summary>
        /// Search and notifications refuse to open while offline and show the shared connectivity
        /// message instead.
        /// </summary>
        private void Search_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }
            Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> { { "Pages", "Search Page" } });
            Navigation.PushModalAsync(new SearchPage());
        }
        private void Notifications_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }
            Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> { { "Pages", "Notification Page" } });
            Navigation.PushModalAsync(new NotificationsPage());
        }
        private async void PullToRefresh_Pulled(object sender, EventArgs e)
        {
            try
            {
                if (DashboardViewModel != null)
                {
                    // The list is detached before the collection is cleared and replaced; if the
                    // fetch throws, ItemsSource stays null and the list shows empty until a later
                    // refresh succeeds.
                    listView.ItemsSource = null;
                    DestinationsSource.Clear();
                    DestinationsSource = await DashboardViewModel.GetDestinationsListAsync();
                    listView.ItemsSource = DestinationsSource;
                    content.IsVisible = true;
                }
            }
            catch (Exception ex)
            {

                RLog.RLogError(ex.StackTrace, ex.Message);
            }
            finally
            {
                // EndRefresh stops the pull-to-refresh spinner, after an error too.
                listView.EndRefresh();
            }
        }

        /// <summary>
        /// Same re-entry pattern as the explore list: clearing SelectedItem raises the event again
        /// with null, which the first check turns into an early return.
        /// </summary>
        private void FavLv_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ListView customListView = (ListView)sender;

            if (customListView.SelectedItem == null)
                return;

            if (!CrossConnectivity.Current.IsConnected)
            {
                customListView.SelectedItem = null;
                DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }
            try
            {

                if (e.SelectedItem is Favourite item)
                {
                    // The favourite's type text picks the page: any fav_type containing
                    // "Destination" opens the destination page with its booking, every other type
                    // opens the detail page with a model built from the favourite.
                    if (item.fav_type.Contains("Destination"))
                    {
                        var booking = item.booking;
                        DestinationModel destination = GetDestinationModel(item);
                        Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> { { "Pages", "Favourites Single Destination Page" } });
                        Navigation.PushModalAsync(new SingleDestinationsPage(destination, booking));
                    }
                    else
                    {
                        Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> { { "Pages", "Favourites Single Content Page" } });
                        SingleDestinationModel singleDestination = GetSingleDestinationModel(item);
                        Navigation.PushModalAsync(new SingleDestinationDetailPage(singleDestination, singleDestination.title, null));

                    }

                }
                return;
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    customListView.SelectedItem = null;
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Builds the minimal destination model the destination page is given from a favourite;
        /// title is assigned twice, and the later assignment of fav.name is the one kept.
        /// </summary>
        DestinationModel GetDestinationModel(Favourite fav)
        {
            DestinationModel destination = new DestinationModel();
            destination.title = fav.title;
            destination.location = fav.location;
            destination.image = fav.image;
            destination.id = fav.id;
            destination.description = fav.description;
            destination.title = fav.name;
            return destination;
        }
        /// <summary>
        /// Copies the favourite's content fields one by one into a new detail model; the cat_title
        /// value is stored as destination_title, and a field added to one model must be added here
        /// to reach the detail page.
        /// </summary>
        SingleDestinationModel GetSingleDestinationModel(Favourite fav)
        {
            SingleDestinationModel singleDest = new SingleDestinationModel();
            singleDest.title = fav.title;
            singleDest.id = fav.id;
            singleDest.organiser = fav.organiser;
            singleDest.organiser_image = fav.organiser_image;
            singleDest.type = fav.type;
            singleDest.description = fav.description;
            singleDest.description_view = fav.description_view;
            singleDest.description_of_game = fav.description_of_game;
            singleDest.features_key_points = fav.features_key_points;
            singleDest.estimated_reading_time = fav.estimated_reading_time;
            singleDest.skill_level = fav.skill_level;
            singleDest.estimated_time = fav.estimated_time;
            singleDest.type_of_game = fav.type_of_game;
            singleDest.features_seen_view = fav.features_seen_view;
            singleDest.view_type = fav.view_type;
            singleDest.features_of_route = fav.features_of_route;
            singleDest.video_play_back_time = fav.video_play_back_time;
            singleDest.route = fav.route;
            singleDest.description_view = fav.description_view;

            singleDest.read_site_url = fav.read_site_url;
            singleDest.featured_image = fav.featured_image;
            singleDest.gpx_file = fav.gpx_file;
            singleDest.view_image_url = fav.view_image_url;
            singleDest.destination_title = fav.cat_title;

            // Any exception while copying these six fields is swallowed, so the model is still
            // returned with whatever fields were set before the failure.
            try
            {
                singleDest.base_url = fav.base_url;
                singleDest.partner_id = fav.partner_id;
                singleDest.partner_token = fav.partner_token;
                singleDest.user_id = fav.user_id;
                singleDest.city_id = fav.city_id;
                singleDest.treasure_hunt_id = fav.treasure_hunt_id;
            }
            catch (Exception)
            {
            }


            return singleDest;
        }

        /// <summary>
        /// The three tab handlers each set all three icons, labels and layouts, exactly one active;
        /// adding a tab means updating every handler so only one section stays visible.
        /// </summary>
        void Explore_Tapped(object sender, EventArgs e)
        {
            exploreImageID.Source = "explore_active.png";
            favourtiesImageID.Source = "favourites_inactive.png";
            profileImageID.Source = "profile_inactive.png";
            exploreLayoutID.IsVisible = true;
            favouritesLayoutID.IsVisible = false;
            profileLayoutID.IsVisible = false;

            exploreLabelID.TextColor = AccentColor;
            favourtiesLabelID.TextColor = DarkTextColor;
            profileLabelID.TextColor = DarkTextColor;

            Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> { { "Pages", "Explore Page" } });
        }

        void Favourties_Tapped(object sender, EventArgs e)
        {
            exploreImageID.Source = "explore_inactive.png";
            favourtiesImageID.Source = "favourites_active.png";
            profileImageID.Source = "profile_inactive.png";
            exploreLayoutID.IsVisible = false;
            favouritesLayoutID.IsVisible = true;
            profileLayoutID.IsVisible = false;


            exploreLabelID.TextColor = DarkTextColor;
            favourtiesLabelID.TextColor = AccentColor;
            profileLabelID.TextColor = DarkTextColor;

            Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> { { "Pages", "Favourites Page" } });
        }

        void Profile_Tapped(object sender, EventArgs e)
        {
            exploreImageID.Source = "explore_inactive.png";
            favourtiesImageID.Source = "favourites_inactive.png";
            profileImageID.Source = "profile_active.png";
            exploreLayoutID.IsVisible = false;
            favouritesLayoutID.IsVisible = false;
            profileLayoutID.IsVisible = true;


            exploreLabelID.TextColor = DarkTextColor;
            favourtiesLabelID.TextColor = DarkTextColor;
            profileLabelID.TextColor = AccentColor;

            Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> { { "Pages", "Profile Page" } });
        }
        void About_Tapped(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }
            try
            {
                Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> { { "Pages", "About Page" } });
                Navigation.PushModalAsync(new AboutPage(), false);

            }
            catch (Exception ex)
            {

                RLog.RLogError(ex.StackTrace, ex.Message);
            }

        }
        async void Logout_Tapped(object sender, EventArgs e)
        {
            // DisplayAlert returns true for the accept button, so "YES" leads to logout and "NO"
            // only records the choice.
            bool logout = await DisplayAlert(null, "Are you sure you want to logout?", "YES", "NO");
            if (logout)
            {
                Analytics.TrackEvent("Logout Clicked", new Dictionary<string, string> { { "Logout", "Yes" } });
                // Clearing all Preferences also drops the cached explore JSON and stored profile
                // values that OnAppearing reads, so the next dashboard starts from a live fetch.
                Preferences.Clear();
                // Replacing MainPage discards this page and its navigation stack instead of
                // pushing on top of it.
                Application.Current.MainPage = new StartPage();
            }
            else
            {
                Analytics.TrackEvent("Logout Clicked", new Dictionary<string, string> { { "Logout", "No" } });
            }

        }
        void Invite_Tapped(object sender, EventArgs e)
        {

            if (!CrossConnectivity.Current.IsConnected)
            {
                DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }
            try
            {
                Analytics.TrackEvent("Invite Clicked", new Dictionary<string, string> { { "Pages", "Inviting..." } });

                // Only the app link differs by platform; the message text and title are the same
                // for both branches.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    CrossShare.Current.Share(new ShareMessage()
                    {
                        Text = "Find RunCations near you using the Lakeshire RunCation App" + System.Environment.NewLine + "- Download the app from this link." + System.Environment.NewLine + AppConstants.IOS_APP_LINK,
                        Title = "Lakeshire RunCation"

                    });
                }
                else
                {
                    CrossShare.Current.Share(new ShareMessage()
                    {
                        Text = "Find RunCations near you using the Lakeshire RunCation App" + System.Environment.NewLine + "- Download the app from this link." + System.Environment.NewLine + AppConstants.ANDROID_APP_LINK,
                        Title = "Lakeshire RunCation"
                    });
                }


            }
            catch (Exception ex)
            {

                RLog.RLogError(ex.StackTrace, ex.Message);
            }
        }

        void CRuns_Tapped(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }
            try
            {
                Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string> { { "Pages", "Completed Runs Page" } });
                Navigation.PushModalAsync(new CompletedRunsPage());


            }
            catch (Exception ex)
            {

                RLog.RLogError(ex.StackTrace, ex.Message);
            }

        }

        /// <summary>
        /// Returning true tells Xamarin.Forms the back press was handled, so the first press only
        /// shows the toast; a second press within two seconds returns false and lets the default
        /// back behaviour run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            if (doubleBackToExitPressedOnce)
            {
                base.OnBackButtonPressed();
                return false;
            }
            if (!doubleBackToExitPressedOnce)
            {
                doubleBackToExitPressedOnce = true;
                DependencyService.Get<INativeHelper>().ShowToast("Press back again to exit...");
                // Returning false from the timer callback makes it run once, clearing the flag two
                // seconds after the first press.
                Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                {
                    doubleBackToExitPressedOnce = false;
                    return false;
                });
                // The flag was just set, so this returns true and keeps the page open.
                return doubleBackToExitPressedOnce;
            }
            return doubleBackToExitPressedOnce;

        }


    }



}
