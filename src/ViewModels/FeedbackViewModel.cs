/*
 * Sends user feedback to the server as a GET request whose query string carries the stored user
 * name and email plus the feedback text, and reports whether the server answered 200 OK.
 */
using CalnoRo.Helpers;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace CalnoRo.ViewModels
{
    public class FeedbackViewModel
    {
        // Send Feedback
        public async Task<bool> SendFeedbackAsync(string feedbackStr)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // A missing key gives null, which the coalescing below turns into an empty
                    // parameter instead of a failure.
                    var userName = Preferences.Get(AppConstants.KEY_USERNAME, null);
                    var userEmail = Preferences.Get(AppConstants.KEY_EMAIL, null);

                    var userNameParam = Uri.EscapeDataString(userName ?? string.Empty);
                    var userEmailParam = Uri.EscapeDataString(userEmail ?? string.Empty);
                    var feedbackParam = Uri.EscapeDataString(feedbackStr ?? string.Empty);

                    string feedbackUrl = $"{AppConstants.ServerUrl}/admin/api/city/feedback/?user_name={userNameParam}&user_email={userEmailParam}&feedback={feedbackParam}";

                    var response = await client.GetAsync(feedbackUrl);

                    // A success status other than 200, such as 204, still yields false.
                    if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }

                }
            }
            catch (Exception err)
            {
                // Errors, including network failures, are logged and become a false result instead
                // of propagating.
                RLog.RLogError(err.StackTrace, err.Message);
            }
            return false;
        }
    }
}
