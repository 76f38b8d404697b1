using System;
using Xamarin.Forms.Social.Data;

namespace CalnoRo.Services
{
    /// <summary>
    /// The platform's Facebook sign-in, registered with the DependencyService. Login calls back
    /// with the signed-in user, or with null and a message.
    /// </summary>
    public interface IFacebookManager
    {
        void Login(Action<FacebookUser, string> onLoginComplete);

        void Logout();
    }
}
