/*
 * Loads notifications from the server into an observable collection for binding. GetNotifications
 * is the public entry point. It awaits GetNotificationsAsync, which requests the get_notifications
 * endpoint, parses the JSON envelope and copies each entry into a fresh Notification.
 * GetNotifications then replaces the whole collection with that list. Errors are logged at both
 * levels and reach the caller as false; otherwise the caller gets true.
 */
namespace CalnoRo.ViewModels
{
    using Newtonsoft.Json;
    using CalnoRo.Helpers;
    using CalnoRo.Models;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines the <see cref="NotificationsViewModel" />.
    /// </summary>
    public class NotificationsViewModel
    {
        #region Properties

        /// <summary>
        /// Gets or sets the Notifications.
        /// </summary>
        public ObservableRangeCollection<Notification> Notifications { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationsViewModel"/> class.
        /// </summary>
        public NotificationsViewModel()
        {
            // The property has no initializer, so this branch runs for every new instance and the
            // collection exists before any load.
            if (Notifications == null)
            {
                Notifications = new ObservableRangeCollection<Notification>();
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// The GetNotifications.
        /// </summary>
        /// <returns>The <see cref="Task{bool}"/>.</returns>
        public async Task<bool> GetNotifications()
        {
            try
            {
                // GetNotificationsAsync either returns a list or throws, so an HTTP status other
                // than 200 or a JSON status other than 1 arrives here as an empty list and clears
                // Notifications.
                var result = await GetNotificationsAsync();
                if (result != null)
                {
                    // Only a non-null result replaces the list. A failed request throws from the
                    // inner method, so the list shown stays.
                    Notifications.ReplaceRange(result);
                }
            }
            catch (Exception ex)
            {
                RLog.RLogError(ex.StackTrace, ex.Message);
                // A failed request or parse inside the inner method reaches this level too.
                return false;
            }
            // True means no exception was thrown, including the case where the list came back
            // empty.
            return true;
        }

        /// <summary>
        /// The GetNotificationsAsync.
        /// </summary>
        /// <returns>The <see cref="Task{List{Notification}}"/>.</returns>
        private async Task<List<Notification>> GetNotificationsAsync()
        {
            List<Notification> updatedList = new List<Notification>();
            try
            {
                using (var client = new HttpClient())
                {
                    string uri = AppConstants.ServerUrl + "/admin/api/city/get_notifications/";
                    var response = await client.GetAsync(uri);
                    // IsSuccessStatusCode accepts any 2xx code, but the OK check narrows this to
                    // 200; a 204, for example, skips parsing and returns the empty list.
                    if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                    {
                        dynamic responseJson = JsonConvert.DeserializeObject<dynamic>(response.Content.ReadAsStringAsync().Result);
                        // The body is an envelope whose status field must equal 1 before its
                        // results array is read.
                        if (responseJson != null && responseJson.status == 1)
                        {
                            // The results token is turned back into JSON text and deserialized
                            // again as a typed list.
                            List<Notification> results = JsonConvert.DeserializeObject<List<Notification>>(responseJson.results.ToString());
                            for (int i = 0; i < results.Count; i++)
                            {
                                var each = new Notification();
                                each.post_title = results[i].post_title;
                                each.post_type = results[i].post_type;
                                each.thumbnail = results[i].thumbnail;
                                each.post_date = results[i].post_date;
                                each.post_id = results[i].post_id;
                                each.description = results[i].description;
                                each.description_of_game = results[i].description_of_game;
                                each.description_view = results[i].description_view;
                                // Only the first entry gets isLineVisible false; for three results
                                // the flags are false, true, true.
                                if (i == 0)
                                {
                                    each.isLineVisible = false;
                                }
                                else
                                {
                                    each.isLineVisible = true;
                                }
                                updatedList.Add(each);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged here and thrown on to GetNotifications.
                RLog.RLogError(ex.StackTrace, ex.Message);
                throw;
            }
            // Stays empty when the status or envelope check fails.
            return updatedList;
        }

        #endregion Methods
    }
}
