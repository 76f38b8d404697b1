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

            Content = rootContent;         
            vm = BindingContext as SearchViewModel;
        }
        protected override void OnAppearing()
        {
            sb.Focus();
            base.OnAppearing();
        }
        async void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            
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
                Device.BeginInvokeOnMainThread(() =>
                {
                    cv.Content = indicator;
                });
                if (!string.IsNullOrEmpty(sb.Text) && sb.Text.Length > 2)
                {
                    Analytics.TrackEvent("Search Clicked", new Dictionary<string, string>
                    {
                        { "Searching", "Query: " + sb.Text }
                    });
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
                RLog.RLogError(e1.StackTrace, e1.Message);
                cv.Content = emptyLabel;

            }
            finally
            {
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
            if (lv.SelectedItem == null) return;
            try
            {
                 if (e.SelectedItem is SearchModel fav)
                {
                    Analytics.TrackEvent("Pages Clicked", new Dictionary<string, string>
                    {
                     { "Pages", "Search Results Single Content Page" }
                    });
                    var model = GetSingleDestinationModel(fav);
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
                    lv.SelectedItem = null;
                }
                catch (Exception exp) { }
            }
        }
        private SingleDestinationModel GetSingleDestinationModel(SearchModel fav)
        {
            var newFav = new SingleDestinationModel();
            newFav.title = fav.title;
            newFav.id = fav.id;
            newFav.organiser = fav.organiser;
            newFav.organiser_image = fav.organiser_image;
            newFav.type = fav.type;
            newFav.description = fav.description;
            newFav.description_view = fav.description_view;
            newFav.description_of_game = fav.description_of_game;
            newFav.features_key_points = fav.features_key_points;
            newFav.estimated_reading_time = fav.estimated_reading_time;
            newFav.skill_level = fav.skill_level;
            newFav.estimated_time = fav.estimated_time;
            newFav.type_of_game = fav.type_of_game;
            newFav.features_seen_view = fav.features_seen_view;
            newFav.view_type = fav.view_type;
            newFav.features_of_route = fav.features_of_route;
            newFav.video_play_back_time = fav.video_play_back_time;
            newFav.route = fav.route;
            newFav.read_site_url = fav.read_site_url;
            newFav.featured_image = fav.featured_image;
            newFav.gpx_file = fav.gpx_file;
            newFav.view_image_url = fav.view_image_url;
            newFav.destination_title = fav.destination_title;

            try
            {
                newFav.base_url = fav.base_url;
                newFav.partner_id = fav.partner_id;
                newFav.partner_token = fav.partner_token;
                newFav.user_id = fav.user_id;
                newFav.city_id = fav.city_id;
                newFav.treasure_hunt_id = fav.treasure_hunt_id;
            }
            catch (Exception p)
            {
            }
            return newFav;
        }
    }
}
