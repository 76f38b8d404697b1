/*
 * Holds the email and password credentials for a login request.
 */
namespace CalnoRo.Models
{
    public class LoginRequestDTO
    {
        public string password { get; set; }

        public string email { get; set; }
    }
}
