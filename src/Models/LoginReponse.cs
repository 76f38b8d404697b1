/*
 * Carries a login result: success flag, auth token, email and username.
 */
namespace CalnoRo.Models
{
    public class LoginReponse
    {
        public bool success { get; set; }
        public string auth_token { get; set; }
        public string email { get; set; }
        public string username { get; set; }
    }
}
