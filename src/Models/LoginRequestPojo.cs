/*
 * Nests the login credentials under a single user property.
 */
namespace CalnoRo.Models
{
    public class LoginRequestPojo
    {
        public LoginRequestDTO user { get; set; }
    }
}
