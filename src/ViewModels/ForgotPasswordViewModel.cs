/*
 * Asks the server to start a password reset by posting a JSON body that nests the trimmed email
 * under a user object, returning true only for a 200 OK reply.
 */
using CalnoRo.Helpers;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace CalnoRo.ViewModels
{
    public class ForgotPasswordViewModel
    {
        public ForgotPasswordViewModel()
        {
        }

        public async Task<bool> ResetPasswordAsync(string userEmail)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {  
                    var urlBuilder = AppConstants.ServerUrl + "/users/password";

                    var userStr = "\"user\"";
                    var emailStr = "\"email\"";
                    // Trim throws on a null email, which the catch below turns into a false
                    // result.
                    var emailValue = "\"" + userEmail.Trim() + "\"";

                    HttpContent content = new StringContent("{ " + userStr + ":{" + emailStr + " : " + emailValue + "}}",
                                                          Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(urlBuilder, content);

                    if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                }
            }
            catch (Exception err)
            {
                RLog.RLogError(err.StackTrace, err.Message);
            }
            // Any non-200 reply or caught error ends here.
            return false;
        }
    }
}
