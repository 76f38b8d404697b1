/*
 * Holds a Facebook user's email, first and last name, and id as plain strings.
 */
namespace FBLogin.Models
{
    public class FacebookUserData
    {
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string id { get; set; }
    }
}
