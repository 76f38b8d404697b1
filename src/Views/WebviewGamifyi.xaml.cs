/*
 * Shows a web address in a modal WebView page under an optional title bar. On iOS the web view
 * starts hidden behind a loading indicator until the first Navigated event; on other platforms it
 * shows at once. The email read from preferences and the id passed in build a GET to the server
 * that returns true only on HTTP 200, and logs and returns false otherwise. A separate view-model
 * class holds a settable delegate that runs a script and yields a string result.
 */
using Plugin.Connectivity;
using CalnoRo.Helpers;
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
    public partial class WebviewGamifyi : ContentPage
    {
        string mSource = string.Empty;
        string type = string.Empty;
        long? id = 0;
        string email = string.Empty;
        bool isHeaderVisible = true;
        public WebviewGamifyi(string title, string source, long? id, string type, bool isHeaderVisible = true)
        {
            Console.WriteLine("WebviewGamifyi test "+ source);
            InitializeComponent();
            header.Text = title;
            mSource = source;
            gamifyiWV.Source = source;
            this.type = type;
            this.id = id;
            headerFrame.IsVisible = isHeaderVisible;
            this.isHeaderVisible = isHeaderVisible;
            // On iOS the indicator shows first, and GamifyiWV_Navigated swaps it for the web view
            // once a page loads.
            if (Device.RuntimePlatform == "iOS")
            {
                indicatorGV.IsVisible = true;
                gamifyiWV.IsVisible = false;
            } else
            {
                indicatorGV.IsVisible = false;
                gamifyiWV.IsVisible = true;
            }
            // A missing key gives null, and AddToCompletedRun replaces null with an empty string
            // before escaping.
            email = Preferences.Get(AppConstants.KEY_EMAIL, null);
        }

        private void GamifyiWV_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // This runs after every navigation, so later loads just set the same visibility again.
            indicatorGV.IsVisible = false;
            gamifyiWV.IsVisible = true;
        }

        private void Wv_BindingContextChanged(object sender, EventArgs e)
        {
           
        }

        private void Wv_Navigating(object sender, WebNavigatingEventArgs e)
        {
           
        }

        private void Back_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The returned task is not awaited, so this catch only sees exceptions thrown
                // synchronously.
                Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                RLog.RLogError(ex.StackTrace, ex.Message);
            }
        }
         private async Task<bool> AddToCompletedRun()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // The email is URL-escaped, and a null id formats as empty, giving "post_id=".
                    string apiUrl = string.Format(AppConstants.ServerUrl + "/admin/api/city/add_completed_runs/?user_email={0}&post_id={1}",Uri.EscapeDataString(email ?? string.Empty),id);
                    HttpResponseMessage response = await client.GetAsync(apiUrl);
                    // IsSuccessStatusCode accepts any 2xx code, but only 200 counts here, so a 204
                    // is logged and returns false.
                    if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                    else
                    {
                        RLog.RLogError("DEV-->", "Error :: " + response.StatusCode);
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
    public class WebViewGamifyiVM
    {
        private Func<string, Task<string>> _evaluateJavascript;
        /// <summary>
        /// Takes a script and returns a task with its string result, and stays null until assigned.
        /// </summary>
        public Func<string, Task<string>> EvaluateJavascript
        {
            get
            {
                return _evaluateJavascript;
            }
            set
            {
                _evaluateJavascript = value;
            }
        }
    }
}
