/*
 * Loads completed runs for the email stored in app preferences and exposes them as an observable
 * collection for binding. GetCompletedRuns is the public entry point: it awaits the private fetch,
 * puts the result into CompletedRuns, and turns any exception into a logged false result. The
 * fetch builds a query URL from the stored email and only accepts a 200 response whose JSON status
 * is 1. It copies each parsed run into a new object that also carries a line-visibility flag. The
 * constructor creates the collection once, and the shown code only refills it, so bindings keep
 * the same instance.
 */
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
    public class CompletedRunsViewModel
    {
        /// <summary>
        /// Set once by the constructor and then refilled in place by GetCompletedRuns rather than
        /// reassigned, so a view bound to this instance sees each update.
        /// </summary>
        public ObservableRangeCollection<CompletedRun> CompletedRuns { get; set; }
        public CompletedRunsViewModel()
        {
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
                    // Because the fetch returns a list whenever it does not throw, a non-200
                    // response or a status other than 1 replaces the shown runs with an empty
                    // list, while an exception skips this line.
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

                    // Both checks must pass: another success code such as 204 satisfies the first
                    // but not the second and falls to the else branch, which logs and returns the
                    // empty list.
                    if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                    {
                        // The body is parsed as dynamic first so the envelope's status and results
                        // fields can be read without a wrapper type. Results is then turned back
                        // into text and parsed again as a typed list.
                        var completedRunResult = JsonConvert.DeserializeObject<dynamic>(response.Content.ReadAsStringAsync().Result);
                        if (completedRunResult != null)
                        {
                            if (completedRunResult.status == 1)
                            {
                                RLog.RLogError("DEV-->", "If Response == " + response.StatusCode);
                                List<CompletedRun> resultList = JsonConvert.DeserializeObject<List<CompletedRun>>(completedRunResult.results.ToString());
                                for (int i = 0; i < resultList.Count; i++)
                                {
                                    // Each run is rebuilt field by field into a new object instead
                                    // of adding the parsed instance, so only the fields assigned
                                    // below carry server data.
                                    CompletedRun run = new CompletedRun();
                                    run.id = resultList[i].id;
                                    run.name = resultList[i].name;
                                    run.image = resultList[i].image;
                                    run.fav_type = resultList[i].fav_type;
                                    run.slug = resultList[i].slug;
                                    run.title = resultList[i].title;
                                    run.thumbnail = resultList[i].thumbnail;
                                    run.organiser = resultList[i].organiser;
                                    run.organiser_image = resultList[i].organiser_image;
                                    run.cat_title = resultList[i].cat_title;
                                    run.location = resultList[i].location;
                                    run.booking = resultList[i].booking;
                                    run.promote = resultList[i].promote;
                                    run.description = resultList[i].description;
                                    run.description_view = resultList[i].description_view;
                                    run.description_of_game = resultList[i].description_of_game;
                                    run.features_key_points = resultList[i].features_key_points;
                                    run.estimated_reading_time = resultList[i].estimated_reading_time;
                                    run.skill_level = resultList[i].skill_level;
                                    run.estimated_time = resultList[i].estimated_time;
                                    run.type_of_game = resultList[i].type_of_game;
                                    run.features_seen_view = resultList[i].features_seen_view;
                                    run.read_site_url = resultList[i].read_site_url;
                                    run.featured_image = resultList[i].featured_image;
                                    run.view_type = resultList[i].view_type;
                                    run.features_of_route = resultList[i].features_of_route;
                                    run.video_play_back_time = resultList[i].video_play_back_time;
                                    run.route = resultList[i].route;
                                    run.distance = resultList[i].distance;
                                    run.gpx_file = resultList[i].gpx_file;
                                    run.date_time = resultList[i].date_time;
                                    // Only the first run gets isLineVisible false and every later
                                    // one gets true; for three runs the flags come out false,
                                    // true, true.
                                    if (i == 0)
                                    {
                                        run.isLineVisible = false;
                                    }
                                    else
                                    {
                                        run.isLineVisible = true;
                                    }
                                    updatedList.Add(run);
                                }
                            }
                            else
                            {
                                // The envelope reported a status other than 1, so no runs are
                                // added and the empty list goes back to the caller.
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
                        // Responses other than 200 end here without the body being read.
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
