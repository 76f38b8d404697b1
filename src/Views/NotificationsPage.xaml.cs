/*
 * Displays notifications fetched through the view model that the XAML sets as binding context,
 * swapping the content holder between a loading indicator, the list and a message label. Each time
 * the page appears it checks connectivity, fetches, then picks the view from the fetch result and
 * item count.
 */
using Plugin.Connectivity;
using CalnoRo.Helpers;
using CalnoRo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : ContentPage
    {
        NotificationsViewModel vm;
        public NotificationsPage()
        {
            InitializeComponent();

            // The cast yields null if the XAML binding context is not this view model type.
            vm = BindingContext as NotificationsViewModel;
            Content = mainContent;
        }

        protected async override void OnAppearing()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                // When offline, no fetch happens and the content holder keeps whatever it showed
                // before.
                await DisplayAlert(null, AppConstants.InternetCheckMessage, AppConstants.OKBtn);
                base.OnAppearing();
                return;
            }
            var retVal = true;
            try
            {
                #region Notificatoin
                Device.BeginInvokeOnMainThread(() =>
                {
                    cv.Content = indicator;
                });
                retVal = await vm?.GetNotifications();
                #endregion
            }
            catch (System.Exception)
            {
                // Any exception during the fetch counts as failure, so the label shows the retry
                // message.
                retVal = false;
            }
            finally
            {
                if (retVal)
                {
                    if (vm.Notifications.Count == 0)
                    {
                        emptyLabel.Text = "You have no Notifications.";
                        cv.Content = emptyLabel;
                    }
                    else
                    {
                        cv.Content = lv;
                    }
                }
                else
                {
                    emptyLabel.Text = "Unable to load notifications try again...";
                    cv.Content = emptyLabel;
                }
            }

            base.OnAppearing();
        }

        void lv_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

        void Back_Tapped(object sender, System.EventArgs e)
        {
            // Pops the top modal page, so this page must have been pushed modally.
            Navigation.PopModalAsync();
        }
    }
}
