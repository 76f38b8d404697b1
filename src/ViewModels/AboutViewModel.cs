/*
 * Fetches the server's "about" page and exposes it with the app version constant. GetAboutWelmeDor
 * sets AboutItem only when it returns true, so callers should check the result before reading it.
 */
using Newtonsoft.Json;
using CalnoRo.Helpers;
using CalnoRo.Models;
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace CalnoRo.ViewModels
{
    public class AboutViewModel
    {
        public AboutViewModel()
        {
        }

        public AboutModel AboutItem { get; set; } = new AboutModel();

        public string Version
        {
            get
            {
                return AppConstants.Verison;
            }
        }

        public async Task<bool> GetAboutWelmeDor()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    string endpoint = AppConstants.ServerUrl + "/admin/api/city/get_page/?slug=about";
                    var response = await client.GetAsync(endpoint);

                    // IsSuccessStatusCode accepts any 2xx code, but the second check narrows this
                    // to 200 alone, so other 2xx responses return false.
                    if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        dynamic dataObjects = JsonConvert.DeserializeObject<dynamic>(response.Content.ReadAsStringAsync().Result);

                        // An empty or missing results array throws here instead of reaching the
                        // null check, and the catch turns that into false.
                        var result = dataObjects.results[0];

                        if (result != null)
                        {
                            var about = new AboutModel();
                            about.id = result.id;
                            about.type = result.type;
                            about.slug = result.slug;
                            about.status = result.status;
                            about.content = result.content;

                            Regex regex = new Regex("<p>|</p>");
                            // The count of 2 strips only the first two tag matches, so
                            // "<p>A</p><p>B</p>" becomes "A<p>B</p>".
                            string contentstring = regex.Replace(about.content.ToString(), "",2);

                            about.Content = contentstring;

                            AboutItem = about;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Network and parse failures end here and fall through to false, leaving AboutItem
                // unchanged.
                RLog.RLogError(ex.StackTrace, ex.Message);
            }

            return false;
        }

    }
}
