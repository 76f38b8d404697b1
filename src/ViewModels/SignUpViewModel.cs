/*
 * Registers a new account by posting a hand-built JSON profile to the server and returns a status
 * string for the caller to show. On a successful response it replaces all stored preferences with
 * the new session's auth token, username and email. Any other outcome yields either the server's
 * message or an empty string.
 */
using CalnoRo.Helpers;
using CalnoRo.Models;
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Text;
using System.Net;

namespace CalnoRo.ViewModels
{
    public class SignUpViewModel
    {
        /// <summary>
        /// SignUp trims email, first_name and password, so all three must be non-null first; a null
        /// one throws inside the try and the method returns "".
        /// </summary>
        public SignUpModel User { get; set; } = new SignUpModel();

        public SignUpViewModel()
        {
        }

        public async Task<string> SignUp()
        {
            using (var client = new HttpClient())
            {
                try
                {
                    var Url = AppConstants.ServerUrl + "/api/v1/profiles_create";

                    // Each of these holds a quoted JSON property name, ready to be concatenated
                    // into the request body.
                    var profile = "\"profile\"";
                    var city_name = "\"city_name\"";
                    var first_name = "\"first_name\"";
                    var last_name = "\"last_name\"";
                    var username = "\"username\"";
                    var date_of_birth = "\"date_of_birth\"";
                    var email = "\"email\"";
                    var password = "\"password\"";
                    var gender = "\"gender\"";
                    var phone = "\"phone\"";
                    var source = "\"source\"";

                    var mEmail = User.email.Trim();
                    var mCity = "\"\"";
                    // JsonConvert.ToString quotes and escapes user text, so a first name of Ann"e
                    // becomes "Ann\"e" and the hand-built JSON stays valid. Fields that are not
                    // collected are sent as literal empty JSON strings.
                    var mFirstName = JsonConvert.ToString(User.first_name.Trim());
                    var mLastName = "\"\"";
                    var mUsername = "\"\"";
                    var mDateOfBirth = "\"\"";
                    var mMail = JsonConvert.ToString(mEmail);
                    var mPassword = JsonConvert.ToString(User.password.Trim());
                    var mGender = "\"\"";
                    var mPhone = "\"\"";
                    var mSource = "\"runcation\"";

                    // Every field is nested under a profile object, giving {"profile":{"city_name"
                    // : "", "first_name" : "Ann", ...}}.
                    var SignUpDetails = new StringContent("{ " + profile + ":{" + city_name + " : " + mCity + ", " + first_name + " : " + mFirstName + "," + last_name + " : " + mLastName + "," + username + " : " + mUsername + "," + date_of_birth + " : " + mDateOfBirth + "," + email + " : " + mMail + "," + password + " : " + mPassword + "," + gender + " : " + mGender + "," + source + " : " + mSource + "," + phone + " : " + mPhone + "}}", Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(Url, SignUpDetails);

                    // Both 201 and 200 count as accepted. Other statuses, apart from 406, fall
                    // through to the final "".
                    if(response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                    {
                        dynamic json_obj = JsonConvert.DeserializeObject<dynamic>(await response.Content.ReadAsStringAsync());

                        // If success is present but false, neither branch returns, so the method
                        // ends with "" and any message is not read.
                        if (json_obj.success != null)
                        {
                            if ((bool)json_obj.success)
                            {
                                // Clearing first keeps values from a previously signed-in account
                                // out of the new session.
                                Preferences.Clear();

                                // Concatenating with "" turns the dynamic JSON token into its
                                // string form.
                                Preferences.Set(AppConstants.KEY_AUTH_TOKEN, "" + json_obj.auth_token);
                                Preferences.Set(AppConstants.KEY_USERNAME, "" + json_obj.username);
                                Preferences.Set(AppConstants.KEY_EMAIL, mEmail);
                                Preferences.Set(AppConstants.KEY_PROFILE_PIC, null);

                                return "Sign up successful";
                            }
                        }
                        else if (json_obj.message != null)
                        {
                            return json_obj.message;
                        }
                    }
                    else if(response.StatusCode == HttpStatusCode.NotAcceptable)
                    {
                        // For a 406 response the body is expected to carry a message explaining
                        // the rejection.
                        dynamic json_obj = JsonConvert.DeserializeObject<dynamic>(response.Content.ReadAsStringAsync().Result);

                        if (json_obj.message != null)
                        {
                            return json_obj.message;
                        }
                    }
                }
                catch (Exception)
                {
                    // Network errors, unparsable responses and missing User fields all report "",
                    // the same result as an unrecognised response.
                    return "";
                }
            }

            return "";
        }        
    }
}
