/*
 * Sends one user's favourite add, delete and look-up for a single post to the server's city API,
 * each as a GET request with the email and post id in the query string. Each method checks its
 * input, uses its own HttpClient and reduces the outcome to a bool. Errors are logged and also end
 * as false, so a caller cannot tell a refused request from a failed one.
 */
using CalnoRo.Helpers;
using System;

using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Newtonsoft.Json;

namespace CalnoRo.ViewModels
{
    public class SingleDestinationDetailVM
    {
        public bool ItemAdded { get; set; } //this denotes is the image being loaded already added on wishlistS

        public SingleDestinationDetailVM()
        {
        }

        //add favourite
        public async Task<bool> AddFavorite(string email, long? id)
        {
            try
            {
                // An empty email, a null id or an id of 0 or less returns false without any
                // request; for example, id 0 skips the call.
                if (!string.IsNullOrEmpty(email) && id != null && id > 0)
                {
                    using (var client = new HttpClient())
                    {
                        // The email is escaped so characters such as @ or + survive in the query,
                        // and favorite_status is sent as 1 here.
                        var url = $"{AppConstants.ServerUrl}/admin/api/city/add_favorites/?user_email=" + Uri.EscapeDataString(email) + "&post_id=" + id + "&favorite_status=1";
                        var res = await client.GetAsync(url);
                        // Only status 200 counts, so another success code such as 204 still ends
                        // as false.
                        if (res.IsSuccessStatusCode && res.StatusCode == HttpStatusCode.OK)
                        {
                            return true;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // The stack trace and message are logged, and the method falls through to false.
                RLog.RLogError(ex.StackTrace, ex.Message);
            }
            return false;
        }

        //delete favourite
        public async Task<bool> DeleteFavorite(string email, long? id)
        {
            try
            {
                if (!string.IsNullOrEmpty(email) && id != null && id > 0)
                {
                    using (var client = new HttpClient())
                    {
                        var url = $" {AppConstants.ServerUrl}/admin/api/city/delete_favorites/?user_email=" + Uri.EscapeDataString(email) + "&post_id=" + id + "";
                        var res = await client.GetAsync(url);
                        if (res.IsSuccessStatusCode && res.StatusCode == HttpStatusCode.OK)
                        {
                            return true;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                RLog.RLogError(ex.StackTrace, ex.Message);
            }
            return false;
        }

        public async Task<bool> GetFavorite(string email, long? id)
        {
            try
            {
                if (!string.IsNullOrEmpty(email) && id != null && id > 0)
                {
                    using (var client = new HttpClient())
                    {
                        // The input check matches the other methods, but the answer comes from the
                        // response body rather than from the status code alone.
                        var url = $"{AppConstants.ServerUrl}/admin/api/city/get_favorites_exsist/?user_email=" + Uri.EscapeDataString(email) + "&post_id=" + id + "";
                        var res = await client.GetAsync(url);
                        if (res.IsSuccessStatusCode && res.StatusCode == HttpStatusCode.OK)
                        {
                            var json = JsonConvert.DeserializeObject<dynamic>(res.Content.ReadAsStringAsync().Result);
                            // status is read through dynamic, and only a value equal to 1 means
                            // the post is already a favourite; any other value gives false.
                            if (json.status == 1)
                            {
                                return true;
                            }
                        }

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
