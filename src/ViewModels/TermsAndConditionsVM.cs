/*
 * Fetches the terms-of-use page from the server and stores it in the model this view model
 * exposes. GetTermsAndConditions parses the JSON reply, keeps the first result's raw markup plus a
 * copy with paragraph tags partly stripped, and reports success as a bool.
 */
using System;
using System.Text.RegularExpressions;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using CalnoRo.Helpers;
using CalnoRo.Models;

namespace CalnoRo.ViewModels
{
    public class TermsAndConditionsVM
    {
        public TermsOfUseModel TermsOfUseModel { get; set; } = new TermsOfUseModel();
        public TermsAndConditionsVM()
        {
        }

        public async Task<bool> GetTermsAndConditions()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    string url = AppConstants.ServerUrl + "/admin/api/city/get_page/?slug=terms-of-use";
                    HttpResponseMessage response = await client.GetAsync(url);
                    // IsSuccessStatusCode accepts any 2xx status, so the extra check narrows
                    // success to 200 alone.
                    if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // Parsing into a dynamic object means a missing results field or an empty
                        // array throws at runtime and lands in the catch.
                        dynamic responseContent = JsonConvert.DeserializeObject<object>(response.Content.ReadAsStringAsync().Result);
                        if (responseContent.results[0] != null)
                        {
                            // The regex count limit of 2 removes only the first two tag matches,
                            // so "<p>A</p><p>B</p>" becomes "A<p>B</p>".
                            TermsOfUseModel = new TermsOfUseModel
                            {
                                content = responseContent.results[0].content,
                                Content = new Regex("<p>|</p>").Replace(responseContent.results[0].content.ToString(), "", 2)
                            };
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the previous TermsOfUseModel stays in place.
                RLog.RLogError(e.StackTrace, e.Message);
            }
            // Every path that does not replace the model returns false.
            return false;
        }
    }
}
