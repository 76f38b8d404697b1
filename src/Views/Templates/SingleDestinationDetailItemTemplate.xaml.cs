/*
 * Builds a detail card for one destination from a SingleDestinationModel and opens the matching
 * content page when its action button or ad area is tapped. The constructor fills the labels and
 * images, picks a description by item type, adds type-specific DetailItem rows and sets the action
 * button's text to Run, See, Explore or Read. TypeBtn_Clicked later reads that same button text
 * back to decide which modal page to push, so the two switch statements must stay in step.
 * Ad_Unit_Tapped relies only on the ad link captured in the constructor.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using CalnoRo.Helpers;
using CalnoRo.Models;
using CalnoRo.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleDestinationDetailItemTemplate : ContentView
    {
        public long? ItemId { get; set; }
        public bool IsFavourited { get; set; }
        public bool IsLoaded { get; set; }
        /// <summary>
        /// Kept so the click handlers can still read the item's URLs, ids and title after
        /// construction.
        /// </summary>
        public SingleDestinationModel Model { get; set; }
        /// <summary>
        /// An empty value means there is no ad. The constructor sets it from post_ad_field, and
        /// Ad_Unit_Tapped checks it again before navigating.
        /// </summary>
        string adLink = "";
        public SingleDestinationDetailItemTemplate(SingleDestinationModel item)
        {
            InitializeComponent();
            Model = item;

            description.Text = item.description;
            organisation.Text = item.organiser;
            orgImg.Source = item.organiser_image;
            headertitle.Text = item.title;
            if(!string.IsNullOrEmpty(item.post_ad_field))
            {
                adUnitSpaceID.IsVisible = true;
                adLink = item.post_ad_field;
            }
            else
            {
                adUnitSpaceID.IsVisible = false;
                adLink = "";
            }
            // Matches the exact, case-sensitive type: "view" and "play" use their own description
            // fields, and every other type uses description. The switch below lowercases the type,
            // so a type of "View" gets the view rows but the plain description.
            if(item.type == "view")
            {
                description.Text = item.description_view;
            }
            else if(item.type == "play")
            {
                description.Text = item.description_of_game;
            }
            else
            {
                description.Text = item.description;
            }
            // Header Image
            headerImageId.ImageToSize = !string.IsNullOrEmpty(item.featured_image) ? item.featured_image : "RCAppIcon.jpg";
            // Falls back to the bundled app icon when featured_image is null or empty, the same
            // rule used for the sizing target above.
            headerImage.Source = !string.IsNullOrEmpty(item.featured_image) ? item.featured_image : "RCAppIcon.jpg";
            // Promote Check
            promoteLayout.IsVisible = item.promote;

            // Matching here ignores case. An unknown type adds no rows and leaves typeBtn and
            // aboutLbl with whatever the XAML gives them.
            switch (item.type.ToLower())
            {
                case "run":
                    // This button text is the key TypeBtn_Clicked lowercases and switches on.
                    // "Run" maps to case "run", "See" to "see", "Explore" to "explore" and "Read"
                    // to "read".
                    typeBtn.Text = "Run";
                    aboutLbl.Text = "About run route";
                    detailContent.Children.Add(new DetailItem("Route type", item.route, "Route.png"));
                    detailContent.Children.Add(new DetailItem("Run Duration", item.video_play_back_time, "Clock.png"));
                    detailContent.Children.Add(new DetailItem("You'll find", item.features_of_route, "Magnify.png"));
                    break;

                case "view":
                    typeBtn.Text = "See";
                    aboutLbl.Text = "About 360 degree experience";
                    detailContent.Children.Add(new DetailItem("View type", item.view_type, "Route.png"));
                    detailContent.Children.Add(new DetailItem("You'll find", item.features_seen_view, "Magnify.png"));
                    break;

                case "play":
                    typeBtn.Text = "Explore";
                    aboutLbl.Text = "About treasure hunt";
                    detailContent.Children.Add(new DetailItem("Game type", item.type_of_game, "Route.png"));
                    detailContent.Children.Add(new DetailItem("Estimated duration", item.estimated_time, "Clock.png"));
                    detailContent.Children.Add(new DetailItem("Skill level", item.skill_level, "Magnify.png"));
                    break;
                case "read":
                    typeBtn.Text = "Read";
                    aboutLbl.Text = "About read";
                    detailContent.Children.Add(new DetailItem("Estimated Duration", item.estimated_reading_time, "Clock.png"));
                    detailContent.Children.Add(new DetailItem("You'll find", item.features_key_points, "Magnify.png"));
                    break;
            }
        }

        void More_Tapped(object sender, EventArgs e)
        {
            // Raises the line cap so the full description shows, and nothing lowers it again.
            description.MaxLines = 200;
        }

        async void TypeBtn_Clicked(object sender, EventArgs e)
        {
            // With no connection, only an alert is shown and no page is pushed.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await Application.Current.MainPage.DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
            }
            else
            {
                try
                {
                    // Lowercases the label set in the constructor, so "See" becomes "see". The
                    // same lowered value is passed to the opened page as its type argument.
                    string type = (sender as Button).Text.ToLower();
                    switch (type)
                    {
                        case "run":
                            {
                                string title = Model.title ?? "";
                                string url = "http://www.youtube.com/embed/" + Model.gpx_file + "?autoplay=1&vq=small";
                                Analytics.TrackEvent("Run Clicked", new Dictionary<string, string> { { "Run", url ?? "" } });
                                await Navigation.PushModalAsync(new WebViewPage(title, url, Model.id, type, false), false);
                            }
                            break;
                        case "see":
                            {
                                Analytics.TrackEvent("View Clicked", new Dictionary<string, string> { { "See", Model.view_image_url ?? "" } });
                                await Navigation.PushModalAsync(new WebViewPage(Model.title ?? "", Model.view_image_url, Model.id, type, true), false);
                            }
                            break;
                        case "explore":
                            {
                                // Both values fall back to empty strings when nothing is stored,
                                // which leaves empty segments in the URL below.
                                var username = Preferences.Get(AppConstants.KEY_USERNAME, "");
                                var email = Preferences.Get(AppConstants.KEY_EMAIL, "");
                                string url, base_url, partnerID, partnerToken, treasureHuntID, userID, cityID;
                                base_url = Model.base_url;
                                partnerID = Model.partner_id;
                                partnerToken = Model.partner_token;
                                treasureHuntID = Model.treasure_hunt_id;
                                userID = Model.user_id;
                                cityID = Model.city_id;

                                // Joins the segments with slashes in a fixed order. Only the
                                // username is percent-escaped, so "Ann Lee" becomes "Ann%20Lee",
                                // while every other value is inserted as-is.
                                url = base_url + "/" + partnerID + "/" + partnerToken + "/" + email + "/" + userID + "/" + Uri.EscapeDataString(username) + "/" + cityID + "/" + treasureHuntID;

                                //Submit Analytics details: the base address only, without the token and the user's email and name
                                Analytics.TrackEvent("Explore/Play Clicked", new Dictionary<string, string> { { "Play", base_url ?? "" } });
                                // Unlike the other cases, this opens WebviewGamifyi with the full
                                // URL built above.
                                await Navigation.PushModalAsync(new WebviewGamifyi(Model.title, url, Model.id, type, true), false);
                            }
                            break;
                        case "read":
                            {
                                Analytics.TrackEvent("Read Clicked", new Dictionary<string, string> { { "Read", Model.read_site_url ?? "" } });
                                await Navigation.PushModalAsync(new WebViewPage(Model.title, Model.read_site_url, Model.id, type, true), false);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from building the URL or navigating is logged with its stack
                    // trace and message, and the user sees no alert.
                    RLog.RLogError(ex.StackTrace, ex.Message);
                }
            }
        }

        async void Ad_Unit_Tapped(object sender, EventArgs e)
        {
            // An empty link means the constructor hid the ad area, so a tap does nothing.
            if (!string.IsNullOrEmpty(adLink))
            {
                // Opens the ad link in a WebViewPage titled Promotion, with id 0 and an empty
                // type.
                await Navigation.PushModalAsync(new WebViewPage("Promotion", adLink, 0, "", true), false);
            }
        }
    }
}
