/*
 * Runs a search page. The search bar handler checks connectivity, shows a loading indicator in the
 * content view `cv`, and runs the view model's search only for queries of three or more
 * characters. Its finally block then shows either the result list or an empty label, depending on
 * `vm.SearchResults`. Tapping a result copies its fields into a `SingleDestinationModel` and opens
 * the detail page modally, and the back tap closes this modal page.
 */
using CalnoRo.Helpers;
using CalnoRo.Models;
using CalnoRo.Services;
using CalnoRo.ViewModels;
using Plugin.Connectivity;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPage
    {
        private ViewModels.SearchViewModel vm;
        public SearchPage()
        {
            InitializeComponent();

            // The XAML-built root element becomes the page content, so it must exist after
            // InitializeComponent runs.
            Content = rootContent;         
            // The search handler's finally reads vm.SearchResults on every run past the
            // connectivity check, so the XAML binding context must be a SearchViewModel or vm
            // stays null.
            vm = BindingContext as SearchViewModel;
        }
        protected override void OnAppearing()
        {
            // Focusing the search bar on each appearance lets the user type straight away.
            sb.Focus();
            base.OnAppearing();
        }
        async void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            
            // When offline, the alert and return come before the indicator is shown, so cv keeps
            // its previous content and the finally below does not run.
            if (!CrossConnectivity.Current.IsConnected)
            {
                if (CrossConnectivity.Current.IsConnected == false)
                {
                    await DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                    return;
                }
            }
            try
            {
                // Posted to the main thread, the indicator swap is queued rather than done inline.
                Device.BeginInvokeOnMainThread(() =>
                {
                    cv.Content = indicator;
                });
                // IsNullOrEmpty is tested first so Length is never read on null text; "ab" (length
                // 2) falls to the else branch, while "abc" searches.
                if (!string.IsNullOrEmpty(sb.Text) && sb.Text.Length > 2)
                {
                    Analytics.TrackEvent("Search Clicked", new Dictionary<string, string>
                    {
                        { "Searching", "Query: " + sb.Text }
                    });
                    // Which view appears after this await is decided only by vm.SearchResults in
                    // the finally block.
                    await (BindingContext as SearchViewModel).SearchCommand(sb.Text);
                }
                else
                {
                    // Earlier results go, so the finally below shows the empty label.
                    vm.SearchResults.Clear();
                    cv.Content = emptyLabel;
                    await DisplayAlert(null, "Please enter minimum 3 characters for results!", AppConstants.OKBtn);
                }
            }
            catch (Exception e1)
            {
                // The error is logged with its stack trace, but the finally block still runs and
                // replaces this empty label if results remain.
                RLog.RLogError(e1.StackTrace, e1.Message);
                cv.Content = emptyLabel;

            }
            finally
            {
                // Runs after either branch or the catch: zero results gives the empty label, and
                // any other count gives the list.
                if (vm.SearchResults.Count == 0)
                    cv.Content = emptyLabel;
                else
                {
                    cv.Content = lv;
                }
            }
        }

        void Back_Tapped(System.Object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        void lv_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ListView lv = (ListView)sender;
            // Setting SelectedItem to null in the finally below raises this handler again with no
            // selection, and this return ends that second call.
            if (lv.SelectedItem == null) return;
            try
            {
                 if (e.SelectedItem is SearchModel result)
                {
                    Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string>
                    {
                     { "Pages", "Search Results Single Content Page" }
                    });
                    // The tapped result is mapped field by field; the title is passed separately,
                    // along with the literal "Search".
                    var model = GetSingleDestinationModel(result);
                    this.Navigation.PushModalAsync(new SingleDestinationDetailPage(model, model.title, "Search"));

                }
            }
            catch (Exception p)
            {
                System.Console.WriteLine(p.Message);
            }
            finally
            {
                try
                {
                    // Clearing the selection lets the same row raise ItemSelected again on a later
                    // tap.
                    lv.SelectedItem = null;
                }
                catch (Exception exp) { }
            }
        }
        private SingleDestinationModel GetSingleDestinationModel(SearchModel result)
        {
            var singleDest = new SingleDestinationModel();
            singleDest.title = result.title;
            singleDest.id = result.id;
            singleDest.organiser = result.organiser;
            singleDest.organiser_image = result.organiser_image;
            singleDest.type = result.type;
            singleDest.description = result.description;
            singleDest.description_view = result.description_view;
            singleDest.description_of_game = result.description_of_game;
            singleDest.features_key_points = result.features_key_points;
            singleDest.estimated_reading_time = result.estimated_reading_time;
            singleDest.skill_level = result.skill_level;
            singleDest.estimated_time = result.estimated_time;
            singleDest.type_of_game = result.type_of_game;
            singleDest.features_seen_view = result.features_seen_view;
            singleDest.view_type = result.view_type;
            singleDest.features_of_route = result.features_of_route;
            singleDest.video_play_back_time = result.video_play_back_time;
            singleDest.route = result.route;
            singleDest.read_site_url = result.read_site_url;
            singleDest.featured_image = result.featured_image;
            singleDest.gpx_file = result.gpx_file;
            singleDest.view_image_url = result.view_image_url;
            singleDest.destination_title = result.destination_title;

            // An exception among these six assignments is discarded, so the model is still
            // returned with every field set before the failure.
            try
            {
                singleDest.base_url = result.base_url;
                singleDest.partner_id = result.partner_id;
                singleDest.partner_token = result.partner_token;
                singleDest.user_id = result.user_id;
                singleDest.city_id = result.city_id;
                singleDest.treasure_hunt_id = result.treasure_hunt_id;
            }
            catch (Exception p)
            {
            }
            return singleDest;
        }
    }
}
