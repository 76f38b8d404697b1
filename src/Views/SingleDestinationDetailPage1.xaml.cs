/*
 * Shows a modal, swipeable carousel of destination details built from a passed-in list, opening at
 * a given index. Each carousel selection stores the shown item's model and description text, then
 * asks the view model whether that item is a favourite and updates one favourite button shared by
 * all items. The share, book and favourite handlers all act on that stored model, so they depend
 * on a selection having run first. The constructor builds the carousel source before it subscribes
 * and sets the start position, so the selection handler can always index into it.
 */
using System;
using System.Collections.Generic;
using CarouselView.FormsPlugin.Abstractions;
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using Plugin.Share;
using Rg.Plugins.Popup.Extensions;
using CalnoRo.Helpers;
using CalnoRo.Models;
using CalnoRo.ViewModels;
using CalnoRo.Views.Templates;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PopupNavigation = Rg.Plugins.Popup.Services.PopupNavigation;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class SingleDestinationDetailPage1 : ContentPage
    {
        /// <summary>
        /// Input items; each position here matches the same position in source and in the carousel.
        /// </summary>
        ObservableRangeCollection<SingleDestinationModel> listSource;
        /// <summary>
        /// One template per input item, in the same order, used as the carousel's ItemsSource.
        /// </summary>
        List<SingleDestinationDetailItemTemplate> source = new List<SingleDestinationDetailItemTemplate>();

        /// <summary>
        /// Model of the item currently selected in the carousel; stays null until the selection
        /// handler first runs.
        /// </summary>
        SingleDestinationModel model;

        /// <summary>
        /// Whatever BindingContext holds after InitializeComponent, cast to the view model; null if
        /// it is any other type.
        /// </summary>
        SingleDestinationDetailVM vm;
        /// <summary>
        /// Description of the selected item, chosen in the selection handler and read by sharing.
        /// </summary>
        string decriptionStr = "";

        /// <summary>
        /// One booking URL for the whole page, not per item; an empty value turns booking off.
        /// </summary>
        string bookingUrl = string.Empty;


        /// <summary>
        /// Keeps this call order: the items are built before the handler is attached, and the
        /// handler is attached before Position is set, so setting the start index finds a filled
        /// source.
        /// </summary>
        public SingleDestinationDetailPage1(ObservableRangeCollection<SingleDestinationModel> listSource, int index,string bookingUrl,string title)
        {
            InitializeComponent();
            vm = BindingContext as SingleDestinationDetailVM;
            this.listSource = listSource;

            this.bookingUrl = bookingUrl;
            titleLbl.Text = title;

            CarouselItemSourceInit();

            carousel.PositionSelected += Carousel_PositionSelected;

            carousel.Position = index;
        }

        /// <summary>
        /// Runs on every carousel selection; e.NewValue indexes source because both share the input
        /// list's order.
        /// </summary>
        private async void Carousel_PositionSelected(object sender, PositionSelectedEventArgs e)
        {
            int position = e.NewValue;

            if (source[position] is SingleDestinationDetailItemTemplate view)
            {
                model = view.Model;


                // Description fallback order is description, then description_of_game, then
                // description_view. If all three are empty, decriptionStr is empty.
                if (model != null && !string.IsNullOrEmpty(model.description))
                {
                    decriptionStr = model.description;
                }
                else if (model != null && !string.IsNullOrEmpty(model.description_of_game))
                {
                    decriptionStr = model.description_of_game;
                }
                else if (model != null && !string.IsNullOrEmpty(model.description_view))
                {
                    decriptionStr = model.description_view;
                }
                else
                {
                    decriptionStr = "";
                }

                // The spinner replaces the favourite button until this item's lookup ends.
                favLoader.IsRunning = true; favImg.IsVisible = false;

                // The lookup uses the stored email, which may be null when nobody is signed in.
                // A fast swipe can let an earlier lookup finish after a later one, so the shared
                // button and loader are set only while the item that started the call is shown.
                var isFavourite = await vm?.GetFavorite(Preferences.Get(AppConstants.KEY_EMAIL, null), view.ItemId);

                if (view.Model == model)
                {
                    favLoader.IsRunning = false; favImg.IsVisible = true;

                    if (isFavourite)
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

                // The item's own flags are stored even when the shared button was left alone, so
                // each item keeps its last known favourite state.
                view.IsLoaded = true;

                view.IsFavourited = isFavourite;

            }
        }

        /// <summary>
        /// Tags each template with its model's id, so favourite changes can find every template
        /// showing the same id.
        /// </summary>
        void CarouselItemSourceInit()
        {
            for (int i = 0; i < listSource.Count; i++)
            {
                var model = listSource[i];

                source.Add(new SingleDestinationDetailItemTemplate(model) { ItemId = model.id });
            }

            carousel.ItemsSource = source;
        }

        /// <summary>
        /// Sends the selected item's title, its chosen description, a tagline and a store link to
        /// the system share sheet. With no connection it shows an alert and shares nothing.
        /// </summary>
        private void ShareItem_Tapped(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }

            try
            {
                // Only the store link differs between platforms; iOS gets the iOS link and every
                // other platform the Android one.
                if (Device.RuntimePlatform == "iOS")
                {
                    var share = CrossShare.Current.Share(new Plugin.Share.Abstractions.ShareMessage
                    {
                        Text = model.title + Environment.NewLine
                                + decriptionStr + Environment.NewLine
                            + "- " + "Madhya Pradesh RunCation." + Environment.NewLine
                            + "For more details, Download the app from this link." + Environment.NewLine
                            + AppConstants.IOS_APP_LINK
                        ,
                        Title = "M.P RunCation"
                    });
                }
                else
                {
                    var share = CrossShare.Current.Share(new Plugin.Share.Abstractions.ShareMessage
                    {
                        Text = model.title + Environment.NewLine
                                + decriptionStr + Environment.NewLine
                            + "- " + "Madhya Pradesh RunCation." + Environment.NewLine
                            + "For more details, Download the app from this link." + Environment.NewLine
                            + AppConstants.ANDROID_APP_LINK
                        ,
                        Title = "M.P RunCation"
                    });
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not shown to the user.
                RLog.RLogError(ex.StackTrace, ex.Message);
            }
        }

        private void ClosePage_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Opens the booking URL in a modal web view with no animation, titled with the selected
        /// item's destination_title. With no connection it only shows an alert, and with an empty
        /// URL it does nothing.
        /// </summary>
        private void Book_Tapped(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }

            try
            {
                if (!string.IsNullOrEmpty(bookingUrl))
                {
                    // The analytics event carries the booking URL as its only property.
                    Analytics.TrackEvent("Book Clicked", new Dictionary<string, string> 
                                                            { 
                                                                { "Booking", bookingUrl } 
                                                            });

                    var title = "Book travel to " + model.destination_title;
                    Navigation.PushModalAsync(new WebViewPage(title, bookingUrl, 0, "", true), false);
                }
            }
            catch (Exception ex)
            {
                RLog.RLogError(ex.StackTrace, ex.Message);
            }
        }

        /// <summary>
        /// Toggles the selected item's favourite state. The button's current label picks the call:
        /// "Favorite" adds and any other label deletes. Nothing happens without a stored email or a
        /// view model.
        /// </summary>
        private async void FavItem_Tapped(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }

            var email = Preferences.Get(AppConstants.KEY_EMAIL, null);

            if (string.IsNullOrEmpty(email) || vm == null)
            {
                return;
            }
            favLoader.IsRunning = true; favImg.IsVisible = false;
            bool added = false;

            // The label is the only record of the current state here, so it has to stay in step
            // with the image set in both branches.
            if (favImg.DestintaionItemText == "Favorite")
            {
                added = await vm?.AddFavorite(email, model.id);

                // When the call returns false, the label and image stay as they were, and the loop
                // below copies that unchanged state.
                if (added)
                {
                    Analytics.TrackEvent("Favorite Add/Delete Clicked", new Dictionary<string, string> 
                                                { { "Favorite", "Added --> ID:" + model.id } });
                    favImg.DestintaionItemImage = "ItemAdded.png";
                    favImg.DestintaionItemText = "Favorited";
                }
            }
            else
            {
                added = await vm?.DeleteFavorite(email, model.id);

                if (added)
                {
                    Analytics.TrackEvent("Favorite Add/Delete Clicked", new Dictionary<string, string> 
                                                { { "Favorite", "Deleted --> ID:" + model.id } });
                    favImg.DestintaionItemImage = "favourites_inactive.png";
                    favImg.DestintaionItemText = "Favorite";
                }
            }

            // Every template with the same id is updated, not only the shown one, so duplicates in
            // the list stay in step.
            foreach (var item in source)
            {
                if (item.ItemId == model.id)
                {
                    item.IsFavourited = favImg.DestintaionItemText == "Favorited";
                }
            }

            favLoader.IsRunning = false; favImg.IsVisible = true;
        }
        /// <summary>
        /// With popups open, the back press closes all of them and is consumed so the page stays;
        /// otherwise default back handling runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                Navigation.PopAllPopupAsync();
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}
