/*
 * Shows one destination: a header with title, location, image and description, an optional ad
 * banner, and a list of sub-items. Picking a list item opens a detail page modally, passing the
 * whole list and the picked index. Tapping the banner opens the stored ad link in a web view page.
 */
using CalnoRo.Helpers;
using CalnoRo.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleContentPageItemTemplate : ContentView
    {
        /// <summary>
        /// Kept from the constructor so the selection handler can pass the destination title to the
        /// detail page.
        /// </summary>
        private DestinationModel item_;
        /// <summary>
        /// An empty value means no ad, and the tap handler then does nothing.
        /// </summary>
        private string adLink = "";
        public SingleContentPageItemTemplate(DestinationModel item)
        {
            InitializeComponent ();
            item_ = item;
            UIInit(item);
        }

        public int Index
        {
            get;set;
        }

        public bool IsFavourited
        {
            get; set;
        }

        public DestinationModel Model
        {
            get; set;
        }

        public bool IsLoaded
        {
            get; set;
        }

        public long? ItemId
        {
            get; set;
        }

        public bool IsLoaderRunning
        {
            get
            {
                return indicator.IsRunning;
            }
            set
            {
                indicator.IsRunning = value;
            }
        }

        /// <summary>
        /// The getter casts ItemsSource, so anything assigned there other than this collection type
        /// makes the getter throw.
        /// </summary>
        public ObservableRangeCollection<SingleDestinationModel> ListSource
        {
            get
            {
                return (ObservableRangeCollection<SingleDestinationModel>)lv.ItemsSource;
            }
            set
            {
                lv.ItemsSource = value;
            }
        }

        private void UIInit(DestinationModel item)
        {
            headerTitle.Text = item.title;
            location.Text = item.location;
            headerImage.Source = item.image;
            description.Text = item.description;

            // A null or empty ad_link hides the banner and resets adLink, so a tap never opens a
            // stale link.
            if (!string.IsNullOrEmpty(item.ad_link))
            {
                adUnitSpaceID.IsVisible = true;
                adLink = item.ad_link;
            }
            else
            {
                adUnitSpaceID.IsVisible = false;
                adLink = "";
            }
        }

        private void lv_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = (ListView)sender;

            // Clearing SelectedItem in the finally block fires this handler again with null, and
            // this return stops that second call from navigating.
            if (listView.SelectedItem == null)
            {
                return;
            }
            try
            {
                if (listView.SelectedItem is SingleDestinationModel post)
                {
                    // The index lets the detail page start at the tapped entry within the full
                    // list.
                    int selectedItemIndex = ListSource.IndexOf(post);

                    Navigation.PushModalAsync(new SingleDestinationDetailPage1(ListSource, selectedItemIndex, Model.booking, item_.title), false);
                }
            }
            catch (Exception ex)
            {
                RLog.RLogError(ex.StackTrace, ex.Message);
            }
            finally
            {
                // The selection is reset so that tapping the same item again raises ItemSelected.
                try
                {
                    listView.SelectedItem = null;
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex);
                }
            }
        }

        private void More_Tapped(object sender, EventArgs e)
        {
        }


        private async void Ad_Unit_Tapped(object sender, EventArgs e)
        {
            if(!string.IsNullOrEmpty(adLink))
            {
                await Navigation.PushModalAsync(new WebViewPage("Promotion", adLink, 0, "", true), false);
            }
        }
    }
}
