/*
 * Fetches search results for a query string from the server's city search endpoint and exposes
 * them as a collection for binding. SearchCommand awaits the private Search method, which builds
 * the query URL, sends a GET request, reads the JSON body dynamically and maps each entry into a
 * SearchModel. SearchCommand then passes the resulting list to ReplaceRange. Search never returns
 * null: on a failed request or an exception it returns whatever list it had built, which may be
 * empty or partial.
 */
using CalnoRo.Helpers;
using CalnoRo.Models;
using System.Threading.Tasks;
using System.Net.Http;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalnoRo.ViewModels
{
    public class SearchViewModel
    {
        public ObservableRangeCollection<SearchModel> SearchResults { get; set; }
        public SearchViewModel()
        {
            if (SearchResults == null)
            {
                // The collection is created once at construction, so later searches reuse the same
                // instance through ReplaceRange.
                SearchResults = new ObservableRangeCollection<SearchModel>();
            }
        }

        /// <summary>
        /// Awaits the fetch, then hands the list to ReplaceRange. A search that finds nothing or
        /// fails still passes an empty or partial list.
        /// </summary>
        public async Task SearchCommand(string searchStr)
        {
            var res = await Search(searchStr);
            if (res != null)
            {
                this.SearchResults.ReplaceRange(res);
            }
        }

        async Task<List<SearchModel>> Search(string searchStr)
        {
            List<SearchModel> allSearchResults = new List<SearchModel>();

            // A new client is created for each search and disposed when the using block ends,
            // after the return value is produced.
            using (var client = new HttpClient())
            {
                try
                {
                    // A null query is sent as an empty value, and the text is percent-encoded, so
                    // "old town" becomes "old%20town" in the query string.
                    string url = AppConstants.ServerUrl + "/admin/api/city/get_search_results/?search=" + Uri.EscapeDataString(searchStr ?? string.Empty);
                    var result = await client.GetAsync(url);
                    if (result.IsSuccessStatusCode)
                    {
                        // IsSuccessStatusCode accepts any 2xx code, but only 200 is parsed. A 204,
                        // for example, leaves the list empty.
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            // The body is read by blocking on Result and parsed without a schema,
                            // so the fields below are taken by name from each JSON entry.
                            dynamic responseJson = JsonConvert.DeserializeObject(result.Content.ReadAsStringAsync().Result);
                            // Entries are mapped only when the response's status field equals 1;
                            // any other value returns an empty list.
                            if (responseJson.status == 1)
                            {
                                int count = 0;
                                foreach (var item in responseJson.results)
                                {
                                    var searchModel = new SearchModel();

                                    // The counter only separates the first item from the rest. The
                                    // first gets isLineVisible false and every later item gets
                                    // true.
                                    if (count == 0)
                                    {
                                        searchModel.isLineVisible = false;
                                    }
                                    else
                                    {
                                        searchModel.isLineVisible = true;
                                    }

                                    searchModel.id = item.id;
                                    searchModel.title = item.title;
                                    searchModel.type = item.type;
                                    searchModel.slug = item.slug;
                                    searchModel.url = item.url;
                                    searchModel.status = item.status;
                                    searchModel.thumbnail = item.thumbnail;
                                    searchModel.featured_image = item.featured_image;
                                    searchModel.description = item.description;
                                    // A missing or null promote value becomes false instead of
                                    // being assigned as null.
                                    if (item.promote != null)
                                    {
                                        searchModel.promote = item.promote;
                                    }
                                    else
                                    {
                                        searchModel.promote = false;
                                    }

                                    searchModel.organiser = item.organiser;
                                    searchModel.organiser_image = item.organiser_image;
                                    searchModel.description_of_game = item.description_of_game;
                                    searchModel.description_view = item.description_view;
                                    searchModel.estimated_time = item.estimated_time;
                                    searchModel.game_site_url = item.game_site_url;
                                    searchModel.skill_level = item.skill_level;
                                    searchModel.features_key_points = item.features_key_points;
                                    searchModel.estimated_reading_time = item.estimated_reading_time;
                                    searchModel.view_image_url = item.view_image_url;
                                    searchModel.features_seen_view = item.features_seen_view;
                                    searchModel.gpx_file = item.gpx_file;
                                    searchModel.view_type = item.view_type;
                                    searchModel.distance = item.distance;
                                    searchModel.video_play_back_time = item.video_play_back_time;
                                    searchModel.features_of_route = item.features_of_route;
                                    searchModel.route = item.route;
                                    searchModel.read_site_url = item.read_site_url;
                                    searchModel.type_of_game = item.type_of_game;
                                    searchModel.destination_title = item.destination_title;
                                    // Any exception in these six assignments is swallowed. Fields
                                    // set before the failing one keep their values, and the item
                                    // is still added to the results.
                                    try
                                    {
                                        searchModel.base_url = item.base_url;
                                        searchModel.partner_id = item.partner_id;
                                        searchModel.partner_token = item.partner_token;
                                        searchModel.user_id = item.user_id;
                                        searchModel.city_id = item.city_id;
                                        searchModel.treasure_hunt_id = item.treasure_hunt_id;
                                    }
                                    catch (Exception)
                                    {

                                    }

                                    allSearchResults.Add(searchModel);

                                    count++;
                                }
                            }
                        }


                    }
                }
                catch (Exception ex)
                {
                    // An exception anywhere in the request or the mapping ends the loop. Only the
                    // stack trace and message are logged, and items already added are still
                    // returned.
                    RLog.RLogError(ex.StackTrace, ex.Message);
                }

                return allSearchResults;
            }
        }
    }
}
