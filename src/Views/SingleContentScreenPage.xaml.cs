/*
 * Shows a swipeable carousel of destinations, one template per entry of the passed collection,
 * starting at a given index. Each selected position stores its model and description in page
 * fields and loads that item's favourite state and detail list through the view model. The
 * favourite, booking and share handlers read those fields, so they act on the most recently
 * selected item. The back button closes any open popups before leaving the page.
 */
using CarouselView.FormsPlugin.Abstractions;
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using Plugin.Share;
using Plugin.Share.Abstractions;
using CalnoRo.Helpers;
using CalnoRo.Models;
using CalnoRo.ViewModels;
using CalnoRo.Views.Templates;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;

using Xamarin.Essentials;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleContentScreenPage : ContentPage
    {
        ObservableRangeCollection<DestinationModel> destinationsSource;
        SingleDestinationViewModel vm;
        /// <summary>
        /// One template per destination, in the same order as destinationsSource, so a carousel
        /// position is also an index into this list.
        /// </summary>
        List<SingleContentPageItemTemplate> source = new List<SingleContentPageItemTemplate>();
        /// <summary>
        /// The model of the most recently selected carousel item, set by Carousel_PositionSelected
        /// and read by the book, favourite and share handlers; it stays null until a position has
        /// been selected.
        /// </summary>
        DestinationModel model;
        /// <summary>
        /// The description of the selected item, or an empty string when it has none, so the share
        /// text never contains "null".
        /// </summary>
        string decriptionStr = "";

        public SingleContentScreenPage(ObservableRangeCollection<DestinationModel> destinationsSource, int index)
        {
            try
            {

                InitializeComponent();
                vm = BindingContext as SingleDestinationViewModel;


                this.destinationsSource = destinationsSource;

                // The templates must exist before Position is set, because Position indexes into
                // the ItemsSource built here.
                CarouselItemSourceInit();

                // The position is set before the handler is attached, so this first assignment is
                // not passed to Carousel_PositionSelected; the carousel raises PositionSelected for
                // it once it is on screen.
                carousel.Position = index;
                carousel.PositionSelected += Carousel_PositionSelected;

            }
            catch (Exception exc)
            {
                // Any failure while building the page is only logged, so the page can still open
                // with an empty or partly filled carousel.
                RLog.RLogError(exc.StackTrace, exc.Message);
            }

        }

        /// <summary>
        /// Runs on each selection: it records the item as current, then loads its favourite state
        /// and detail list, with the spinner hiding the favourite button while the lookups run.
        /// </summary>
        private async void Carousel_PositionSelected(object sender, PositionSelectedEventArgs e)
        {

            int position = e.NewValue;

            // The position comes straight from the carousel, whose items are this list, so both
            // share the same indices.
            var item = source[position];

            if (item != null)
            {

                model = item.Model;

                if (model != null && !string.IsNullOrEmpty(model.description))
                {
                    decriptionStr = model.description;
                }
                else
                {
                    decriptionStr = "";
                }

                var email = Preferences.Get(AppConstants.KEY_EMAIL, null);



                try
                {

                    favLoader.IsRunning = true;
                    favImg.IsVisible = false;
                    // The item's own flag drives its template's loader, separate from the
                    // page-level favLoader.
                    item.IsLoaderRunning = true;


                    var fav = await vm?.GetFavorite(email, item.ItemId);
                    // The result is stored on the item even if the user has swiped away, so the
                    // template keeps the correct state.
                    item.IsFavourited = fav;

                    // After a swipe the button belongs to the item now shown, whose own lookup
                    // sets it.
                    if (item.Model == model)
                    {
                        if (fav == true)
                        {
                            favImg.DestintaionItemImage = "ItemAdded.png";
                            favImg.DestintaionItemText = "Favorited";
                        }
                        else
                        {
                            favImg.DestintaionItemImage = "favourites_inactive.png";
                            favImg.DestintaionItemText = "Favorite";
                        }

                        favLoader.IsRunning = false;
                        favImg.IsVisible = true;
                    }

                    // The detail list is fetched after the favourite lookup, so the button updates
                    // before the slower list load finishes.
                    var data = await vm?.GetSingleDestinationsListAsync(item.ItemId);

                    // ReplaceRange swaps the whole content, so selecting the same item again
                    // replaces the list rather than duplicating it.
                    item.ListSource.ReplaceRange(data);
                    item.IsLoaded = true;


                }
                catch (Exception exc)
                {
                    // On failure the item is marked not loaded and the button is shown again, so
                    // the spinner does not stay visible.
                    item.IsLoaded = false;
                    favLoader.IsRunning = false;
                    favImg.IsVisible = true;

                    RLog.RLogError(exc.StackTrace, exc.Message);
                }
                finally
                {
                    item.IsLoaderRunning = false;
                }


            }


        }


        /// <summary>
        /// Builds the carousel source; for three destinations and index 2, the items get Index 0, 1
        /// and 2, and the page opens on the third.
        /// </summary>
        private void CarouselItemSourceInit()
        {
            for (int i = 0; i < destinationsSource.Count; i++)
            {
                DestinationModel model = destinationsSource[i];
                source.Add(new SingleContentPageItemTemplate(model) { Model = model, ItemId = model.id, Index = i, ListSource = new ObservableRangeCollection<SingleDestinationModel>() });
            }


            carousel.ItemsSource = source;


        }

        private void ClosePage_Tapped(object sender, EventArgs e)
        {
            // The page is a modal, so closing it pops it without animation.
            Navigation.PopModalAsync(false);
        }

        private void Book_Tapped(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }

            try
            {
                if (model != null)
                {
                    // This flag is set before the web page opens, so it is already stored when
                    // that page or a later screen reads it.
                    Preferences.Set(AppConstants.KEY_IS_BACK_LOADER, true);
                    Analytics.TrackEvent("Book Clicked", new Dictionary<string, string> { { "Booking", model.booking } });

                    string headStr = "Book travel to " + model.title;
                    // The booking address is handed to the web view page along with a title built
                    // from the destination's title.
                    Navigation.PushModalAsync(new WebViewPage(headStr, model.booking, 0, "", true), false);
                }
                else
                {
                    DisplayAlert(null, "Booking Url does not exists", "OK");
                }
            }
            catch (Exception exc)
            {
                RLog.RLogError(exc.StackTrace, exc.Message);
            }

        }

        /// <summary>
        /// Adds or removes the current item as a favourite, choosing by the button text: "Favorite"
        /// means not yet added, any other text means remove.
        /// </summary>
        private async void FavItem_Tapped(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }

            var email = Preferences.Get(AppConstants.KEY_EMAIL, null);
            // Without a stored email, no favourite can be saved, so the tap does nothing.
            if (string.IsNullOrEmpty(email))
                return;

            favLoader.IsRunning = true;
            favImg.IsVisible = false;

            bool status = false;
            if (favImg.DestintaionItemText == "Favorite")
            {

                status = await vm?.AddFavorite(email, model.id);
                // The button changes only when the call reports success; otherwise it keeps its
                // previous text and image.
                if (status)
                {
                    Analytics.TrackEvent("Favorite Add/Delete Clicked", new Dictionary<string, string> { { "Favorite", "Added --> ID:" + model.id } });
                    favImg.DestintaionItemImage = "ItemAdded.png";
                    favImg.DestintaionItemText = "Favorited";
                }

            }
            else
            {
                status = await vm?.DeleteFavorite(email, model.id);
                if (status)
                {
                    Analytics.TrackEvent("Favorite Add/Delete Clicked", new Dictionary<string, string> { { "Favorite", "Deleted --> ID:" + model.id } });
                    favImg.DestintaionItemImage = "favourites_inactive.png";
                    favImg.DestintaionItemText = "Favorite";
                }

            }
            // Every carousel item with the same id gets the state the button shows after the call.
            foreach (var data in source)
            {
                // For example, if items at positions 1 and 4 both have id 7, favouriting either
                // one marks both.
                if (data.ItemId == model.id)
                {
                    data.IsFavourited = favImg.DestintaionItemText == "Favorited";
                }
            }

            favLoader.IsRunning = false;
            favImg.IsVisible = true;

        }

        private void ShareItem_Tapped(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }
            try
            {
                // Only the store link differs by platform; the rest of the message is the same.
                if (Device.RuntimePlatform == "iOS")
                {
                    CrossShare.Current.Share(new ShareMessage
                    {
                        Text = model.title + Environment.NewLine + decriptionStr + Environment.NewLine + "- Madhya Pradesh RunCation." + Environment.NewLine + "For more details, Download the app from this link." + Environment.NewLine + AppConstants.IOS_APP_LINK,
                        Title = "M.P RunCation"

                    });

                }
                else
                {
                    CrossShare.Current.Share(new ShareMessage
                    {
                        Text = model.title + Environment.NewLine + decriptionStr + Environment.NewLine + "- Madhya Pradesh RunCation." + Environment.NewLine + "For more details, Download the app from this link." + Environment.NewLine + AppConstants.ANDROID_APP_LINK,
                        Title = "M.P RunCation"

                    });
                }
            }
            catch (Exception exc)
            {
                RLog.RLogError(exc.StackTrace, exc.Message);
            }

        }


        void lv_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }


        protected override bool OnBackButtonPressed()
        {
            // The hardware back button first closes all open popups and returns true, so the page
            // stays open; with no popups it falls back to the default behaviour.
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
            {
                Navigation.PopAllPopupAsync(true);
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
