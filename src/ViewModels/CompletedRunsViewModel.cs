using CalnoRo.Helpers;
using CalnoRo.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net;
using Xamarin.Essentials;

namespace CalnoRo.ViewModels
{
    /// <summary>
    /// Holds the completed runs for display and reloads them from the web API on request.
    /// </summary>
    public class CompletedRunsViewModel
    {
        public ObservableRangeCollection<CompletedRun> CompletedRuns { get; set; }
        public CompletedRunsViewModel()
        {
            // CompletedRuns is always null at this point, so the collection is always created.
            if (CompletedRuns == null)
            {
                CompletedRuns = new ObservableRangeCollection<CompletedRun>();
            }
        }
        /// <summary>
        /// Returns false when the request, parsing or updating the collection throws.
        /// </summary>
        public async Task<bool> GetCompletedRuns()
        {
            try
            {

                var updatedList = await GetCompletedRunsAsync();

                if (updatedList != null)
                {
                    // Replaces the whole contents in one range operation rather than appending, so
                    // a refresh never duplicates entries.
                    CompletedRuns.ReplaceRange(updatedList);
                }
            }
            catch (Exception ex)
            {
                RLog.RLogError(ex.StackTrace, ex.Message);
                return false;
            }

            return true;
        }
        private async Task<List<CompletedRun>> GetCompletedRunsAsync()
        {

            List<CompletedRun> updatedList = new List<CompletedRun>();

            try
            {
                using (var client = new HttpClient())
                {
                    var url = AppConstants.ServerUrl + "/admin/api/city/get_completed_runs/?user_email=" +
                      Uri.EscapeDataString(Preferences.Get(AppConstants.KEY_EMAIL, null) ?? string.Empty);
                    var response = await client.GetAsync(url);

                    // Requires exactly 200; other success codes such as 204 are logged and treated
                    // as failure.
                    if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                    {
                        // Reading the body with .Result blocks until the content is read, inside
                        // this try block.
                        var completedRunResult = JsonConvert.DeserializeObject<dynamic>(response.Content.ReadAsStringAsync().Result);
                        if (completedRunResult != null)
                        {
                            // Entries are built only when the body's status field equals 1; any
                            // other value leaves the list empty and logs the HTTP status.
                            if (completedRunResult.status == 1)
                            {
                                RLog.RLogError("DEV-->", "If Response == " + response.StatusCode);
                                // The results node is turned back into JSON text and deserialized
                                // again so the typed model binding applies to it.
                                List<CompletedRun> resultListn = JsonConvert.DeserializeObject<List<CompletedRun>>(completedRunResult.results.ToString());
                                for (int i = 0; i < resultListn.Count; i++)
                                {
                                    CompletedRun nn = new CompletedRun();
                                    nn.id = resultListn[i].id;
                                    nn.name = resultListn[i].name;
                                    nn.image = resultListn[i].image;
                                    nn.fav_type = resultListn[i].fav_type;
                                    nn.slug = resultListn[i].slug;
                                    nn.title = resultListn[i].title;
                                    nn.thumbnail = resultListn[i].thumbnail;
                                    nn.organiser = resultListn[i].organiser;
                                    nn.organiser_image = resultListn[i].organiser_image;
                                    nn.cat_title = resultListn[i].cat_title;
                                    nn.location = resultListn[i].location;
                                    nn.booking = resultListn[i].booking;
                                    nn.promote = resultListn[i].promote;
                                    nn.description = resultListn[i].description;
                                    nn.description_view = resultListn[i].description_view;
                                    nn.description_of_game = resultListn[i].description_of_game;
                                    nn.features_key_points = resultListn[i].features_key_points;
                                    nn.estimated_reading_time = resultListn[i].estimated_reading_time;
                                    nn.skill_level = resultListn[i].skill_level;
                                    nn.estimated_time = resultListn[i].estimated_time;
                                    nn.type_of_game = resultListn[i].type_of_game;
                                    nn.features_seen_view = resultListn[i].features_seen_view;
                                    nn.read_site_url = resultListn[i].read_site_url;
                                    nn.featured_image = resultListn[i].featured_image;
                                    nn.view_type = resultListn[i].view_type;
                                    nn.features_of_route = resultListn[i].features_of_route;
                                    nn.video_play_back_time = resultListn[i].video_play_back_time;
                                    nn.route = resultListn[i].route;
                                    nn.distance = resultListn[i].distance;
                                    nn.gpx_file = resultListn[i].gpx_file;
                                    nn.date_time = resultListn[i].date_time;
                                    // Only the first entry hides its separator line; for three
                                    // runs the flags are false, true, true.
                                    if (i == 0)
                                    {
                                        nn.isLineVisible = false;
                                    }
                                    else
                                    {
                                        nn.isLineVisible = true;
                                    }
                                    updatedList.Add(nn);
                                }
                            }
                            else
                            {
                                RLog.RLogError("DEV-->", "else1 Response == " + response.StatusCode);
                            }
                        }
                        else
                        {
                            RLog.RLogError("DEV-->", "else2 Response == " + response.StatusCode);
                        }
                    }
                    else
                    {
                        RLog.RLogError("DEV-->", "else3 Response == " + response.StatusCode);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and thrown on, so the outer catch in GetCompletedRuns reports the failure
                // and the displayed runs stay.
                RLog.RLogError("DEV-->", ex.Message);
                throw;
            }

            // Always returns a list, never null: empty when the status check fails, so the
            // caller's null check never skips.
            return updatedList;
        }
    }
}
