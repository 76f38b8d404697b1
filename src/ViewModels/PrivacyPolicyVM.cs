/*
 * Fetches the privacy-policy page from the server and stores it in PrivacyPolicy for binding.
 * GetWelmeDorPolicy reads the first entry of the response's results and keeps both its raw content
 * and a copy with the first paragraph tags stripped. It reports success as a bool; failures are
 * logged and leave the property unchanged.
 */
namespace CalnoRo.ViewModels
{
    using Newtonsoft.Json;
    using CalnoRo.Helpers;
    using CalnoRo.Models;
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines the <see cref="PrivacyPolicyVM" />.
    /// </summary>
    public class PrivacyPolicyVM
    {
        #region Properties

        /// <summary>
        /// Gets or sets the PrivacyPolicy.
        /// </summary>
        public PrivacyPolicyModel PrivacyPolicy { get; set; } = new PrivacyPolicyModel();

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PrivacyPolicyVM"/> class.
        /// </summary>
        public PrivacyPolicyVM()
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// The GetWelmeDorPolicy.
        /// </summary>
        /// <returns>The <see cref="Task{bool}"/>.</returns>
        public async Task<bool> GetWelmeDorPolicy()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    string uri = AppConstants.ServerUrl + "/admin/api/city/get_page/?slug=privacy-policy";
                    var response = await client.GetAsync(uri);
                    // Only a 200 response is parsed; any other status falls through to false.
                    if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                    {
                        dynamic responseJson = JsonConvert.DeserializeObject<dynamic>(response.Content.ReadAsStringAsync().Result);
                        // An empty or missing results array throws here, which the catch logs
                        // before returning false.
                        dynamic privacy = responseJson.results[0];
                        if (privacy != null)
                        {
                            var policy = new PrivacyPolicyModel
                            {
                                content = privacy.content
                            };
                            // Replacing with a count of 2 removes only the first two matches of
                            // either tag, so "<p>A</p><p>B</p>" becomes "A<p>B</p>", while content
                            // keeps the original text.
                            policy.Content = new Regex("<p>|</p>")
                                                                 .Replace(privacy.content.ToString(), "", 2);
                            PrivacyPolicy = policy;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown; the caller sees only the false result.
                RLog.RLogError(ex.StackTrace, ex.Message);
            }
            // False is returned only when PrivacyPolicy was not replaced.
            return false;
        }

        #endregion Methods
    }
}
