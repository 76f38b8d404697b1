/*
 * Holds a sign-up's email, first name and password.
 */
namespace CalnoRo.Models
{
    public class SignUpModel
    {
        public string email { get; set; }
        public string first_name { get; set; }
        public string password { get; set; }
    }
}
