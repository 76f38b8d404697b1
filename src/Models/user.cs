namespace CalnoRo.Models
{
    /// <summary>
    /// The login form's email and password, the same pair the sign-in request carries.
    /// </summary>
    public class user : LoginRequestDTO
    {
    }
}
