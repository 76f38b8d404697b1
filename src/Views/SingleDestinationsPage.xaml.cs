/*
 * Shows one destination. The constructor fills the header from the passed model and hands the
 * model to the view model taken from the XAML binding context. The first OnAppearing shows a
 * loader popup while the view model fetches the destination's list by model id and learns whether
 * the destination is a favourite. The favourite button's text doubles as its state: FavItem_Tapped
 * reads it to choose between adding and deleting through the view model, then flips the image and
 * text when the call reports success. Selecting a list row, booking and sharing each check
 * connectivity first, then open a modal page or the platform share sheet using the title label's
 * text as the destination name.
 */
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using CalnoRo.Helpers;
using CalnoRo.Models;
using CalnoRo.Services;
using CalnoRo.ViewModels;
using CalnoRo.Views.Templates;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalnoRo.Views
{
    public partial class SingleDestinationsPage : ContentPage
    {
        /// <summary>
        /// Taken from the BindingContext set up by InitializeComponent; if it is not a
        /// SingleDestinationViewModel it is null and the model is never stored on it.
        /// </summary>
        SingleDestinationViewModel vm;

        /// <summary>
        /// Set after the first successful load so that later OnAppearing calls skip the fetch.
        /// </summary>
        bool isLoaded;
        /// <summary>
        /// Kept from the constructor; a null or empty value makes Book_Tapped show an alert instead
        /// of opening the web page.
        /// </summary>
        string bookingUrl = string.Empty;
        int IsTapped;

        public SingleDestinationsPage(DestinationModel model,string bookingUrl)
        {
            try
            {
                InitializeComponent();
                Content = rootContent;
                vm = BindingContext as SingleDestinationViewModel;
                this.bookingUrl = bookingUrl;
                if (vm != null)
                {
                    vm.Model = model;
                }

                if (model != null)
                {

                    titleContent.Text = model.title;
                    location.Text = model.location;
                    description.Text = (model.description == null) ? "" : model.description;
                    // Falls back to the bundled app icon when the model's image is null or empty.
                    headerImage.Source = (string.IsNullOrEmpty(model.image)) ? "RCAppIcon.jpg" : model.image;
                }

                // These two strings must match what FavItem_Tapped compares against, since the
                // label text is the only record of favourite state on this page.
                favImg.DestintaionItemImage = "ItemAdded.png";
                favImg.DestintaionItemText = "Favorited";
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        protected async override void OnAppearing()
        {
            try
            {
                if (!isLoaded)
                {
                    // The loader stays open until the fetch finishes; the pops below run only when
                    // the popup stack is non-empty, so a popup already dismissed elsewhere leads
                    // to no pop.
                    await Navigation.PushPopupAsync(new RCLoader());
                    // Uses the id of the model given to the constructor, so vm.Model must have
                    // been set there.
                    await vm?.GetSingleDestinationsListAsync(vm.Model.id);
                    isLoaded = true;
                    // The button starts as favourited; the load tells whether the destination is one.
                    if (!vm.ItemAdded)
                    {
                        favImg.DestintaionItemImage = "favourites_inactive.png";
                        favImg.DestintaionItemText = "Favorite";
                    }

                    if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                        await Navigation.PopAllPopupAsync();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                RLog.RLogError(ex.StackTrace,ex.Message);
                // The loader pushed above is closed after a failed load too.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    await Navigation.PopAllPopupAsync();
            }

            // Each of these three taps only closes any open popups; the favourite, share and book
            // actions themselves live in the Tapped handlers below.
            favImg.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(_ => {
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                        Navigation.PopAllPopupAsync();

                })
            });

            shareBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(_ => {
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                        Navigation.PopAllPopupAsync();

                })
            });
            bookBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(_ => {
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                        Navigation.PopAllPopupAsync();

                })
            });

			// The base call comes after the load and the gesture setup, so it runs once they have
			// finished or failed.
			base.OnAppearing();
		}


		private async void FavItem_Tapped(object sender, EventArgs e)
        {

            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                    return;
                }

                // The label text decides the action: "Favorite" means not yet favourited, so any
                // other text, including "Favorited", takes the delete branch.
                if (favImg.DestintaionItemText == "Favorite")
                {
                    // The email saved in preferences identifies the user; if none is stored, null
                    // is passed on to the view model.
                    bool isAdded = await vm?.AddFavorite(Preferences.Get(AppConstants.KEY_EMAIL, null), vm.Model.id);
                    // Image and text change only on success, so a failed call leaves the button as
                    // it was and another tap retries the same action.
                    if (isAdded)
                    {
                        Analytics.TrackEvent("Favorite Add/Delete Clicked",
                        new Dictionary<string, string> { { "Favorite", "Added --> ID:" + vm.Model.id } }
                        );
                        favImg.DestintaionItemImage = "ItemAdded.png";
                        favImg.DestintaionItemText = "Favorited";
                    }

                }
                else
                {
                    bool isDeleted = await vm?.DeleteFavorite(Preferences.Get(AppConstants.KEY_EMAIL, null), vm.Model.id);
                    if (isDeleted)
                    {
                        Analytics.TrackEvent("Favorite Add/Delete Clicked",
                        new Dictionary<string, string> { { "Favorite", "Deleted --> ID:" + vm.Model.id } }
                        );
                        favImg.DestintaionItemImage = "favourites_inactive.png";
                        favImg.DestintaionItemText = "Favorite";
                    }

                }


            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Clears the selection on every path so that tapping the same row again raises
        /// ItemSelected once more.
        /// </summary>
        void lv_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            
            if (!CrossConnectivity.Current.IsConnected)
            {
                 // The alert is not awaited, so the method returns while it is still shown.
                 DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                ((ListView)sender).SelectedItem = null;
                return;
            }

            try
            {
                var post = e.SelectedItem as SingleDestinationModel;
                if(post!=null)
                {
                    // Opens the detail page modally without animation, passing the row, this
                    // destination's name and a tag naming this page as the caller.
                    Navigation.PushModalAsync(new SingleDestinationDetailPage(post,titleContent.Text, "From_Single_Destination"), false);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                try
                {
                    ((ListView)sender).SelectedItem = null;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }

            }
		}


        void ClosePage_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The pop is not awaited, so the handler returns before the page has closed.
                Navigation.PopModalAsync();
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        void Book_Tapped(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                 DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }
            
            try
            {
                
                // The heading is built from the title label, so a destination titled Paris gives
                // "Book travel to Paris".
                if (!string.IsNullOrEmpty(bookingUrl))
                {
                    var head= "Book travel to " + titleContent.Text;
                    Analytics.TrackEvent("Book Clicked",
                       new Dictionary<string, string> { { "Booking", bookingUrl } }
                   );
                      // Opens the booking URL modally without animation, after the click has been
                      // tracked.
                      Navigation.PushModalAsync(new WebViewPage(head, bookingUrl,0,"",true),false);

                }
                else
                {
                    DisplayAlert(null, "Booking Url doesnot exists", "OK");
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        async void PullToRefresh_Pulled(object sender, EventArgs e)
        {
        }

        void description_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void More_Tapped(object sender, EventArgs e)
        {
        }

        void ShareItem_Tapped(object sender, EventArgs e)
        {
            if(!CrossConnectivity.Current.IsConnected)
            {
                 DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                return;
            }

            try
            {
                
                // The two branches differ only in the store link appended: iOS gets IOS_APP_LINK,
                // every other platform ANDROID_APP_LINK.
                if(Device.RuntimePlatform=="iOS")
                {
                    // The message is the title, the description, a signature line and a download
                    // prompt, each on its own line, followed by the link.
                    Plugin.Share.CrossShare.Current.Share(new Plugin.Share.Abstractions.ShareMessage
                    {
                        Text = titleContent.Text+ Environment.NewLine+ description.Text + Environment.NewLine+"- Altanor Belvidor RunCation."+Environment.NewLine+"For more details, Download the app from this link."+Environment.NewLine+ AppConstants.IOS_APP_LINK,
                        Title = "M.P RunCation"
                    });
                }
                else
                {
                    Plugin.Share.CrossShare.Current.Share(new Plugin.Share.Abstractions.ShareMessage
                    {
                        Text = titleContent.Text + Environment.NewLine + description.Text + Environment.NewLine + "- Altanor Belvidor RunCation." + Environment.NewLine + "For more details, Download the app from this link." + Environment.NewLine + AppConstants.ANDROID_APP_LINK,
                        Title = "M.P RunCation"
                    });

                }
             

                
            }
            catch(Exception ex)
            {
                // Share failures are logged with stack trace and message; the user sees no alert.
                RLog.RLogError(ex.StackTrace,ex.Message); 
            }

        }
    }
}
