/*
 * Holds the app's shared values: the backend address, the Preferences keys for the signed-in
 * account, texts shown to the user, the email pattern and the store links.
 */
namespace CalnoRo.Helpers
{
    public static class AppConstants
    {
        /// <summary>
        /// Scheme and host of every backend address. A device or test build points it at another
        /// server.
        /// </summary>
        public static string ServerUrl = "https://api.example";

        /// <summary>
        /// Preferences keys: the Facebook sign-in stores the email, username, profile picture and
        /// Facebook id under these.
        /// </summary>
        public const string KEY_EMAIL = "email";
        public const string KEY_USERNAME = "username";
        public const string KEY_AUTH_TOKEN = "auth_token";
        public const string KEY_PROFILE_PIC = "profile_pic";
        public const string KEY_FB_ID = "fb_id";
        public const string KEY_IS_BACK_LOADER = "is_back_loader";
        public const string ExploreDataLoad = "explore_data_load";

        public const string InternetCheckMessage = "No internet connection. Please check your connection and try again.";
        public const string OKBtn = "OK";
        /// <summary>
        /// Written in upper case only; AppHelpers trims the input and matches it ignoring case.
        /// </summary>
        public const string RegExp_Email = @"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,}$";
        public const string Verison = "1.0";

        public const string IOS_APP_LINK = "https://apps.apple.com/app/calnoro";
        public const string ANDROID_APP_LINK = "https://play.google.com/store/apps/details?id=com.calnoro";
    }
}
