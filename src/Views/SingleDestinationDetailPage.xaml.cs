/*
 * Shows one destination item and its actions. The constructor fills the title, images,
 * description, the action button label and rows of details for the item's type, and starts a
 * lookup of the favourite state without waiting for it. On its first appearance the page shows a
 * loading indicator while it fetches the favourites for the stored email. The tap handlers read
 * the stored item to open modal web pages, toggle the favourite, share or book. Analytics records
 * each action. Handlers that need the network first show a connectivity alert and stop when
 * offline, and most failures are logged or ignored rather than shown.
 */
using FFImageLoading;
using Plugin.Connectivity;
using Plugin.Share;
using Plugin.Share.Abstractions;
using CalnoRo.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.StyleSheets;
using Xamarin.Forms.Xaml;
using CalnoRo.Views.Templates;
using CalnoRo.Models;
using Newtonsoft.Json;
using Microsoft.AppCenter.Analytics;
using CalnoRo.Helpers;
using System.Timers;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleDestinationDetailPage : ContentPage
    {
        /// <summary>
        /// Kept from the constructor so the tap handlers can read the item's id and links after the
        /// page is built.
        /// </summary>
        SingleDestinationModel item_;
        /// <summary>
        /// Taken from the BindingContext that the XAML sets; it is null if that context is of
        /// another type.
        /// </summary>
        private SingleDestinationDetailVM vm;
        /// <summary>
        /// Makes OnAppearing fetch favourites only once, and stays false if that fetch throws so
        /// the next appearance tries again.
        /// </summary>
        bool isLoaded = false;
        /// <summary>
        /// When null or empty, the favourite lookup is skipped and the item is shown as already
        /// favourited.
        /// </summary>
        string ScreenType;
        /// <summary>
        /// Fills the page from item. The type-specific rows and the action button label come from
        /// item.type. If any step throws, the page shows the message and pops itself once it is
        /// shown, so the page is expected to be pushed modally.
        /// </summary>
        public SingleDestinationDetailPage(SingleDestinationModel item, string pageTitle, string ScreenType)
        {
            // A failure here is only written to the console, and filling the controls below still
            // runs.
            try
            {
                this.ScreenType = ScreenType;
                InitializeComponent();
                Content = rootContent;
                vm = BindingContext as SingleDestinationDetailVM;

            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
         
            try
            {
                item_ = item;
                if (item != null)
                {
                    // Not awaited, so the favourite icon changes whenever the lookup finishes,
                    // which can be after the constructor returns.
                    CheckingFavouriteExistsAsync(item.id);
                    title.Text = item.title;
                   orgImg.Source = item.organiser_image;
                    headertitle.Text = item.title;
                    organisation.Text = item.organiser;
                    // These comparisons are case-sensitive but the switch below lowercases the
                    // type, so a type of "View" takes item.description here yet still gets the
                    // view rows.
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
                    // A null or empty featured image falls back to the bundled app icon.
                    headerImage.Source = string.IsNullOrEmpty(item.featured_image) ? "RCAppIcon.jpg" : item.featured_image;

                    promoteLayout.IsVisible = item.promote;
                    // An unrecognised type adds no detail rows and leaves typeBtn with its XAML
                    // text, which TypeBtn_Clicked then matches to no case.
                    switch(item.type.ToLower())
                    {
                        case "run":
                            
                            // The labels set in these cases are lowercased and matched in
                            // TypeBtn_Clicked ("run", "see", "explore", "read"), so renaming a
                            // label means changing that switch too.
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
                else
                {
                    // A null item only raises an alert, and the page stays open, unlike the
                    // failure path below.
                    DisplayAlert(null, "Unable to load content", "OK");
                }

            }
            catch (Exception e)
            {
                DisplayAlert(null, e.Message, "OK");
                // The page is not yet on the navigation stack while it is being built, so the pop
                // waits for Appearing. The handler is never removed.
                Appearing += (sender, args) => Navigation.PopModalAsync();
            }
        }
            /// <summary>
            /// With a ScreenType, it asks the view model with the stored email, which is null if
            /// none is stored, and sets the icon and text from the answer. The texts "Favorite" and
            /// "Favorited" are what FavItem_Tapped reads to choose between adding and deleting.
            /// Exceptions are not caught here.
            /// </summary>
            protected async void CheckingFavouriteExistsAsync(long? id)
            {
                if (!string.IsNullOrEmpty(ScreenType))
                {
                    if (await vm?.GetFavorite(Xamarin.Essentials.Preferences.Get(AppConstants.KEY_EMAIL, null), id))
                    {
                        favImg.DestintaionItemImage = "ItemAdded.png";
                        favImg.DestintaionItemText = "Favorited";
                    }
                    else
                    {
                        favImg.DestintaionItemImage = "favourites_inactive.png";
                        favImg.DestintaionItemText = "Favorite";
                    }
                }
                else
                {
                    favImg.DestintaionItemImage = "ItemAdded.png";
                    favImg.DestintaionItemText = "Favorited";
                }

            }
            /// <summary>
            /// On the first appearance, cv shows the indicator while the favourites are fetched for
            /// the stored email. The result is discarded here, because the icon comes from
            /// CheckingFavouriteExistsAsync. With no stored email the fetch is skipped, but the
            /// load still counts as done.
            /// </summary>
            protected override async void OnAppearing()
            {
                try
                {
                    if (!isLoaded)
                    {
                        cv.Content = indicator;
                        string email = Xamarin.Essentials.Preferences.Get(AppConstants.KEY_EMAIL, null);
                        if (!string.IsNullOrEmpty(email))
                        {
                            await vm?.GetFavorite(email, item_.id);
                        }
                        // Reached only if the fetch did not throw.
                        isLoaded = true;
                    }
                }
                catch (Exception e)
                {
                    RLog.RLogError(e.StackTrace, e.Message);
                }
                finally
                {
                    // Runs on every appearance, including later ones where nothing was loaded.
                    cv.Content = originalContent;
                }
                // Called after the awaited load, so the base handling runs once the fetch has
                // finished.
                base.OnAppearing();
            }

            private void More_Tapped(object sender, EventArgs e)
            {
            }

            /// <summary>
            /// Pops this page off the modal stack without awaiting the pop.
            /// </summary>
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

            private void Book_Tapped(object sender, EventArgs e)
            {
                // When offline, the alert is shown without waiting for it and nothing else
                // happens.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                    return;
                }
                try
                {
                    // The analytics entry and the page opened below use the same fixed booking
                    // address.
                    Analytics.TrackEvent("Book Clicked", new Dictionary<string, string> { { "Booking", "https://www.booking.com/" } });
                    string bookTitle = "Book travel to " + item_.destination_title;
                    // The last argument of PushModalAsync turns off the push animation.
                    Navigation.PushModalAsync(new WebViewPage(bookTitle, "https://www.booking.com/", 0, "", true), false);
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Chooses the action from the tapped button's lowercased label, as set in the
            /// constructor. A label that matches no case does nothing. Any exception, such as a
            /// sender that is not a Button, is logged.
            /// </summary>
            private async void TypeBtn_Clicked(object sender, EventArgs e)
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                    return;
                }
                try
                {
                    string type = (sender as Button).Text.ToLower();
                    switch (type)
                    {
                        case "run":
                            string runTitle = title.Text ?? "";
                            // gpx_file is placed as the embedded video's path segment. For
                            // example, "abc" gives an address ending in
                            // /embed/abc?autoplay=1&vq=small.
                            string runUrl = "http://www.youtube.com/embed/" + item_.gpx_file + "?autoplay=1&vq=small";
                            Analytics.TrackEvent("Run Clicked", new Dictionary<string, string> { { "Run", runUrl ?? "" } });
                            await Navigation.PushModalAsync(new WebViewPage(runTitle, runUrl, item_.id, type, false), false);
                            break;
                        case "see":
                            // Null addresses are recorded as empty strings in analytics, but the
                            // page still gets the raw value.
                            Analytics.TrackEvent("View Clicked", new Dictionary<string, string> { { "See", item_.view_image_url ?? "" } });
                            await Navigation.PushModalAsync(new WebViewPage(title.Text ?? "", item_.view_image_url, item_.id, type, true), false);
                            break;
                        case "explore":
                            // Unlike the favourite calls, these reads default to "", which is what
                            // leaves the empty segments described below.
                            string userName = Xamarin.Essentials.Preferences.Get(AppConstants.KEY_USERNAME, "");
                            string email = Xamarin.Essentials.Preferences.Get(AppConstants.KEY_EMAIL, "");
                            string gameUrl = item_.base_url;
                            string partnerId = item_.partner_id;
                            string partnerToken = item_.partner_token;
                            string huntId = item_.treasure_hunt_id;
                            string userId = item_.user_id;
                            string cityId = item_.city_id;
                            // The order is fixed, and the user name is encoded as one segment.
                            // With base "B" and values p, t, e, u, n, c, h, the result is
                            // B/p/t/e/u/n/c/h. A missing email or user name from Preferences
                            // leaves an empty segment, as in B/p/t//u/n/c/h.
                            gameUrl = gameUrl + "/" + partnerId + "/" + partnerToken + "/" + email + "/" + userId + "/" + Uri.EscapeDataString(userName) + "/" + cityId + "/" + huntId;
                            // Only the game's base address is tracked: the rest carries the partner
                            // token and the user's email and name.
                            Analytics.TrackEvent("Explore/Play Clicked", new Dictionary<string, string> { { "Play", item_.base_url ?? "" } });
                            // Opens a separate page type, titled with item_.title rather than the
                            // label text.
                            await Navigation.PushModalAsync(new WebviewGamifyi(item_.title, gameUrl, item_.id, type, true), false);
                            break;
                        case "read":
                            Analytics.TrackEvent("Read Clicked", new Dictionary<string, string> { { "Read", item_.read_site_url ?? "" } });
                            // title.Text is passed here without the empty-string fallback that the
                            // other cases use.
                            await Navigation.PushModalAsync(new WebViewPage(title.Text, item_.read_site_url, item_.id, type, true), false);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    RLog.RLogError(ex.StackTrace, ex.Message);
                }
            }

            /// <summary>
            /// Decides between adding and deleting from the text currently shown, not from a fresh
            /// lookup. The icon and text change only when the view model returns true, so a failed
            /// call leaves the state as it was and a second tap repeats the same action.
            /// </summary>
            private async void FavItem_Tapped(object sender, EventArgs e)
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                    return;
                }
                if (favImg.DestintaionItemText == "Favorite")
                {
                    // The email comes from Preferences with a null default, so a user with no
                    // stored email sends null.
                    if (await vm?.AddFavorite(Xamarin.Essentials.Preferences.Get(AppConstants.KEY_EMAIL, null), item_.id))
                    {
                        Analytics.TrackEvent("Favorite Add/Delete Clicked", new Dictionary<string, string> { { "Favorite", "Added --> ID:" + item_.id } });
                        favImg.DestintaionItemImage = "ItemAdded.png";
                        favImg.DestintaionItemText = "Favorited";
                    }
                }
                else if (await vm?.DeleteFavorite(Xamarin.Essentials.Preferences.Get(AppConstants.KEY_EMAIL, null), item_.id))
                {
                    Analytics.TrackEvent("Favorite Add/Delete Clicked", new Dictionary<string, string> { { "Favorite", "Deleted --> ID:" + item_.id } });
                    favImg.DestintaionItemImage = "favourites_inactive.png";
                    favImg.DestintaionItemText = "Favorite";
                }
            }

            private void Share_Tapped(object sender, EventArgs e)
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                    return;
                }
                try
                {
                    Analytics.TrackEvent("Share Clicked", new Dictionary<string, string> { { "Share", "Sharing..." } });
                    // Every platform other than iOS gets the Android link.
                    string appLink = Device.RuntimePlatform == "iOS" ? AppConstants.IOS_APP_LINK : AppConstants.ANDROID_APP_LINK;
                    // Built from the title and description as currently shown, so the shared text
                    // matches the type-specific description chosen in the constructor.
                    ShareMessage message = new ShareMessage
                    {
                        Text = title.Text + Environment.NewLine + description.Text + Environment.NewLine
                            + "- Example Region RunCation." + Environment.NewLine
                            + "For more details, Download the app from this link." + Environment.NewLine
                            + appLink,
                        Title = "E.R RunCation"
                    };
                    // The returned task is not awaited, so only exceptions thrown synchronously
                    // reach the log below.
                    CrossShare.Current.Share(message, null);
                }
                catch (Exception ex)
                {
                    RLog.RLogError(ex.StackTrace, ex.Message);
                }
            }
    }
}
