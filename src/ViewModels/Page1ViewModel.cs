/*
 * Downloads destination records from the server's category-details endpoint and exposes them
 * through a bindable collection. GetDestinationsListAsync awaits the private fetch, which builds a
 * fresh list from the JSON reply, then loads that list into DestinationsSource and returns the
 * same collection instance the view model holds.
 */
using Newtonsoft.Json;
using CalnoRo.Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Net.Http;
using CalnoRo.Services;
using CalnoRo.Helpers;


namespace CalnoRo.ViewModels
{
    public class Page1ViewModel
    {      
        public ObservableRangeCollection<DestinationModel> DestinationsSource { get; set; }

        /// <summary>
        /// Creates the collection up front so GetDestinationsListAsync can call ReplaceRange on it
        /// without a null check.
        /// </summary>
        public Page1ViewModel()
        {
            if (DestinationsSource == null)
            {
                DestinationsSource = new ObservableRangeCollection<DestinationModel>();
            }
        }

        public async Task<ObservableRangeCollection<DestinationModel>> GetDestinationsListAsync()
        {
            var destinations = await GetDestinationsList();

            // An empty result, including one from a failed request, leaves the previously loaded
            // destinations in place rather than clearing them.
            if (destinations != null && destinations.Count > 0)
            {
                DestinationsSource.ReplaceRange(destinations);
            }

            return DestinationsSource;
        }

        private async Task<List<DestinationModel>> GetDestinationsList()
        {
            List<DestinationModel> list = new List<DestinationModel>();

            try
            {
                using (var client = new HttpClient())
                {
                    string url = AppConstants.ServerUrl + "/admin/api/city/get_category_details/";
                    var response = await client.GetAsync(url);

                    // Any reply other than 200 OK skips parsing and yields an empty list.
                    if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                    {
                        var json = JsonConvert.DeserializeObject<dynamic>(response.Content.ReadAsStringAsync().Result);

                        // Only a reply whose status field equals 1 and which carries a results
                        // array is read; fields are accessed dynamically, so conversion errors
                        // surface at run time and land in the catch.
                        if ((json.status == 1) && (json.results != null))
                        {
                            for (int i = 0; i < json.results.Count; i++)
                            {
                                // Index records the item's position in the reply, so the third
                                // result gets Index 2.
                                DestinationModel destination = new DestinationModel() { Index = i };

                                destination.id = json.results[i].id;
                                destination.title = json.results[i].title;
                                destination.slug = json.results[i].slug;
                                destination.description = json.results[i].description;
                                destination.location = json.results[i].location;
                                destination.booking = json.results[i].booking;
                                destination.ad_link = json.results[i].ad_link;
                                destination.image = json.results[i].image;

                                list.Add(destination);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller receives whatever items were added before the
                // failure, possibly none.
                Console.WriteLine(ex.Message);
            }

            return list;
        }
    }
}
