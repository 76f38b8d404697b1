/*
 * Code-behind for a modal page that sends the user's typed feedback through the bound
 * FeedbackViewModel. Sending checks connectivity, rejects empty text, records an analytics event
 * and shows a loading popup while it awaits the view model. It then dismisses the popup and
 * reports the result, and the modal closes only on success.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using CalnoRo.Helpers;
using CalnoRo.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendFeedbackPage : ContentPage
    {
        public SendFeedbackPage()
        {
            InitializeComponent();
        }

        void Back_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        private async void Send_Clicked(object sender, EventArgs e)
        {
            // When offline, this returns before any analytics or popup, so nothing needs undoing.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(null, AppConstants.InternetCheckMessage,
                               AppConstants.OKBtn);
                return;
            }
            try
            {
                // Null or empty text skips sending and only prompts the user.
                if (!string.IsNullOrEmpty(feedbackStr.Text))
                {
                    Analytics.TrackEvent("Send Feedback Clicked", new Dictionary<string, string> {
                                        { "Feedbacks", feedbackStr.Text ?? ""}});
                    await Navigation.PushPopupAsync(new RCLoader(), true);
                    var res = await (BindingContext as FeedbackViewModel)?.SendFeedbackAsync(feedbackStr.Text);
                    // The loader popup is removed before the alert so it does not sit over the
                    // message.
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        await Navigation.PopAllPopupAsync(true);
                    }
                    if (res)
                    {
                        await DisplayAlert(null, "Thank you for giving your feedback! Successfully Sent!", "OK");
                        await Navigation.PopModalAsync();
                    }
                    else
                        await DisplayAlert(null, "Something went wrong please try again.", "OK");
                }
                else
                {
                    await DisplayAlert(null, "Please enter feedback!.", "OK");
                }
            }
            catch (Exception ex)
            {
                // After logging, any loader left open by a failure mid-send is closed, so the page
                // stays usable.
                RLog.RLogError(ex.StackTrace, ex.Message);
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await Navigation.PopAllPopupAsync(true);
                }
                await DisplayAlert(null, "Something went wrong please try again.", "OK");
            }
        }

    }
}
