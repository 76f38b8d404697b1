using CalnoRo.Helpers;
using CalnoRo.Services;
using CalnoRo.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Social.Data;

namespace CalnoRo.ViewModels
{
    /// <summary>
    /// The welcome screen's Facebook sign-in, through the platform's IFacebookManager.
    /// </summary>
    public class MainPageViewModel
    {
        IFacebookManager FacebookManager => DependencyService.Get<IFacebookManager>();

        public void FacebookLogin()
        {
            FacebookManager.Login(OnLoginComplete);
        }

        public void FacebookLogout()
        {
            FacebookManager.Logout();
        }

        async void OnLoginComplete(FacebookUser facebookUser, string message)
        {
            if (facebookUser == null)
            {
                await Application.Current.MainPage.DisplayAlert(null, message, AppConstants.OKBtn);
                return;
            }

            Preferences.Set(AppConstants.KEY_FB_ID, facebookUser.Id);
            // Facebook may give no email. One built from the id keeps the account's favourites
            // apart, and the dashboard hides an email that contains the id.
            Preferences.Set(AppConstants.KEY_EMAIL, string.IsNullOrEmpty(facebookUser.Email) ? facebookUser.Id + "@facebook.com" : facebookUser.Email);
            Preferences.Set(AppConstants.KEY_USERNAME, (facebookUser.FirstName + " " + facebookUser.LastName).Trim());
            Preferences.Set(AppConstants.KEY_PROFILE_PIC, facebookUser.Picture);

            await Application.Current.MainPage.Navigation.PushModalAsync(new NewDashboard(), false);
        }
    }
}
