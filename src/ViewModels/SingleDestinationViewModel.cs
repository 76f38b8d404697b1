/*
 * Loads the posts for one id into a bindable collection and records whether the stored user has
 * that id as a favourite; it also offers add, look-up and delete favourite calls to the server's
 * city API. GetSingleDestinationsListAsync calls the private loader, which makes two requests on
 * one HttpClient: first the posts list, then a favourite check that sets ItemAdded. The loaded
 * list replaces the collection's contents only when it has items. The email is read from
 * preferences on each access, and each method catches network errors instead of throwing them.
 */
using CalnoRo.Helpers;
using CalnoRo.Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Newtonsoft.Json;

namespace CalnoRo.ViewModels
{
    public class SingleDestinationViewModel
    {


        /// <summary>
        /// Created once in the constructor and then refilled in place through ReplaceRange, so a
        /// view bound to it keeps the same instance.
        /// </summary>
        public ObservableRangeCollection<SingleDestinationModel> SingleDestinationsSource { get; set; }

        public DestinationModel Model { get; set; }
        public SingleDestinationViewModel()
        {
            if (SingleDestinationsSource == null)
                SingleDestinationsSource = new ObservableRangeCollection<SingleDestinationModel>();
        }

        public string Email
        {
            get
            {
                // Read from preferences on every access, and null when no email has been stored.
                return Preferences.Get(AppConstants.KEY_EMAIL, null);
            }
        }

        public bool ItemAdded { get; set; } //this denotes is the image being loaded already added on wishlistS

        public bool ShowContent { get; set; }
        public bool IsBusy { get; set; }

        public async Task<ObservableRangeCollection<SingleDestinationModel>> GetSingleDestinationsListAsync(long? id)
        {
            this.IsBusy = true;


            var list = await GetSingleDestinationsList(id);
            // A null or empty result leaves the previous items in place, so a failed reload still
            // shows the last loaded list.
            if (list != null && list.Count > 0)
            {
                SingleDestinationsSource.ReplaceRange(list);
            }
            this.IsBusy = false;
            // ShowContent ends true after every load, even when nothing was loaded.
            this.ShowContent = !this.IsBusy;
            return SingleDestinationsSource;
        }


        //add favourite
        public async Task<bool> AddFavorite(string email, long? id)
        {
            try
            {
                if (!string.IsNullOrEmpty(email) && id != null && id > 0)
                {
                    using (var client = new HttpClient())
                    {
                        // Builds the same request as the detail view model's add, but
                        // favorite_status is sent as 0.
                        var url = $"{AppConstants.ServerUrl}/admin/api/city/add_favorites/?user_email=" + Uri.EscapeDataString(email) + "&post_id=" + id + "&favorite_status=0";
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
                        var url = $"{AppConstants.ServerUrl}/admin/api/city/get_favorites_exsist/?user_email=" + Uri.EscapeDataString(email) + "&post_id=" + id + "";
                        var res = await client.GetAsync(url);
                        if (res.IsSuccessStatusCode && res.StatusCode == HttpStatusCode.OK)
                        {
                            var json = JsonConvert.DeserializeObject<dynamic>(res.Content.ReadAsStringAsync().Result);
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

        //delete favourite
        public async Task<bool> DeleteFavorite(string email, long? id)
        {
            try
            {
                if (!string.IsNullOrEmpty(email) && id != null && id > 0)
                {
                    using (var client = new HttpClient())
                    {
                        var url = $"{AppConstants.ServerUrl}/admin/api/city/delete_favorites/?user_email=" + Uri.EscapeDataString(email) + "&post_id=" + id + "";
                        try
                        {
                            var res = await client.GetAsync(url);
                            if (res.IsSuccessStatusCode && res.StatusCode == HttpStatusCode.OK)
                            {
                                return true;
                            }
                        }
                        catch(System.IndexOutOfRangeException ex)
                        {
                            System.Console.WriteLine(ex.Message);
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in this method are written to the console rather than through RLog.
                System.Console.WriteLine(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Starts from an empty list, which is returned unchanged when id is null, the request
        /// fails or status is not 1.
        /// </summary>
        private async Task<List<SingleDestinationModel>> GetSingleDestinationsList(long? id)
        {
            var posts = new List<SingleDestinationModel>()
            {
            };
            // Reset before any request, so it stays false when id is null or an exception ends the
            // load before the favourite check.
            ItemAdded = false;
            try
            {

                if (id != null)
                {
                    using (var client = new HttpClient())
                    {
                        // The id is sent here as a category id and below as post_id, so the
                        // favourite check asks about the same number.
                        var url = $"{AppConstants.ServerUrl}/admin/api/city/get_category_posts/?id=" + id + "";
                        var res = await client.GetAsync(url);

                        if (res.IsSuccessStatusCode && res.StatusCode == HttpStatusCode.OK)
                        {
                            var json = JsonConvert.DeserializeObject<dynamic>(res.Content.ReadAsStringAsync().Result);
                            if (json.status == 1)
                            {
                                // results is converted straight into the model list; when status
                                // is not 1, posts stays the empty list made above.
                                posts = json.results.ToObject<List<SingleDestinationModel>>();
                            }
                        }

                        //Get favourites exist
                        var favurl = $"{AppConstants.ServerUrl}/admin/api/city/get_favorites_exsist/?user_email=" + Uri.EscapeDataString(Email ?? string.Empty) + "&post_id=" + id + "";
                        // This check runs even when the posts request failed, and a missing email
                        // is sent as an empty user_email rather than skipping the call.
                        var favres = await client.GetAsync(favurl);
                        if (favres.IsSuccessStatusCode && favres.StatusCode == HttpStatusCode.OK)
                        {
                            var json = JsonConvert.DeserializeObject<dynamic>(favres.Content.ReadAsStringAsync().Result);
                            if (json.status == 1)
                            {
                                // Each load starts ItemAdded at false, so it tells only this load's
                                // answer.
                                ItemAdded = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception in either request is logged, and posts keeps whatever was assigned
                // before it.
                RLog.RLogError(ex.StackTrace, ex.Message);
            }



            return posts;
        }



    }
}
