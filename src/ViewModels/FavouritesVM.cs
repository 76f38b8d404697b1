/*
 * Loads the favourites of the user whose email is kept in app preferences and holds them in one
 * long-lived collection. GetFavourites calls GetFavouritesList, which sends the email to the
 * server in a GET request and copies each element of the JSON "results" array, field by field,
 * into a Favourite. The collection is created in the constructor and then refilled with
 * ReplaceRange, so the same instance stays in place. GetFavourites turns any exception into a
 * false result instead of passing it on.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using CalnoRo.Helpers;
using CalnoRo.Models;
using Xamarin.Essentials;

namespace CalnoRo.ViewModels
{
    public class FavouritesVM
    {
        public ObservableRangeCollection<Favourite> Favourites { get; set; }

        /// <summary>
        /// Read from Preferences on every access, so a changed stored email takes effect on the
        /// next fetch; it is null when no email has been stored.
        /// </summary>
        public string Email
        {
            get => Preferences.Get(AppConstants.KEY_EMAIL, null);
        }

        public FavouritesVM()
        {
            // A new instance never has a collection yet, so one is always created here;
            // GetFavourites calls ReplaceRange on it without a null check.
            if (Favourites == null)
                Favourites = new ObservableRangeCollection<Favourite>();
        }

        public async Task<bool> GetFavourites()
        {
            try
            {
                var favourites = await GetFavouritesList();

                // A failed fetch throws rather than yielding a list, so the shown list is replaced
                // only by one that loaded.
                if (favourites != null)
                    Favourites.ReplaceRange(favourites);
            }
            catch (Exception)
            {
                // Can't get favourites
                return false;
            }

            // A network or parse failure in GetFavouritesList throws and returns false above.
            return true;
        }

        /// <summary>
        /// Never returns null; any exception ends the loop and is thrown on to the caller.
        /// </summary>
        private async Task<List<Favourite>> GetFavouritesList()
        {
            // Returned as-is, empty, when the response is not 200 or the payload check fails, so
            // those cases give true and an empty list rather than an exception.
            var res = new List<Favourite>();

            try
            {
                using (var client = new HttpClient())
                {
                    var endpoint = $"{AppConstants.ServerUrl}/admin/api/city/get_favorites/?user_email={Uri.EscapeDataString(Email ?? string.Empty)}";

                    var response = await client.GetAsync(endpoint);

                    // IsSuccessStatusCode accepts any 2xx code, but the OK check narrows it to
                    // 200, so a 204 falls through to the empty result.
                    if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                    {
                        // Blocks on the read instead of awaiting it.
                        var content = response.Content.ReadAsStringAsync().Result;

                        dynamic responseJson = JsonConvert.DeserializeObject(content);

                        // The server signals success with status 1; any other status, or a missing
                        // results array, skips the loop.
                        if (responseJson.status == 1 && responseJson.results != null)
                        {
                            // Each assignment below converts at run time, so a value that cannot
                            // fit its Favourite property throws, and that exception reaches
                            // GetFavourites.
                            foreach (var favourite in responseJson.results)
                            {
                                var fav = new Favourite
                                {
                                    id = favourite.id,
                                    name = favourite.name,
                                    image = favourite.image,
                                    fav_type = favourite.fav_type,
                                    title = favourite.title,
                                    location = favourite.location,
                                    cat_title = favourite.cat_title,
                                    organiser_image = favourite.organiser_image,
                                    organiser = favourite.organiser,
                                    thumbnail = favourite.thumbnail,
                                    type = favourite.type,
                                    description = favourite.description,
                                    slug = favourite.slug,
                                    booking = favourite.booking,
                                    promote = favourite.promote,
                                    description_view = favourite.description_view,
                                    description_of_game = favourite.description_of_game,
                                    features_key_points = favourite.features_key_points,
                                    estimated_reading_time = favourite.estimated_reading_time,
                                    skill_level = favourite.skill_level,
                                    estimated_time = favourite.estimated_time,
                                    type_of_game = favourite.type_of_game,
                                    features_seen_view = favourite.features_seen_view,
                                    read_site_url = favourite.read_site_url,
                                    featured_image = favourite.featured_image,
                                    view_type = favourite.view_type,
                                    features_of_route = favourite.features_of_route,
                                    video_play_back_time = favourite.video_play_back_time,
                                    gpx_file = favourite.gpx_file,
                                    view_image_url = favourite.view_image_url,
                                    route = favourite.route,
                                    base_url = favourite.base_url,
                                    partner_id = favourite.partner_id,
                                    partner_token = favourite.partner_token,
                                    user_id = favourite.user_id,
                                    city_id = favourite.city_id,
                                    treasure_hunt_id = favourite.treasure_hunt_id
                                };
                                res.Add(fav);
                            }

                            // Returns as soon as the results array has been copied; an empty array
                            // gives an empty list.
                            return res;
                        }
                    }
                }
            }
            catch (Exception) { throw; }

            return res;
        }
    }
}
