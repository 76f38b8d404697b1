/*
 * Shows a web page in a modal screen with a title header and a back button. Wv_Navigating hides
 * the web view and Wv_Navigated shows it again, first running scripts that hide headers, footers,
 * comments and similar page parts when the type is "read". When the type is "run", each appearance
 * reports a completed run to the server using the stored email and the id, and changes orientation
 * rules. iOS goes through the IOrientationHandler service, other platforms get a message, and
 * disappearing reverses the change.
 */
using CalnoRo.Helpers;
using CalnoRo.Interfaces;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : ContentPage
    {
        /// <summary>
        /// The type argument picks the behaviour: "read" hides page parts after navigation and
        /// "run" reports completion and changes orientation. isHeaderVisible takes effect only on
        /// Android.
        /// </summary>
        public WebViewPage(string title, string source, long? id, string type, bool isHeaderVisible = true)
        {
            InitializeComponent();
            header.Text = title;
            wv.Source = source;
            this.type = type;
            // type is assigned before the handler is attached, so Wv_Navigated already sees the
            // right type when it first fires.
            wv.Navigated += Wv_Navigated;
            this.id = id;
            // Other platforms always show the header frame, whatever isHeaderVisible says.
            if (Device.RuntimePlatform == Device.Android)
            {
                headerFrame.IsVisible = isHeaderVisible;
            }
            else
            {
                headerFrame.IsVisible = true;
            }
            email = Preferences.Get(AppConstants.KEY_EMAIL, null);
            // The flag is read and then reset to false, so a page created later starts with false
            // unless something sets the flag again.
            isLoad = Preferences.Get(AppConstants.KEY_IS_BACK_LOADER, false);
            Preferences.Set(AppConstants.KEY_IS_BACK_LOADER, false);
        }



        bool isLoad = false;
        string source = string.Empty;
        string type = string.Empty;
        /// <summary>
        /// Runs after every finished navigation, including links followed inside the page, so the
        /// hiding scripts run again on each new document.
        /// </summary>
        async void Wv_Navigated(object sender, WebNavigatedEventArgs e)
        {

            // The match is exact and case-sensitive, so "Read" does not hide anything.
            if (type.Equals("read"))
            {
                // Each script is awaited before the next one starts, so they run in this order.
                // The indexes [0] and [1] select the first and second element carrying that class.
                await wv.EvaluateJavaScriptAsync("document.getElementById('masthead').style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('site-header')[0].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementById('colophon').style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('clearfix')[0].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementById('df-header-wrapper').style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('df-header')[0].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('df-header-3')[0].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementById('df-footer-wrapper').style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('df-footer-light')[0].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('lazy-wrapper')[0].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementById('mw-head-base').style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementById('mw-head').style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementById('mw-panel').style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementById('footer').style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementById('breadcrumbs').style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementById('comments').style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementById('secondary').style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('default-wp-page clearfix')[0].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('related-posts-main-title')[0].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('related-posts clearfix')[0].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('df-breadcrumb-container')[0].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('df-social-share')[0].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('df-author-box-wrap')[0].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('df-post-pagination')[0].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('df-post-pagination')[1].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('df-comments-wrap')[0].style.display = 'none';");
                await wv.EvaluateJavaScriptAsync("document.getElementsByClassName('df-related-post')[0].style.display = 'none';");
            }
            // Shows the content, hides the loading indicator and enables the back button. These
            // steps run for every type, once any scripts have finished.
            wv.IsVisible = true;
            indicator.IsVisible = false;
            backBtnID.IsEnabled = true;
        }

        private void Wv_BindingContextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The view stays hidden from the start of navigation until Wv_Navigated finishes. For
        /// "read" pages this means the content appears only after the page parts are hidden.
        /// </summary>
        private void Wv_Navigating(object sender, WebNavigatingEventArgs e)
        {
            wv.IsVisible = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (type == "run")
            {
                // Not awaited and its result is ignored, so the orientation change below goes
                // ahead without waiting for the request. Because this is in OnAppearing, the
                // request is sent every time the page appears.
                AddToCompletedRun();

                if (Device.RuntimePlatform == Device.iOS)
                {

                    // Any exception from getting or calling the orientation service is written to
                    // the console and does not stop the page.
                    try
                    {
                        DependencyService.Get<IOrientationHandler>().ForceLandscape();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("WVError:: " + ex.Message);
                    }
                }
                else
                {
                    // Sends the message with this page as the sender.
                    MessagingCenter.Send(this, "allowLandScapePortrait");
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Undoes the orientation change from OnAppearing: portrait on iOS, and the
            // "preventLandScape" message on other platforms.
            if (type == "run")
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    try
                    {
                        DependencyService.Get<IOrientationHandler>().ForcePortrait();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("WVError:: " + ex.Message);
                    }
                }
                else
                {
                    MessagingCenter.Send(this, "preventLandScape");
                }
            }
        }

        private void Back_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Removes this page from the modal stack.
                Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                RLog.RLogError(ex.StackTrace, ex.Message);
            }
        }

        string email = string.Empty;
        /// <summary>
        /// The constructor always overwrites this value.
        /// </summary>
        long? id = 0;

        /// <summary>
        /// Sends a GET request with the email and id in the query string. It returns true only for
        /// a 200 response. For any other status it logs the status, and for a thrown exception it
        /// logs the exception, and in both cases it returns false.
        /// </summary>
        private async Task<bool> AddToCompletedRun()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // The email is URL-escaped, and a null email becomes empty. For id 42 the
                    // query ends in post_id=42, and a null id leaves post_id empty.
                    string url = $"{AppConstants.ServerUrl}/admin/api/city/add_completed_runs/?user_email={Uri.EscapeDataString(email ?? string.Empty)}&post_id={id}";
                    HttpResponseMessage response = await client.GetAsync(url);
                    // Both checks are needed to return true. A 201 or 204 response passes
                    // IsSuccessStatusCode but is still logged and returns false.
                    if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                    else
                    {
                        RLog.RLogError("WV-->", $"Error :: {response.StatusCode}");
                    }
                }
            }
            catch (Exception ex)
            {
                RLog.RLogError(ex.StackTrace, ex.Message);
            }
            return false;
        }
    }
}
