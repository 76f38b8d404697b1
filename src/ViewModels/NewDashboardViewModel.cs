/*
 * Loads the dashboard's destinations and the favourites for the email stored in preferences, and
 * keeps them in two observable collections. Each public loader calls a private fetcher that sends
 * a GET request, accepts only a 200 response whose JSON has status 1, and maps each entry of its
 * results array to a model object. The destination fetcher logs errors and returns what it built,
 * and its loader swaps in new items only when at least one arrived. The favourites fetcher logs
 * and rethrows, so its public wrapper can report failure as false and keep the earlier favourites.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using CalnoRo.Helpers;
using CalnoRo.Models;

namespace CalnoRo.ViewModels
{
    public class NewDashboardViewModel
    {
        /// <summary>
        /// Filled by GetDestinationsListAsync through ReplaceRange, so this one collection object
        /// is repopulated rather than the property being reassigned.
        /// </summary>
        public ObservableRangeCollection<DestinationModel> DestinationsSource { get; set; }
        /// <summary>
        /// Repopulated by GetFavourites through ReplaceRange; the constructor creates it so that
        /// call never runs on null.
        /// </summary>
        public ObservableRangeCollection<Favourite> Favourites { get; set; }
        /// <summary>
        /// Read from preferences on each access; null when no email has been stored, which
        /// GetFavouritesList turns into an empty query value.
        /// </summary>
        public string Email => Preferences.Get(AppConstants.KEY_EMAIL, null);

        public NewDashboardViewModel()
        {
            // On a new instance both properties start null, so these checks always create empty
            // collections before any loader runs.
            if (DestinationsSource == null)
            {
                DestinationsSource = new ObservableRangeCollection<DestinationModel>();
            }
            if (Favourites == null)
            {
                Favourites = new ObservableRangeCollection<Favourite>();
            }
        }
        /// <summary>
        /// Returns DestinationsSource itself, so callers get the same object whether or not new
        /// items were loaded.
        /// </summary>
        public async Task<ObservableRangeCollection<DestinationModel>> GetDestinationsListAsync()
        {
            var dest = await GetDestinationsList();
            // An empty result, which is also what a failed or non-200 request yields, leaves the
            // destinations already in the collection untouched instead of clearing them.
            if (dest != null && dest.Count > 0)
            {
                DestinationsSource.ReplaceRange(dest);
            }

            return DestinationsSource;
        }

        private async Task<List<DestinationModel>> GetDestinationsList()
        {
            var list = new List<DestinationModel>();
            try
            {
                 using (var client = new HttpClient())
                {
                    var uri = AppConstants.ServerUrl + "/admin/api/city/get_category_details/";

                    // making a GET request here the result of API will
                    // be stored in response object
                    var response = await client.GetAsync(uri);
                    // IsSuccessStatusCode accepts any 2xx code; the second check narrows it to
                    // exactly 200, so a 204 response yields an empty list.
                    if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        dynamic data = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);
                        // Any status value other than 1 is treated like a response with no data.
                        if (data.status == 1)
                        {
                            if (data.results != null)
                            {
                                // Index records each entry's position in the results array; for
                                // example the third entry gets Index 2.
                                int Index = 0;
                                while (Index < data.results.Count)
                                {
                                    var item = data.results[Index];

                                    DestinationModel cell = new DestinationModel
                                    {
                                        Index = Index,
                                        id = item.id,
                                        title = item.title,
                                        slug = item.slug,
                                        description = item.description,
                                        location = item.location,
                                        booking = item.booking,
                                        ad_link = item.ad_link,
                                        image = item.image
                                    };


                                    list.Add(cell);

                                    // Iterating counter
                                    Index++;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is logged; entries mapped before the exception stay in the list
                // and are returned, so a partial list can still replace the collection.
                Console.WriteLine(e.Message);
            }
            // Empty when the request was not 200, the status was not 1 or results was missing.
            return list;
        }

        /// <summary>
        /// Returns false when the download, parsing or replacing the collection throws; the
        /// favourites shown before then stay.
        /// </summary>
        public async Task<bool> GetFavourites()
        {
            try
            {
                var source = await GetFavouritesList();
                // GetFavouritesList never returns null, and a failed download throws, so the
                // favourites are replaced only by a list that loaded.
                if (source != null)
                {
                    Favourites.ReplaceRange(source);
                }
                    
            }
            catch(Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Builds one Favourite per result entry for the stored email. Errors are logged and thrown
        /// on to GetFavourites.
        /// </summary>
        private async Task<List<Favourite>> GetFavouritesList()
        {
            var res = new List<Favourite>();
            try
            {
                using (var client = new HttpClient())
                {
                    // Escaping keeps characters such as @ or + in the email intact in the query
                    // string; a null email is sent as an empty user_email value.
                    var uri = AppConstants.ServerUrl + "/admin/api/city/get_favorites/?user_email=" + Uri.EscapeDataString(Email ?? string.Empty);

                    // making a GET request here the result of API will
                    // be stored in response object
                    var response = await client.GetAsync(uri);

                    // As with destinations, only an exact 200 response is parsed; any other code
                    // falls through to the empty list.
                    if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        dynamic data = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);

                        if (data.status == 1)
                        {
                            if (data.results != null)
                            {
                                // Counts the entries already mapped, so the first favourite can be
                                // told apart below.
                                int ind = 0;

                                foreach (var item in data.results)
                                {
                                    // Favourite model
                                    Favourite fav = new Favourite();
                                    fav.id = item.id;
                                    fav.name = item.name;
                                    fav.image = item.image;
                                    fav.fav_type = item.fav_type;
                                    fav.title = item.title;
                                    fav.location = item.location;
                                    fav.cat_title = item.cat_title;
                                    fav.organiser_image = item.organiser_image;
                                    fav.organiser = item.organiser;
                                    fav.thumbnail = item.thumbnail;
                                    fav.type = item.type;
                                    fav.description = item.description;
                                    fav.slug = item.slug;
                                    fav.booking = item.booking;


                                    // A null promote in the JSON becomes false, so the flag always
                                    // ends up with a boolean value.
                                    if (item.promote != null)
                                    {
                                        fav.promote = item.promote;
                                    }
                                    else
                                    {
                                        fav.promote = false;
                                    }

                                    fav.description_view = item.description_view;
                                   
                                    fav.description_of_game = item.description_of_game;
                                    fav.features_key_points = item.features_key_points;
                                    fav.estimated_reading_time = item.estimated_reading_time;
                                    fav.skill_level =item.skill_level;
                                    fav.estimated_time =item.estimated_time;
                                    fav.type_of_game =item.type_of_game;
                                    fav.features_seen_view =item.features_seen_view;
                                    fav.read_site_url =item.read_site_url;
                                    fav.featured_image =item.featured_image;
                                    fav.view_type =item.view_type;
                                    fav.features_of_route =item.features_of_route;

                                    fav.video_play_back_time = item.video_play_back_time;
                                    fav.gpx_file = item.gpx_file;
                                    fav.route = item.route;
                                    
                                    fav.view_image_url =item.view_image_url;

                                    // These six assignments share one catch that swallows the
                                    // error: if one of them throws, the assignments after it in
                                    // this block are skipped and keep their defaults, but the
                                    // favourite is still added.
                                    try
                                    {
                                    fav.base_url =item.base_url;
                                    fav.partner_id =item.partner_id;
                                    fav.partner_token =item.partner_token;
                                    fav.user_id =item.user_id;
                                    fav.city_id =item.city_id;
                                    fav.treasure_hunt_id =item.treasure_hunt_id;

                                    }
                                    catch (Exception)
                                    {
                                     }

                                    // Only the first favourite gets isLineVisible false; three
                                    // results give false, true, true.
                                    if (ind == 0)
                                    {
                                        fav.isLineVisible = false;
                                    }
                                    else
                                    {
                                        fav.isLineVisible = true;
                                    }

                                    ind++;

                                    res.Add(fav);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // Rethrown after logging, so GetFavourites catches it, returns false and keeps the
                // favourites it showed before.
                throw;
            }
            // A non-200 response or a status other than 1 returns this empty list without
            // throwing, and GetFavourites then replaces the favourites with it, leaving the
            // collection empty.
            return res;
        }
    }
}
