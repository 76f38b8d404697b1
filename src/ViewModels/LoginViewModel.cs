using CalnoRo.Helpers;
using CalnoRo.Models;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace CalnoRo.ViewModels
{
    public class LoginViewModel
    {
        public user User { get; set; } = new user();

        public async Task<bool> SignIn(string pwd)
        {
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    string url = AppConstants.ServerUrl + "/api/v1/sign_in";

                    LoginRequestPojo loginRequestPojo = new LoginRequestPojo()
                    {
                        user = new LoginRequestDTO()
                        {
                            email = User.email.Trim(),
                            password = User.password,
                        }
                    };

                    string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(loginRequestPojo);

                    HttpContent content = new StringContent(jsonString, Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(url, content);

                    // Only a 200 response is parsed; any other status, or a body whose success is
                    // false, falls through to false without touching the settings.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var responseBody = await response.Content.ReadAsStringAsync();

                        // Parse success response
                        LoginReponse loginResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<LoginReponse>(responseBody);

                        if (loginResponse != null && loginResponse.success)
                        {
                            // Clearing every stored setting first means nothing from an earlier
                            // account survives this sign-in.
                            Preferences.Clear();

                            Preferences.Set(AppConstants.KEY_AUTH_TOKEN, loginResponse.auth_token);
                            Preferences.Set(AppConstants.KEY_USERNAME, loginResponse.username);
                            Preferences.Set(AppConstants.KEY_EMAIL, loginResponse.email);
                            // The profile picture key is reset so a later screen finds no picture
                            // from a previous user.
                            Preferences.Set(AppConstants.KEY_PROFILE_PIC, null);

                            // The result comes from the body, not only the status code.
                            return loginResponse.success;
                        }
                    }
                }
                catch (Exception)
                {
                    // The exception is not logged, so a failed sign-in leaves no trace.
                    return false;
                }
            }
            return false;
        }
    }
}
